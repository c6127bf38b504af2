/*
 * Holds one owned character: its experience, limit break, luck, skill level and flags, its type
 * progression, and the traits inherited into numbered slots. Init fills every field from a saved
 * dictionary. The matured type list and the trait map are filled through the same rules used at
 * run time, so duplicates and empty slots are handled alike on load and during play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserCharacterDataEntry : TeldaRel.Transaction.DaoEntry, IUserCharacterDataEntry
	{
		public UserCharacterDataEntry() {}

		public UserCharacterDataEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Only CharacterID is set; ID and every other field stay at their defaults.
		/// </summary>
		public UserCharacterDataEntry(uint characterID) { CharacterID = characterID; }

		public uint CharacterExp { get; set; }

		public uint CharacterID { get; set; }

		public long CreatedAt { get; private set; }

		public bool IsNew { get; set; }

		public uint LimitBreakLevel { get; set; }

		public uint Luck { get; set; }

		/// <summary>
		/// Keeps MaturedCharacterTypeIDs free of duplicates: adding 5 twice leaves a single 5.
		/// </summary>
		public void AddMaturedCharacterType(uint characterTypeID)
		{
			if (!MaturedCharacterTypeIDs.Contains(characterTypeID))
			{
				MaturedCharacterTypeIDs.Add(characterTypeID);
			}
		}

		/// <summary>
		/// Initializers run before any base constructor or constructor body, so this list and
		/// InheritedTraits already exist whenever Init is reached.
		/// </summary>
		public IList<uint> MaturedCharacterTypeIDs { get; private set; } = new List<uint>();

		public uint ActiveSkillLevel { get; set; }

		public bool IsEvolved { get; set; }

		public bool IsProtected { get; set; }

		public bool IsDisposed { get; private set; }

		public uint CurrentCharacterTypeID { get; set; }

		public uint LastMaturingCharacterTypeID { get; set; }

		public uint CharacterTypeMaturity { get; set; }

		/// <summary>
		/// The trait inherited into each slot; a slot set to null holds no trait.
		/// </summary>
		public Dictionary<uint, uint?> InheritedTraits { get; private set; } = new Dictionary<uint, uint?>();

		public void SetInheritedTrait(uint slotID, uint? traitID)
		{
			InheritedTraits[slotID] = traitID;
		}

		/// <summary>
		/// Returns null both for a slot that was never set and for a slot set to null, so callers
		/// cannot tell the two apart.
		/// </summary>
		public uint? GetInheritedTrait(uint slotID)
		{
			uint? traitID;
			return InheritedTraits.TryGetValue(slotID, out traitID) ? traitID : null;
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CharacterExp = Convert.ToUInt32(dict["character_exp"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			CreatedAt = Convert.ToInt64(dict["created_at"]);
			IsNew = Convert.ToBoolean(dict["is_new"]);
			LimitBreakLevel = Convert.ToUInt32(dict["limit_break_level"]);
			Luck = Convert.ToUInt32(dict["luck"]);
			ActiveSkillLevel = Convert.ToUInt32(dict["active_skill_level"]);
			IsEvolved = Convert.ToBoolean(dict["is_evolved"]);
			IsProtected = Convert.ToBoolean(dict["is_protected"]);
			IsDisposed = Convert.ToBoolean(dict["is_disposed"]);
			CurrentCharacterTypeID = Convert.ToUInt32(dict["current_character_type_id"]);
			LastMaturingCharacterTypeID = Convert.ToUInt32(dict["last_maturing_character_type_id"]);
			CharacterTypeMaturity = Convert.ToUInt32(dict["character_type_maturity"]);
			// The list is appended to, not replaced; a missing or non-list value leaves it
			// unchanged.
			if (dict["matured_character_type_ids"] is IList)
			{
				foreach (object characterTypeID in (IList)dict["matured_character_type_ids"])
				{
					AddMaturedCharacterType(Convert.ToUInt32(characterTypeID));
				}
			}
			foreach (DictionaryEntry trait in (dict["inherited_traits"] as IDictionary) ?? new Hashtable())
			{
				// A null value is kept as an empty slot rather than converted to 0. A missing or
				// non-dictionary inherited_traits adds nothing.
				InheritedTraits[Convert.ToUInt32(trait.Key)] = trait.Value == null ? (uint?)null : Convert.ToUInt32(trait.Value);
			}
		}
	}
}
