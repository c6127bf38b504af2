/*
 * Holds a saved war-field session: its status, result and timestamps, the battle's save data and
 * helper list as loose dictionaries, and a StatisticData summary. Init reads the nested columns
 * through Read and gets the enums by casting stored integers. StatisticData and Helper are
 * settable holders, and Helper can be copied with Clone. This ResultType is separate from the
 * chain entry's enum of the same name, and their numbers differ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWarFieldSessionDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserWarFieldSessionDataEntry() {}

		public UserWarFieldSessionDataEntry(IDictionary dict) : base(dict) {}

		public long CreatedAt { get; set; }

		public FinishStatusType FinishStatus { get; set; }

		public List<Dictionary<string, object>> HelperCharacterDataList { get; set; }

		public ResultType Result { get; set; }

		public Dictionary<string, object> SaveData { get; set; }

		public UserWarFieldSessionDataEntry.StatisticData Statistic { get; set; }

		public long UpdatedAt { get; set; }

		public uint WarFieldID { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CreatedAt = Convert.ToInt64(dict["created_at"]);
			// Stored values 0 to 3 map to UnFinished, Finalizing, Finalized and Discarded; the
			// cast accepts any int without a check.
			FinishStatus = (FinishStatusType)Convert.ToInt32(dict["finish_status"]);
			HelperCharacterDataList = Read<List<Dictionary<string, object>>>(dict["helper_character_data_list"]);
			SaveData = Read<Dictionary<string, object>>(dict["save_data"]);
			Statistic = Read<StatisticData>(dict["statistic"]);
			// These numbers belong to this class's ResultType, where 3 is Lose. In
			// UserWarFieldChainDataEntry.ResultType, 3 is LOST and Lose is 7, so values must not
			// move between the two enums.
			Result = (ResultType)Convert.ToInt32(dict["result"]);
			UpdatedAt = Convert.ToInt64(dict["updated_at"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
		}
	
		/// <summary> What a war field recorded of the battle, as its Statistic hands it over to be saved. </summary>
		public class StatisticData
		{
			/// <summary>
			/// Leaves every field at its default: numbers at 0, flags false, and the nullable
			/// numbers, maps and helper list null.
			/// </summary>
			public StatisticData() {}

			/// <summary>
			/// Stores the maps and the helper list as given, without copying, so later changes the
			/// caller makes show in the statistic. The uint? arguments keep null apart from 0.
			/// </summary>
			public StatisticData(uint recoverEmptyLifeWithUnitsAlive, uint recoverEmptyLifeWithoutUnitsAlive, uint extendRound, uint targetAreaCount,
				uint occupatedTargetAreaCount, uint deadUnitCount, uint consumedGemAmount, bool isAlreadyCleared, uint? luck, uint? honorBeforeResult,
				uint? honorAfterResult, uint? winnerSide, uint? evaluation, uint? accomplishedWinConditionType, uint? remainingRound, bool isAutoUsed,
				bool isSkipBattleUsed, uint maxRarity, Dictionary<string, object> remainingUnitCountMap, Dictionary<string, object> remainingLifeMap,
				Dictionary<string, List<object>> reinforcementsMap, Dictionary<string, object> skillInvocationCountMap,
				Dictionary<string, Dictionary<string, object>> areaVisitCountMap, List<Helper> helpers)
			{
				RecoverEmptyLifeWithUnitsAlive = recoverEmptyLifeWithUnitsAlive;
				RecoverEmptyLifeWithoutUnitsAlive = recoverEmptyLifeWithoutUnitsAlive;
				ExtendRound = extendRound;
				TargetAreaCount = targetAreaCount;
				OccupatedTargetAreaCount = occupatedTargetAreaCount;
				DeadUnitCount = deadUnitCount;
				ConsumedGemAmount = consumedGemAmount;
				IsAlreadyCleared = isAlreadyCleared;
				Luck = luck;
				HonorBeforeResult = honorBeforeResult;
				HonorAfterResult = honorAfterResult;
				WinnerSide = winnerSide;
				Evaluation = evaluation;
				AccomplishedWinConditionType = accomplishedWinConditionType;
				RemainingRound = remainingRound;
				IsAutoUsed = isAutoUsed;
				IsSkipBattleUsed = isSkipBattleUsed;
				MaxRarity = maxRarity;
				RemainingUnitCountMap = remainingUnitCountMap;
				RemainingLifeMap = remainingLifeMap;
				ReinforcementsMap = reinforcementsMap;
				SkillInvocationCountMap = skillInvocationCountMap;
				AreaVisitCountMap = areaVisitCountMap;
				Helpers = helpers;
			}

			public uint? AccomplishedWinConditionType { get; set; }
			public Dictionary<string, Dictionary<string, object>> AreaVisitCountMap { get; set; }
			public uint ConsumedGemAmount { get; set; }
			public uint DeadUnitCount { get; set; }
			public uint? Evaluation { get; set; }
			public uint ExtendRound { get; set; }
			/// <summary>
			/// Holds Helper objects by reference; use Clone on each one where a separate copy is
			/// needed.
			/// </summary>
			public List<Landetix.Dao.PlayerData.UserWarFieldSessionDataEntry.Helper> Helpers { get; set; }
			public uint? HonorAfterResult { get; set; }
			public uint? HonorBeforeResult { get; set; }
			public bool IsAlreadyCleared { get; set; }
			public bool IsAutoUsed { get; set; }
			public bool IsSkipBattleUsed { get; set; }
			public uint? Luck { get; set; }
			public uint MaxRarity { get; set; }
			public uint OccupatedTargetAreaCount { get; set; }
			public uint RecoverEmptyLifeWithUnitsAlive { get; set; }
			public uint RecoverEmptyLifeWithoutUnitsAlive { get; set; }
			public Dictionary<string, List<object>> ReinforcementsMap { get; set; }
			public Dictionary<string, object> RemainingLifeMap { get; set; }
			public uint? RemainingRound { get; set; }
			public Dictionary<string, object> RemainingUnitCountMap { get; set; }
			public Dictionary<string, object> SkillInvocationCountMap { get; set; }
			public uint TargetAreaCount { get; set; }
			public uint? WinnerSide { get; set; }
		}
	
		/// <summary> A helper who joined the war field: the character, its owner, and the unit and slot it joined (null until it joins). </summary>
		public class Helper
		{
			public Helper() {}

			public Helper(uint characterID, uint ownerUserID, bool isOwnerFriend, uint lv, uint life, byte? unitID, byte? slotID)
			{
				CharacterID = characterID;
				OwnerUserID = ownerUserID;
				IsOwnerFriend = isOwnerFriend;
				Lv = lv;
				Life = life;
				UnitID = unitID;
				SlotID = slotID;
			}

			public uint CharacterID { get; set; }

			public uint OwnerUserID { get; set; }

			public bool IsOwnerFriend { get; set; }

			public uint Lv { get; set; }

			public uint Life { get; set; }

			public byte? SlotID { get; set; }

			public byte? UnitID { get; set; }

			/// <summary>
			/// MemberwiseClone makes a shallow copy, which here is a full copy because every field
			/// is a number, a flag or a nullable byte. Changing the clone leaves the original
			/// untouched.
			/// </summary>
			public Helper Clone()
			{
				return (Helper)MemberwiseClone();
			}
		}
	
		/// <summary> A session runs UnFinished until its war field ends; a played-out one is Finalizing until its
		/// result is given and it is removed (Finalized); a Discarded one restarts its war field with its helpers. </summary>
		public enum FinishStatusType
		{
			UnFinished,
			Finalizing,
			Finalized,
			Discarded
		}
	
		/// <summary>
		/// The values run from Unfinished 0 to Timeout 7 in the order declared. Inserting a name
		/// would shift the stored numbers that Init casts.
		/// </summary>
		public enum ResultType
		{
			Unfinished,
			Retired,
			Win,
			Lose,
			ExitFromWarFiled,
			RESULT_ABANDON,
			None,
			Timeout
		}
	}
}
