/*
 * Describes a player's main unit: its strength and the character in each slot. Init reads these
 * from nested server dictionaries into MinimalCharacterData values. Validate is a static hook
 * shared by every entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserMainUnitDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserMainUnitDataEntry() {}

		public UserMainUnitDataEntry(IDictionary dict) : base(dict) {}

		public Dictionary<byte, MinimalCharacterData> Characters { get; set; }

		public uint MainUnitStrength { get; set; }

		/// <summary> Set after login to check the entries read from other players' data; null checks nothing. </summary>
		public static Func<UserMainUnitDataEntry, bool> Validate;

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			MainUnitStrength = Convert.ToUInt32(dict["main_unit_strength"]);
			// The members by slot, each under the snake case names of MinimalCharacterData's members.
			Characters = new Dictionary<byte, MinimalCharacterData>();
			// A missing or non-dictionary characters value leaves Characters empty.
			foreach (DictionaryEntry slot in (dict["characters"] as IDictionary) ?? new Hashtable())
			{
				// Each slot's value must be a dictionary; anything else makes this cast throw.
				IDictionary character = (IDictionary)slot.Value;
				Dictionary<uint, uint> traits = new Dictionary<uint, uint>();
				// Missing traits give an empty map. Keys and values are converted to uint, and a
				// duplicate converted key keeps the later value.
				foreach (DictionaryEntry trait in (character["inherited_traits"] as IDictionary) ?? new Hashtable())
				{
					traits[Convert.ToUInt32(trait.Key)] = Convert.ToUInt32(trait.Value);
				}
				// Slot keys are converted to byte, so a key above 255 throws an OverflowException.
				// A missing matured type ID list becomes an empty list.
				Characters[Convert.ToByte(slot.Key)] = new MinimalCharacterData(Convert.ToUInt32(character["character_id"]), Convert.ToUInt32(character["character_exp"]),
					Convert.ToUInt32(character["character_luck"]), Convert.ToUInt32(character["character_limit_break_level"]), Convert.ToUInt32(character["character_current_character_type_id"]),
					((character["character_matured_character_type_ids"] as IList) ?? new object[0]).Cast<object>().Select(id => Convert.ToUInt32(id)).ToList(), traits);
			}
		}
	}
}
