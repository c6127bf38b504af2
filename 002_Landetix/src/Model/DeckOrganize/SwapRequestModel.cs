/*
 * Carries what is needed to offer replacements for a character already placed in a unit slot: the
 * current occupant with its unit and slot, a candidate list with the index to preselect, and
 * per-candidate callbacks. Every value is set once in the constructor and is read-only afterwards,
 * and the callbacks are evaluated later by the consumer, one candidate at a time.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;

namespace Landetix.Model.DeckOrganize
{
	public class SwapRequestModel
	{
		/// <summary>
		/// The unit ID parameter comes before the slot ID while the assignments below set slot
		/// first; both are bytes, so swapped arguments compile silently.
		/// </summary>
		public SwapRequestModel (
			IOrganizedSpecialFeatureUserCharacter formerUserCharacter,
			byte formerCharacterUnitID,
			byte formerCharacterSlotID,
			IList<ISpecialFeatureUserCharacter> candidates,
			int defaultCandidateIndex,
			Func<ISpecialFeatureUserCharacter, byte> hasCostOverError,
			Func<ISpecialFeatureUserCharacter, bool> hasSameNameError,
			Func<ISpecialFeatureUserCharacter, byte?> unitID,
			Func<byte, ISpecialFeatureUserCharacter, CharacterTypeEffectApplicationModel> prospectedCharacterTypeEffectApplicationModel,
			Func<ISpecialFeatureUserCharacter, byte> hasRarityCostOverError,
			Func<ISpecialFeatureUserCharacter, bool> hasExtraFeatureMatch
		) {
			this.FormerUserCharacter = formerUserCharacter;
			this.FormerCharacterSlotID = formerCharacterSlotID;
			this.FormerCharacterUnitID = formerCharacterUnitID;
			this.Candidates = candidates;
			this.DefaultCandidateIndex = defaultCandidateIndex;
			this.HasSameNameError = hasSameNameError;
			this.HasCostOverError = hasCostOverError;
			this.UnitID = unitID;
			this.ProspectedCharacterTypeEffectApplicationModel = prospectedCharacterTypeEffectApplicationModel;
			this.HasRarityCostOverError = hasRarityCostOverError;
			this.HasExtraFeatureMatch = hasExtraFeatureMatch;
		}
		
		public IOrganizedSpecialFeatureUserCharacter FormerUserCharacter { get; private set; }
		public byte FormerCharacterUnitID { get; private set; }
		public byte FormerCharacterSlotID { get; private set; }
		public IList<ISpecialFeatureUserCharacter> Candidates { get; private set; }
		/// <summary>
		/// Index into Candidates of the entry to preselect.
		/// </summary>
		public int DefaultCandidateIndex { get; private set; }
		/// <summary>
		/// Both cost checks return a byte rather than a bool, unlike the same-name and
		/// extra-feature checks.
		/// </summary>
		public Func<ISpecialFeatureUserCharacter, byte> HasCostOverError { get; private set; }
		public Func<ISpecialFeatureUserCharacter, bool> HasSameNameError { get; private set; }
		public Func<ISpecialFeatureUserCharacter, byte> HasRarityCostOverError { get; private set; }
		public Func<ISpecialFeatureUserCharacter, byte?> UnitID { get; private set; }
		public Func<ISpecialFeatureUserCharacter, bool> HasExtraFeatureMatch { get; private set; }
		/// <summary>
		/// Takes a byte together with a candidate and returns the character type effect model
		/// projected for that choice.
		/// </summary>
		public Func<byte, ISpecialFeatureUserCharacter, CharacterTypeEffectApplicationModel> ProspectedCharacterTypeEffectApplicationModel { get; private set; }
	}
}
