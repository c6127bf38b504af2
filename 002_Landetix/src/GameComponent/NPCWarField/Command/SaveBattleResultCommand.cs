/*
 * Stores the outcome of an NPC war field battle, which is read from the heap under
 * "NPCWarField.BattleResult"; replays return at once. Otherwise the session is marked for the
 * result screen, helper status is copied from the battle, battle and try counts go up, and the
 * defender is resolved from the area's opponents. A win advances progress, resets the try count
 * and the lose flag, and grants area rewards. At the end area it also grants the war field reward,
 * and it updates the event ranking when an event schedule exists. A loss sets the lose flag and
 * returns the session to war field status; either way a battle log is sent and used battle power
 * is reset.
 */
using System.Collections;
using Landetix.Model.Battle;
using System.Collections.Generic;
using System.Linq;
using Landetix.Model;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Model.Item;
using Landetix.Model.NPCWarFieldResult;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Dao.PlayerData;
using Landetix.Events;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.Events.Common;
using Landetix.HadoopLogs;
using Landetix.Model.NPCWarField;
using Landetix.Model.Ranking;
using Landetix.Model.Event;

namespace Landetix.GameComponent.NPCWarField.Command
{
	using BattleResult = Landetix.Model.Battle.BattleResult;
	/// <summary>
	/// 戦闘結果保存コマンド
	///
	/// ・後続処理あり
	/// </summary>
	public class SaveBattleResultCommand : CommandBase
	{
		public override IEnumerator Execute()
		{
            // リプレイ試合専用
            var isReplayBattle = false;
            var replayParam = TeldaRel.Transaction.HeapManager.Get("NPCWarField.ForReplay.BattleInitParam") as BattleInitParam;
            if (replayParam != null && replayParam.IsReplay) {
                isReplayBattle = true;
            }

            if (isReplayBattle) {
                yield break;
            }

			var sessionModel = new UserNPCWarFieldSessionModelBuilder().Build();
			var battleResult = TeldaRel.Transaction.HeapManager.Get("NPCWarField.BattleResult") as BattleResult;
			
			// Set to BattleResult here; the loss branch below overwrites it with WarField.
			sessionModel.SessionData.BattleStatus = UserNPCWarFieldSessionDataEntry.BattleStatusType.BattleResult;
			sessionModel.SessionData.HelperInfoMap = RetrieveHelperInfoMap(sessionModel.SessionData, battleResult);
			
			WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.TotalBattleCount += 1;
			WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.TryCount += 1;

			GiftBundleListModel gifts = null;
			
			// アドホック処理
			// 撤退時の戦闘情報には防衛ユニットが含まれないため、検索しに行く
			var battleLoseFlag = WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.BattleLoseFlag;
			// Read after the increment above and before a win resets it, so the log gets the count
			// that includes this battle; e.g. 2 earlier tries are logged as 3.
			var tryCount = WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.TryCount;
			
			// 防衛側ユニットをセット
			var currentPlayer = WarField.GetCurrentPlayer();
			var opponentAllUnits = WarField.AttackingUnit.CurrentArea.GetOpponentAllUnits(currentPlayer);
			// defendingUnitIndex is 1-based, so values from 1 to Count pass. E.g. with 3 opponents
			// an index of 3 passes (3 - 3 = 0) and selects element 2, while 0 or 4 leave the
			// defender unchanged.
			if (opponentAllUnits.Count > 0 && battleResult.defendingUnitIndex > 0 && opponentAllUnits.Count - battleResult.defendingUnitIndex >= 0)
			{
				// defendingUnitIndexは１からなので
				var index = battleResult.defendingUnitIndex - 1;
				WarField.CurrentBattle.SetDefendingUnit(opponentAllUnits[index]);
			}
			
			// A won side of 1 takes the clearing branch; any other value is handled as a loss.
			if (battleResult.GetWonSide() == 1u)
			{
				uint isRangeCleared = 0;
				// isRangeCleared becomes 1 only at the end area, outside Expert range, and when
				// this war field has the largest ID among the scenario and range master entries;
				// e.g. with entries 101, 102 and 103 only 103 clears the range.
				if (WarField.AttackingUnit.CurrentArea.ID == WarField.EndArea.ID && WarField.Range != Range.Expert)
				{
					var npcWarFieldMasterDao = DaoFacade.GetDao<NPCWarFieldMaster>();
					List<NPCWarFieldMasterEntry> npcWarFieldMasters = npcWarFieldMasterDao.FindByScenarioIDAndRange(WarField.Scenario.ID, (uint)WarField.Range);

					var warFieldIds = new List<uint>();

					foreach (var entry in npcWarFieldMasters)
					{
						warFieldIds.Add(entry.ID);
					}

					uint lastWarFieldID = warFieldIds.Max();

					isRangeCleared = WarField.ID == lastWarFieldID ? 1u : 0u;
				}

				// Modelの新進度が正しいかは保証されていない
				WarField.UserNPCWarFieldModel.AreaClear();

				var areaID = WarField.CurrentBattle.AttackingUnit.CurrentArea.ID;
				// TotalClearArea is read after AreaClear has run.
				WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.SetCurrentProgressMap((uint)WarField.Range, WarField.ID, areaID, WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.TotalClearArea, isRangeCleared);
				WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.TryCount = 0;
				WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.BattleLoseFlag = 0;

                // エリアに紐づく報酬の取得
				var npcWarFieldAreaRewardMasterDao = (NPCWarFieldAreaRewardMaster)TeldaRel.Transaction.HeapManager.Get(typeof(NPCWarFieldAreaRewardMaster).ToString());
				List<NPCWarFieldAreaRewardMasterEntry> rewards = npcWarFieldAreaRewardMasterDao.FindAllByAreaID(areaID);
				// When the area has no rewards, gifts stays null and the battle log receives null.
				if (rewards.Count > 0)
				{
					var giftIDs = new List<uint>();
					foreach (var r in rewards)
					{
						giftIDs.Add(r.GiftID);
					}
					var giftBundleListModelBuilder = new GiftBundleListModelBuilder();
					gifts = giftBundleListModelBuilder.BuildByGiftIDs(giftIDs);
					gifts.Give();
					SendHadoopLogBattleReward(gifts);
				}
                // ワーフィールド終わった時のみ、ボーナスを入手
                if (WarField.AttackingUnit.CurrentArea.ID == WarField.EndArea.ID)
                {
                	var warFieldResultModel = new WarFieldResultModelBuilder().BuildBySession(sessionModel.SessionData);
                	warFieldResultModel.GiveWarFieldReward();
                }
                // ランキング
                var eventSchedule = GetCurrentEventSchedule();
                // The ranking is updated only for scenarios that have an event war field entry.
                if (eventSchedule != null)
                {
                    ISakashoRankingMapper sakashoRankingMapper = new SakashoEventRankingMapper(eventSchedule.EventID);
                    var ranking = new Ranking(sakashoRankingMapper);
                    ranking.Update(WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry);
                }
			}
			else
			{
				WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.BattleLoseFlag = 1;
				// Re-read so that the log gets 1 instead of the value captured before the result
				// was applied.
				battleLoseFlag = WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.BattleLoseFlag;
				
				sessionModel.SessionData.BattleStatus = UserNPCWarFieldSessionDataEntry.BattleStatusType.WarField;
			}

			// Sent for both outcomes. On a win, battleLoseFlag still holds the flag as it was
			// before the reset to 0, because it was captured earlier.
			NPCEventBattleLog.Send(
				(uint)WarField.Range,
				battleResult.resultForEnemyBattleLog.isAuto,
				battleLoseFlag,
				tryCount,
				battleResult, WarField.CurrentBattle,
				sessionModel.SessionData,
				WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry,
				gifts);
            
			sessionModel.SessionData.UsedBattlePower = 0;
			yield break;
		}

		/// <summary>
		/// If the battle names a helper slot, that slot's character life and skill gauge update the
		/// session's helper data; otherwise the session's own helper slot is used. With neither,
		/// the session map is returned unchanged, and a slot with no matching attacking character
		/// throws.
		/// </summary>
		private Dictionary<string, object> RetrieveHelperInfoMap(UserNPCWarFieldSessionDataEntry session, BattleResult battleResult)
		{
			var helperData = new SingleHelperDataBuilder().BuildByDict(session.HelperInfoMap);
			
			if (battleResult.attackingUnitHelperCharacterSlotID != null)
			{
				var helperSlotID = (byte)battleResult.attackingUnitHelperCharacterSlotID;
				var characterData = battleResult.AttackingUnitCharacters.Find(delegate (CharacterData x) { return x.SlotID == helperSlotID; } );
				if (characterData == null)
				{
					throw new System.Exception(string.Format("Could not find Helper's CharacterData in Slot {0}", helperSlotID));
				}
				helperData.UpdateCharacterStatus(characterData.CurrentLife, (uint)characterData.CurrentBtlSklGauge, helperSlotID);				
				return helperData.ToDictionary();
			}

			else if (helperData.SlotID != null)
			{
				var helperSlotID = (byte)helperData.SlotID;
				var characterData = battleResult.AttackingUnitCharacters.Find(delegate (CharacterData x) { return x.SlotID == helperSlotID; } );
				
				if (characterData == null)
				{
					throw new System.Exception(string.Format("Could not find Helper's CharacterData in Slot {0}", helperSlotID));
				}
				helperData.UpdateCharacterStatus(characterData.CurrentLife, (uint)characterData.CurrentBtlSklGauge, helperSlotID);
				return helperData.ToDictionary();
			}
			return session.HelperInfoMap;
		}

		/// <returns>The current event schedule.</returns>
		private EventSchedule GetCurrentEventSchedule()
		{
			// A scenario without an event entry yields null, which skips the ranking update.
			var npcWarFieldDao = TeldaRel.Transaction.Dao.GetInstance<EventNPCWarFieldMaster>();
			var npcWarFieldEntry = npcWarFieldDao.FindByScenarioID(WarField.Scenario.ID);
			if (npcWarFieldEntry == null)
			{
				return null;
			}
			return new EventScheduleBuilder().BuildByEventID(npcWarFieldEntry.EventID);
		}

		/// <summary>
		/// SendHadoopLogBattleRewardItem
		/// </summary>
		private void SendHadoopLogBattleReward(GiftBundleListModel giftBundleListModel)
		{
			if (giftBundleListModel == null)
			{
				return;
			}

			// Each gift in the bundle sends its own item log tagged as an NPC battle prize.
			var giftList = giftBundleListModel.GetGiftList();
			giftList.ForEach(gift => {
				var log = new GetItemLog(
					(int)gift.ItemType.TypeID, (int)gift.ElementID, GetItemLog.ItemFromType.NPC_BATTLE_PRIZE, (int)gift.Amount, gift.ItemModel.ItemName);
				log.Send();
			});
		}
	}
}
