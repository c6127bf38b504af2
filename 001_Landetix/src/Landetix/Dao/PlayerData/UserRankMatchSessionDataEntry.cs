/*
 * Holds one rank-match session record read from a dictionary of snake_case columns. Init copies
 * each column into a typed property through Convert. It unpacks the nested deck_status column into
 * DeckStatus, a map from unit ID to slot ID to each character's life and power. The other fields
 * are flat numbers, flags and times that callers set and read directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserRankMatchSessionDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserRankMatchSessionDataEntry() {}

		public UserRankMatchSessionDataEntry(IDictionary dict) : base(dict) {}

		public int BattleResult { get; set; }

		public int BattleState { get; set; }

		public int CheckPoint { get; set; }

		public byte DeckID { get; set; }

		/// <summary> The life and skill gauge of each character in the match, by unit and slot. </summary>
		public Dictionary<byte, Dictionary<byte, CharacterStatus>> DeckStatus { get; private set; } = new Dictionary<byte, Dictionary<byte, CharacterStatus>>();

		public long EnemyRetreatTime { get; set; }

		public int EventID { get; set; }

		public int FeverState { get; set; }

		public bool IsBoost { get; set; }

		public bool IsMatchingFinished { get; set; }

		public bool IsReplay { get; set; }

		public bool IsRival { get; set; }

		public bool IsSkipBattle { get; set; }

		public long LastAccessEntranceTime { get; set; }

		public long LastAccessTime { get; set; }

		public uint LastCheckedPosition { get; set; }

		public long LastUpdateBoumaruMasterTime { get; set; }

		public long LastUpdateUserGradeTime { get; set; }

		public uint PointInRound { get; set; }

		public uint SpotID { get; set; }

		public long StartBattleTime { get; set; }

		public int TermID { get; set; }

		public int TotalBattlePowerUsedInRound { get; set; }

		public byte UnitID { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BattleResult = Convert.ToInt32(dict["battle_result"]);
			BattleState = Convert.ToInt32(dict["battle_state"]);
			CheckPoint = Convert.ToInt32(dict["check_point"]);
			DeckID = Convert.ToByte(dict["deck_id"]);
			// A missing or non-dictionary deck_status falls back to an empty Hashtable, so
			// DeckStatus gains no units. Each unit's value must itself be a dictionary of slots,
			// or the cast on the next loop throws InvalidCastException.
			foreach (DictionaryEntry unit in (dict["deck_status"] as IDictionary) ?? new Hashtable())
			{
				Dictionary<byte, CharacterStatus> slots = new Dictionary<byte, CharacterStatus>();
				foreach (DictionaryEntry slot in (IDictionary)unit.Value)
				{
					IDictionary status = (IDictionary)slot.Value;
					// Keys go through Convert.ToByte, so a string key such as "2" becomes 2, and a
					// key above 255 throws OverflowException. Example: {"1": {"0": {"life": 120,
					// "power": 30}}} gives DeckStatus[1][0] with Life 120 and Power 30.
					slots[Convert.ToByte(slot.Key)] = new CharacterStatus(Convert.ToUInt32(status["life"]), Convert.ToUInt32(status["power"]));
				}
				// The indexer overwrites, so when two keys convert to the same byte only the later
				// slots map is kept.
				DeckStatus[Convert.ToByte(unit.Key)] = slots;
			}
			EnemyRetreatTime = Convert.ToInt64(dict["enemy_retreat_time"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			FeverState = Convert.ToInt32(dict["fever_state"]);
			IsBoost = Convert.ToBoolean(dict["is_boost"]);
			IsMatchingFinished = Convert.ToBoolean(dict["is_matching_finished"]);
			IsReplay = Convert.ToBoolean(dict["is_replay"]);
			IsRival = Convert.ToBoolean(dict["is_rival"]);
			IsSkipBattle = Convert.ToBoolean(dict["is_skip_battle"]);
			LastAccessEntranceTime = Convert.ToInt64(dict["last_access_entrance_time"]);
			LastAccessTime = Convert.ToInt64(dict["last_access_time"]);
			LastCheckedPosition = Convert.ToUInt32(dict["last_checked_position"]);
			LastUpdateBoumaruMasterTime = Convert.ToInt64(dict["last_update_boumaru_master_time"]);
			LastUpdateUserGradeTime = Convert.ToInt64(dict["last_update_user_grade_time"]);
			PointInRound = Convert.ToUInt32(dict["point_in_round"]);
			SpotID = Convert.ToUInt32(dict["spot_id"]);
			StartBattleTime = Convert.ToInt64(dict["start_battle_time"]);
			TermID = Convert.ToInt32(dict["term_id"]);
			TotalBattlePowerUsedInRound = Convert.ToInt32(dict["total_battle_power_used_in_round"]);
			UnitID = Convert.ToByte(dict["unit_id"]);
		}

		/// <summary>
		/// Holds a pair of unsigned values per character; both stay settable after construction, so
		/// a caller can update a slot in place.
		/// </summary>
		public class CharacterStatus
		{
			public CharacterStatus(uint life, uint power)
			{
				Life = life;
				Power = power;
			}

			public uint Life { get; set; }

			/// <summary> The character's battle skill gauge. </summary>
			public uint Power { get; set; }
		}
	}
}
