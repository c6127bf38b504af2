using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserCharacterDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserCharacterDataEntry() {}

		public UserCharacterDataEntry(IDictionary dict) : base(dict) {}

		public uint CharacterExp { get; set; }

		public uint CharacterID { get; set; }

		public long CreatedAt { get; private set; }

		public bool IsNew { get; set; }

		public uint LimitBreakLevel { get; set; }

		public uint Luck { get; set; }

		public void AddMaturedCharacterType(uint characterTypeID)
		{
			if (!MaturedCharacterTypeIDs.Contains(characterTypeID))
			{
				MaturedCharacterTypeIDs.Add(characterTypeID);
			}
		}

		public IList<uint> MaturedCharacterTypeIDs { get; private set; } = new List<uint>();

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CharacterExp = Convert.ToUInt32(dict["character_exp"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			CreatedAt = Convert.ToInt64(dict["created_at"]);
			IsNew = Convert.ToBoolean(dict["is_new"]);
			LimitBreakLevel = Convert.ToUInt32(dict["limit_break_level"]);
			Luck = Convert.ToUInt32(dict["luck"]);
		}
	}
}
