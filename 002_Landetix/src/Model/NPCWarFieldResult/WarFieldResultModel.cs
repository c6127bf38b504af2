/*
 * Settles the result of an NPC war field session. Win closes a running session, and
 * GiveWarFieldReward grants the war field's master-defined rewards and logs each granted gift.
 * Both work on the session entry and NPCWarFieldModel passed to the constructor, which
 * WarFieldResultModelBuilder supplies. Rewards split into two groups. First-clear gifts are
 * filtered against the trophy the player already holds for the matching event, and on the last map
 * of a looping war field they are granted only while that loop map is uncleared. Repeat gifts are
 * granted whenever any exist. Win and GiveWarFieldReward do not call each other, so callers choose
 * the order.
 */
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.Model.Item;
using Landetix.Model.NPCWarField;
using Landetix.Model.Scenario;
using Landetix.Model.Inventory;
using Landetix.HadoopLogs;
using TeldaRel.Transaction;
using System.Collections.Generic;
using System;

namespace Landetix.Model.NPCWarFieldResult
{
    public class WarFieldResultModel
    {
        /// <summary>
        /// Session whose FinishStatus gates Win. Both fields stay null after the parameterless
        /// constructor, and Win then returns at once.
        /// </summary>
        private UserNPCWarFieldSessionDataEntry userNPCWarFieldSessionDataEntry;
        private NPCWarFieldModel npcWarFieldModel;

        public WarFieldResultModel()
        {
        }

        public WarFieldResultModel(UserNPCWarFieldSessionDataEntry userNPCWarFieldSessionDataEntry, NPCWarFieldModel npcWarFieldModel)
        {
            var userModel = ModelFacade.Get<UserModel>();
            userModel.Initialize();

            this.npcWarFieldModel = npcWarFieldModel;
            this.userNPCWarFieldSessionDataEntry = userNPCWarFieldSessionDataEntry;
        }

        public NPCWarFieldModel NPCWarFieldModel
        {
            get { return npcWarFieldModel; }
        }

        /// <summary>
        /// Moves a session from NO_FINISH to FINISH, advancing the war field model first. A null
        /// session or any status other than NO_FINISH leaves everything untouched, so a second call
        /// does nothing.
        /// </summary>
        public void Win()
        {
            if (userNPCWarFieldSessionDataEntry == null)
                return;

            // Do not win when the NPC War Field is not running
            if (userNPCWarFieldSessionDataEntry.FinishStatus != UserNPCWarFieldSessionDataEntry.FinishStatusType.NO_FINISH)
                return;

            // Mark finished, set the next NPC Warfield to current
            npcWarFieldModel.SetupForNextWarField();

            userNPCWarFieldSessionDataEntry.FinishStatus = UserNPCWarFieldSessionDataEntry.FinishStatusType.FINISH;
        }

        private void SendHadoopLog()
        {
        }

        public void GiveWarFieldReward()
        {
			// Step one finds the evaluation of the trophy the player already owns for the event
			// tied to this scenario. It stays 0 when the scenario has no event entry or no such
			// trophy is held.
			uint scenarioID = npcWarFieldModel.ScenarioID;
            EventNPCWarFieldMaster eventNPCWarFieldMaster = HeapManager.Get(typeof(EventNPCWarFieldMaster).ToString()) as EventNPCWarFieldMaster;
            EventNPCWarFieldMasterEntry eventNPCWarFieldMasterEntry = eventNPCWarFieldMaster.FindByScenarioID(scenarioID);
			int lastEvaluation = 0;
			if (eventNPCWarFieldMasterEntry != null)
            {
				TrophyInventory trophyInventory = InventoryModel.GetInventory<TrophyInventory>();
				// The trophy list is refreshed before the lookup.
				trophyInventory.UpdateList();
				IInventoryItemTrophy eventTrophyInventoryItem = trophyInventory.GetInventoryItemByEventIDAndEventScheme((int)eventNPCWarFieldMasterEntry.EventID, 4);
				// A held item with Count 0 counts as not owned, so lastEvaluation stays 0.
				if (eventTrophyInventoryItem != null && eventTrophyInventoryItem.Count > 0)
                {
					lastEvaluation = eventTrophyInventoryItem.TrophyItemData.Evaluation;
				}
			}

			UInt32 warFieldID = npcWarFieldModel.ID;
            NPCWarFieldRewardMaster npcWarFieldRewardMaster = HeapManager.Get(typeof(NPCWarFieldRewardMaster).ToString()) as NPCWarFieldRewardMaster;
            // Step two sorts every reward row for this war field ID by FirstTimeOnly. Each list is
            // built into a bundle only when it is non-empty, so either bundle can stay null.
            List<NPCWarFieldRewardMasterEntry> npcWarFieldRewardMasterEntries = npcWarFieldRewardMaster.FindAllByWarFieldID(warFieldID);
            GiftBundleListModelBuilder giftBundleListModelBuilder = new GiftBundleListModelBuilder();
            GiftBundleListModel firstClearRewardGiftBundleListModel = null;
            GiftBundleListModel rewardGiftBundleListModel = null;

			if (npcWarFieldRewardMasterEntries.Count > 0)
            {
                List<uint> firstClearRewardGiftIDList = new List<uint>();
                List<uint> rewardGiftIDList = new List<uint>();

                foreach (NPCWarFieldRewardMasterEntry rewardMasterEntry in npcWarFieldRewardMasterEntries)
                {
                    if (rewardMasterEntry.FirstTimeOnly)
                    {
                        firstClearRewardGiftIDList.Add(rewardMasterEntry.GiftID);
                    }
                    else
                    {
                        rewardGiftIDList.Add(rewardMasterEntry.GiftID);
                    }
                }
                
                if (firstClearRewardGiftIDList.Count > 0)
                {
                    firstClearRewardGiftBundleListModel = giftBundleListModelBuilder.BuildByGiftIDs(firstClearRewardGiftIDList);
                }
                if (rewardGiftIDList.Count > 0)
                {
                    rewardGiftBundleListModel = giftBundleListModelBuilder.BuildByGiftIDs(rewardGiftIDList);
                }
            }

			if (null != firstClearRewardGiftBundleListModel) {
				// Non-trophy gifts always pass, and a trophy passes only if its evaluation beats
				// the owned one. For example, owning evaluation 2 and being offered trophies of 1,
				// 2 and 3, only the 3 survives. A trophy gift whose ItemModel is not
				// ITrophyItemData is dropped.
				List<AbstractGiftModel> resultAbstractGiftModels = firstClearRewardGiftBundleListModel.GetGiftList().FindAll(eachGift => {
					if (eachGift.ItemType != InventoryItemType.Trophy) return true;
					ITrophyItemData thisTrophyItemModel = eachGift.ItemModel as ITrophyItemData;
					return thisTrophyItemModel != null && thisTrophyItemModel.Evaluation > lastEvaluation;
				});
				// The bundle is rebuilt from the survivors, or discarded when none remain, so
				// nothing first-clear is given below.
				if (resultAbstractGiftModels.Count > 0) {
					firstClearRewardGiftBundleListModel = giftBundleListModelBuilder.BuildByGifts(resultAbstractGiftModels);
				} else {
					firstClearRewardGiftBundleListModel = null;
				}
			}

            // On the last map of a looping war field, first-clear gifts are granted only while
            // IsLoopMapCleared is false, and ClearLoopWarField is called on every such result
            // whether or not gifts were given. Elsewhere, first-clear gifts are granted whenever
            // any survived filtering.
            if (npcWarFieldModel.NPCWarFieldMaster.IsLoop && npcWarFieldModel.NPCWarFieldMaster.IsLast)
            {
                if (!npcWarFieldModel.IsLoopMapCleared)
                {
                    if (firstClearRewardGiftBundleListModel != null)
                    {
                        firstClearRewardGiftBundleListModel.Give();
                        SendHadoopLogClearReward(firstClearRewardGiftBundleListModel);
                    }
                }
                npcWarFieldModel.ClearLoopWarField();
            }
            else
            {
                if (firstClearRewardGiftBundleListModel != null)
                {
                    firstClearRewardGiftBundleListModel.Give();
                    SendHadoopLogClearReward(firstClearRewardGiftBundleListModel);
                }
            }

            // Repeat gifts do not depend on the loop checks.
            if (rewardGiftBundleListModel != null)
            {
                rewardGiftBundleListModel.Give();
                SendHadoopLogClearReward(rewardGiftBundleListModel);
            }
        }

        /// <summary>
        /// Sends one GetItemLog per gift in the bundle, tagged NPC_CLEAR_PRIZE, with its type ID,
        /// element ID, amount and item name. It is called right after each Give.
        /// </summary>
        private void SendHadoopLogClearReward(GiftBundleListModel giftBundleListModel)
        {
            if (giftBundleListModel == null)
                return;
            var materialsList = giftBundleListModel.GetGiftList();
            materialsList.ForEach(gift =>
            {
                GetItemLog getItemLog = new GetItemLog((int)gift.ItemType.TypeID,
                    (int)gift.ElementID, GetItemLog.ItemFromType.NPC_CLEAR_PRIZE, (int)gift.Amount,
                    gift.ItemModel.ItemName);
                getItemLog.Send();
            });
        }
    }
}
