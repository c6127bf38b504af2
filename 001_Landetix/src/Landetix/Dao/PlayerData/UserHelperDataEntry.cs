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

		public uint CharacterCurrentCharacterTypeID { get; private set; }

		public int CharacterExp { get; private set; }

		public uint CharacterID { get; private set; }

		public int CharacterLimitBreakLevel { get; private set; }

		public int CharacterLuck { get; private set; }

		public List<uint> CharacterMaturedCharacterTypeIDs { get; private set; }

		public Landetix.Model.Friend.FriendRelation FriendRelation { get; private set; }

		public int InheritedTraits { get; private set; }

		public int LastPlayTime { get; private set; }

		public uint PlayerID { get; private set; }

		public string PlayerName { get; private set; }

		public int Rank { get; private set; }

		public void UpdateBySearchedPlayerModel(Landetix.Model.Friend.SearchedPlayerModel arg0)
		{
			throw new NotImplementedException();
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CharacterCurrentCharacterTypeID = Convert.ToUInt32(dict["character_current_character_type_id"]);
			CharacterExp = Convert.ToInt32(dict["character_exp"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			CharacterLimitBreakLevel = Convert.ToInt32(dict["character_limit_break_level"]);
			CharacterLuck = Convert.ToInt32(dict["character_luck"]);
			InheritedTraits = Convert.ToInt32(dict["inherited_traits"]);
			LastPlayTime = Convert.ToInt32(dict["last_play_time"]);
			PlayerID = Convert.ToUInt32(dict["player_id"]);
			PlayerName = Convert.ToString(dict["player_name"]);
			Rank = Convert.ToInt32(dict["rank"]);
		}
	}
}
