/*
 * Holds the base character and the chosen trait for a transmission, and derives the cost and trait
 * book from the trait resolved by the injected builder. Setting a different base character clears
 * the trait, so TraitID must be set after BaseCharacter.
 */
using System;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character.TraitTransmission
{
	public class TraitTransmissionModel : ITraitTransmissionModel
	{
		private UserCharacterModel baseCharacter;

		private uint? traitID;
		private ITrait trait;

		private Func<uint, ITrait> traitBuilder;

		public TraitTransmissionModel (Func<uint, ITrait> traitBuilder)
		{
			this.traitBuilder = traitBuilder;
		}

		public UserCharacterModel BaseCharacter
		{
			get { return baseCharacter; }
			set
			{
				// Compares by reference: assigning the same instance keeps the trait, while a
				// different one, including null, clears it.
				if (!ReferenceEquals (baseCharacter, value)) {
					this.traitID = null;
					this.trait = null;
				}
				baseCharacter = value;
			}
		}

		public uint? TraitID
		{
			get { return traitID; }
			set
			{
				if (BaseCharacter == null) {
					throw new Exception ("Set BaseCharacter first!");
				}
				// Null clears the choice without any further checks.
				if (!value.HasValue) {
					this.traitID = null;
					this.trait = null;
					return;
				}
				// Checks run in order: the character owns the trait, the trait is inheritable, and
				// it has a trait book. A failed check throws and leaves the previous choice in
				// place.
				if (!BaseCharacter.TraitModel.HasTrait (value.Value)) {
					throw new Exception (string.Format ("The BaseCharacter doesnt have the trait! ID={0}", value.Value));
				}

				var trait = traitBuilder (value.Value);
				if (!trait.IsInheritable) {
					throw new Exception (string.Format ("The trait is not inheritable! ID: {0}, Name: {1}", trait.ID, trait.Name));
				}
				// A book ID of 0 counts as missing.
				if (trait.TraitBookID == null || trait.TraitBookID.Value == 0) {
					throw new Exception (string.Format ("The trait doesnt have trait book ID! The trait master is broken! ID={0}", trait.TraitBookID));
				}
				this.traitID = value;
				this.trait = trait;
			}
		}

		public uint RequiredMoney
		{
			get
			{
				// Returns 0 when no trait is chosen; otherwise it returns the trait's transmission
				// money.
				if (BaseCharacter == null || TraitID == null) {
					return 0;
				}
				return trait.TransmissionMoney.Value;
			}
		}

		public uint? TraitBookID
		{
			get
			{
				if (TraitID == null) {
					return null;
				}
				return trait.TraitBookID.Value;
			}
		}

		public string TraitBookName
		{
			get
			{
				if (TraitID == null) {
					return null;
				}
				// Returns the trait's own name.
				return trait.Name;
			}
		}

		public uint? TraitBookNum
		{
			// Always one book, even when no trait is chosen.
			get { return 1; }
		}

		/// <summary>
		/// A character is eligible when it is neither material nor money and has at least one
		/// inheritable innate trait.
		/// </summary>
		public bool IsCharacterTransmittable (UserCharacterModel userCharacter)
		{
			return !userCharacter.IsAttribute (CharacterAttributeModel.Types.Material)
			&& !userCharacter.IsAttribute (CharacterAttributeModel.Types.Money)
			&& userCharacter.TraitModel.InnateTraits.Find (trait => {
				return trait.IsInheritable;
			}) != null;
		}
	}
}
