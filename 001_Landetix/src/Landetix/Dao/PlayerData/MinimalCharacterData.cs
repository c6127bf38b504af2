/*
 * Holds the few fields of a character that another player needs; the constructor sets them once,
 * and they are read-only afterwards.
 */
using System.Collections.Generic;

namespace Landetix.Dao.PlayerData
{
	/// <summary>
	/// The few fields of a character that another player needs to rebuild it (a main unit member).
	/// </summary>
	public class MinimalCharacterData
	{
		/// <summary>
		/// Takes every field at once; there is no row to parse.
		/// </summary>
		public MinimalCharacterData(uint characterID, uint characterExp, uint characterLuck, uint characterLimitBreakLevel,
			uint characterCurrentCharacterTypeID, IList<uint> characterMaturedCharacterTypeIDs, IDictionary<uint, uint> inheritedTraits)
		{
			CharacterID = characterID;
			CharacterExp = characterExp;
			CharacterLuck = characterLuck;
			CharacterLimitBreakLevel = characterLimitBreakLevel;
			CharacterCurrentCharacterTypeID = characterCurrentCharacterTypeID;
			// The list and dictionary are kept as given, not copied, so later changes by the
			// caller show through here, and either may be null.
			CharacterMaturedCharacterTypeIDs = characterMaturedCharacterTypeIDs;
			InheritedTraits = inheritedTraits;
		}

		public uint CharacterID { get; private set; }

		public uint CharacterExp { get; private set; }

		public uint CharacterLuck { get; private set; }

		public uint CharacterLimitBreakLevel { get; private set; }

		public uint CharacterCurrentCharacterTypeID { get; private set; }

		public IList<uint> CharacterMaturedCharacterTypeIDs { get; private set; }

		public IDictionary<uint, uint> InheritedTraits { get; private set; }
	}
}
