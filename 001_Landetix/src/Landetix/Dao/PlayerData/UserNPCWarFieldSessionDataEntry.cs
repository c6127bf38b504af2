using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserNPCWarFieldSessionDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserNPCWarFieldSessionDataEntry() {}

		public UserNPCWarFieldSessionDataEntry(IDictionary dict) : base(dict) {}

		public byte BattleDeckID { get; set; }

		public UserNPCWarFieldSessionDataEntry.BattleStatusType BattleStatus { get; set; }

		public long CreatedAt { get; set; }

		public long ExpiredAt { get; set; }

		public int FinishStatus { get; set; }

		public Dictionary<string, object> HelperInfoMap { get; set; }

		public bool IsExpired { get; private set; }

		public int Result { get; set; }

		public Dictionary<string, object> SaveData { get; set; }

		public long UpdatedAt { get; set; }

		public int UsedBattlePower { get; set; }

		public uint WarFieldID { get; set; }

		public void GetCurrentAreaID()
		{
			throw new NotImplementedException();
		}

		/// <summary> Sets one value of the helper the session plays with. </summary>
		public void SetHelperInfo(string key, uint value)
		{
			if (HelperInfoMap == null)
			{
				HelperInfoMap = new Dictionary<string, object>();
			}
			HelperInfoMap[key] = value;
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BattleDeckID = Convert.ToByte(dict["battle_deck_id"]);
			CreatedAt = Convert.ToInt64(dict["created_at"]);
			ExpiredAt = Convert.ToInt64(dict["expired_at"]);
			FinishStatus = Convert.ToInt32(dict["finish_status"]);
			IsExpired = Convert.ToBoolean(dict["is_expired"]);
			Result = Convert.ToInt32(dict["result"]);
			UpdatedAt = Convert.ToInt64(dict["updated_at"]);
			UsedBattlePower = Convert.ToInt32(dict["used_battle_power"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
		}
	
		public enum BattleStatusType
		{
			RankFirst,
			RankSecond,
			RankThird,
			None,
			AttackReady,
			ThirdAttackReady,
			FinalAttackReady,
			NONE,
			Unconsumed,
			NoneOrDone,
			BattleResult,
			WarField,
			READY,
			BATTLE,
			BeforeGo
		}
	
		public enum FinishStatusType
		{
			Continue,
			None,
			Confirm,
			NO_FINISH,
			FINISH
		}
	
		public enum ResultType
		{
			Playing,
			Win,
			Lose,
			Finished
		}
	}
}
