/*
 * Holds a chosen helper: a player's name, rank, last play time, friend relation and one
 * character's build. An entry is either loaded by Init from server data or taken from an
 * IFriendCellModel. The model constructor keys the entry by the player's ID and then copies the
 * rest through UpdateBySearchedPlayerModel. That method can be called again later to refresh every
 * field except the IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserHelperDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserHelperDataEntry() {}

		public UserHelperDataEntry(IDictionary dict) : base(dict) {}

		/// <summary> A friend or another player chosen as a helper, kept under the player's ID. </summary>
		public UserHelperDataEntry(Landetix.Model.Friend.IFriendCellModel player)
		{
			// ID and PlayerID both take the player's ID, so one player always maps to the same
			// entry key.
			ID = player.ID;
			PlayerID = player.ID;
			UpdateBySearchedPlayerModel(player);
		}

		public uint CharacterCurrentCharacterTypeID { get; private set; }

		public uint CharacterExp { get; private set; }

		public uint CharacterID { get; private set; }

		public uint CharacterLimitBreakLevel { get; private set; }

		public uint CharacterLuck { get; private set; }

		public IList<uint> CharacterMaturedCharacterTypeIDs { get; private set; }

		public Landetix.Model.Friend.FriendRelation FriendRelation { get; private set; }

		public IDictionary<uint, uint> InheritedTraits { get; private set; }

		public long LastPlayTime { get; private set; }

		public uint PlayerID { get; private set; }

		public string PlayerName { get; private set; }

		public uint Rank { get; private set; }

		/// <summary> Takes the helper's player's current name, rank, character and relation. </summary>
		public void UpdateBySearchedPlayerModel(Landetix.Model.Friend.IFriendCellModel player)
		{
			// ID and PlayerID are left alone here, so a refresh never changes which entry this is.
			PlayerName = player.Name;
			Rank = player.Rank;
			LastPlayTime = player.LastPlayTime;
			CharacterID = player.CharacterID;
			CharacterExp = player.CharacterExp;
			CharacterLuck = player.CharacterLuck;
			CharacterLimitBreakLevel = player.CharacterLimitBreakLevel;
			CharacterCurrentCharacterTypeID = player.CharacterCurrentCharacterTypeID;
			CharacterMaturedCharacterTypeIDs = player.CharacterMaturedCharacterTypeIDs;
			InheritedTraits = player.InheritedTraits;
			FriendRelation = player.FriendRelation;
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CharacterCurrentCharacterTypeID = Convert.ToUInt32(dict["character_current_character_type_id"]);
			CharacterExp = Convert.ToUInt32(dict["character_exp"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			CharacterLimitBreakLevel = Convert.ToUInt32(dict["character_limit_break_level"]);
			CharacterLuck = Convert.ToUInt32(dict["character_luck"]);
			CharacterMaturedCharacterTypeIDs = IDs(dict["character_matured_character_type_ids"]);
			InheritedTraits = new Dictionary<uint, uint>();
			// A missing inherited_traits value, or one that is not a dictionary, gives an empty
			// map rather than null.
			foreach (DictionaryEntry trait in (dict["inherited_traits"] as IDictionary) ?? new Hashtable())
			{
				// Keys and values are converted to uint. If two keys convert to the same number,
				// the later one in enumeration order wins.
				InheritedTraits[Convert.ToUInt32(trait.Key)] = Convert.ToUInt32(trait.Value);
			}
			// The friend relation goes through Read, while the numeric fields use Convert and enum
			// casts.
			FriendRelation = Read<Landetix.Model.Friend.FriendRelation>(dict["friend_relation"]);
			LastPlayTime = Convert.ToInt64(dict["last_play_time"]);
			PlayerID = Convert.ToUInt32(dict["player_id"]);
			PlayerName = Convert.ToString(dict["player_name"]);
			Rank = Convert.ToUInt32(dict["rank"]);
		}
	}
}
