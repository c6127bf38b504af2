/*
 * Describes one NPC war field session: the deck, battle status, timing, finish state, result,
 * helper values and a free-form SaveData tree read from the server. GetCurrentAreaID walks that
 * tree through the private Value helper. SetHelperInfo fills HelperInfoMap and creates it on first
 * use.
 */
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

		public FinishStatusType FinishStatus { get; set; }

		public Dictionary<string, object> HelperInfoMap { get; set; }

		public bool IsExpired { get; private set; }

		public ResultType Result { get; set; }

		public Dictionary<string, object> SaveData { get; set; }

		public long UpdatedAt { get; set; }

		public uint UsedBattlePower { get; set; }

		public uint WarFieldID { get; set; }

		/// <summary>
		/// The area of the saved war field where the current battle's attacking unit stands; 0 when
		/// the session holds no battle.
		/// </summary>
		public uint GetCurrentAreaID()
		{
			// Each step yields null when its key is missing or its value is not a string keyed
			// dictionary, and any null ends the walk with 0.
			Dictionary<string, object> battle = SaveData == null ? null : Value(SaveData, "CurrentBattle");
			Dictionary<string, object> attacking = battle == null ? null : Value(battle, "AttackingUnit");
			// AreaMap is read from SaveData itself, not from the battle; the attacking unit is
			// checked here only so the walk can stop early.
			Dictionary<string, object> areas = attacking == null ? null : Value(SaveData, "AreaMap");
			if (areas == null)
			{
				return 0;
			}
			// Example: with AttackingUnit {Side 1, UnitID 7} and an area {ID 3, CurrentUnits
			// [{Side 1, UnitID 7}]}, the method returns 3. The first area holding a match wins, in
			// the dictionary's enumeration order.
			foreach (object area in areas.Values)
			{
				Dictionary<string, object> areaData = (Dictionary<string, object>)area;
				// An area without CurrentUnits counts as having no units. Every area must be a
				// string keyed dictionary, or the cast throws.
				foreach (object unit in (areaData.ContainsKey("CurrentUnits") ? (IList)areaData["CurrentUnits"] : new object[0]))
				{
					Dictionary<string, object> unitData = (Dictionary<string, object>)unit;
					// Values are compared through ToString, so the same number stored as int in
					// one place and as long in another still matches. Every unit and the attacker
					// must carry Side and UnitID, or the indexer throws.
					if (unitData["Side"].ToString() == attacking["Side"].ToString() && unitData["UnitID"].ToString() == attacking["UnitID"].ToString())
					{
						return Convert.ToUInt32(areaData["ID"]);
					}
				}
			}
			return 0;
		}

		private static Dictionary<string, object> Value(Dictionary<string, object> data, string key)
		{
			object value;
			// A value of another type also gives null, not an exception, because of the as cast.
			return data.TryGetValue(key, out value) ? value as Dictionary<string, object> : null;
		}

		/// <summary> Sets one value of the helper the session plays with. </summary>
		public void SetHelperInfo(string key, uint value)
		{
			// The map is created on first write when it is absent.
			if (HelperInfoMap == null)
			{
				HelperInfoMap = new Dictionary<string, object>();
			}
			// The uint is stored boxed as an object, next to whatever values Init read into the
			// map.
			HelperInfoMap[key] = value;
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BattleDeckID = Convert.ToByte(dict["battle_deck_id"]);
			BattleStatus = Read<BattleStatusType>(dict["battle_status"]);
			HelperInfoMap = Read<Dictionary<string, object>>(dict["helper_info_map"]);
			SaveData = Read<Dictionary<string, object>>(dict["save_data"]);
			CreatedAt = Convert.ToInt64(dict["created_at"]);
			ExpiredAt = Convert.ToInt64(dict["expired_at"]);
			FinishStatus = (FinishStatusType)Convert.ToInt32(dict["finish_status"]);
			IsExpired = Convert.ToBoolean(dict["is_expired"]);
			Result = (ResultType)Convert.ToInt32(dict["result"]);
			UpdatedAt = Convert.ToInt64(dict["updated_at"]);
			UsedBattlePower = Convert.ToUInt32(dict["used_battle_power"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
		}
	
		// None (no battle begun) is 0 and a session's first to third battle 1 to 3, as the callers read
		// the battle's enemy unit at the value minus one; they name the same values in several ways.
		public enum BattleStatusType
		{
			None,
			RankFirst,
			RankSecond,
			RankThird,
			NoneOrDone,
			BattleResult,
			WarField,
			BeforeGo,
			NONE = None,
			READY = None,
			Unconsumed = None,
			AttackReady = RankFirst,
			BATTLE = RankFirst,
			ThirdAttackReady = RankSecond,
			FinalAttackReady = RankThird
		}
	
		/// <summary>
		/// Continue is 0 and FINISH is 4; Init casts stored numbers straight to these.
		/// </summary>
		public enum FinishStatusType
		{
			Continue,
			None,
			Confirm,
			NO_FINISH,
			FINISH
		}
	
		/// <summary>
		/// Playing is 0, so a missing result reads as Playing.
		/// </summary>
		public enum ResultType
		{
			Playing,
			Win,
			Lose,
			Finished
		}
	}
}
