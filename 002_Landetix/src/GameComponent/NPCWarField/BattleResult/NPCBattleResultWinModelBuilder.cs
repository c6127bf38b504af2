/*
 * Builds the NPCBattleResultWinModel shown after a won NPC war field battle from the session's war
 * field and the player's progress. BuildBySession looks up the war field and its next one in
 * master data, works out progress inside the current range from the player's total cleared areas,
 * and decides from that whether the range was just completed. It always gathers the area-clear
 * rewards and the current range's rewards. When the range is complete, it returns the model that
 * marks a range clear, with next-range data filled in only while the Range value is below 4. Range
 * rewards are filtered against the player's trophy evaluation for the scenario.
 */
using System.Collections.Generic;

using System;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

using Landetix.Dao.PlayerData;

using Landetix.Model.NPCWarField;
using Landetix.Model.Inventory;
using Landetix.Model.Item;

namespace Landetix.GameComponent.NPCWarField.BattleResult
{
	public class NPCBattleResultWinModelBuilder
	{	
	    public NPCBattleResultWinModelBuilder()
		{
		}
        public NPCBattleResultWinModel BuildBySession(UserNPCWarFieldSessionDataEntry session)
        {
            // Master tables are fetched from HeapManager under the type's full name.
            var nPCWarFieldMaster = (NPCWarFieldMaster)HeapManager.Get(typeof(NPCWarFieldMaster).ToString());
            var warFieldMaster = nPCWarFieldMaster.FindByWarFieldID(session.WarFieldID);

			
            // Looked up on every call but only read inside the hasNextRound branch.
            var nextWarfieldMaster = nPCWarFieldMaster.FindByWarFieldID(warFieldMaster.NextWarFieldID);
			
			var userNPCWarFieldBuilder = new global::Landetix.Model.NPCWarField.UserNPCWarFieldBuilder();
			UserNPCWarFieldModel userNPCWarFieldModel = userNPCWarFieldBuilder.BuildByScenarioID(warFieldMaster.ScenarioID, warFieldMaster.WarFieldID);
			
			//獲得データ収集
            var nPCWarFieldRangeModel = new NPCWarFieldRangeModelBuilder().BuildByRange(warFieldMaster.ScenarioID, (global::Landetix.Model.NPCWarField.Range)warFieldMaster.Range);
			
			
			// Is 0 unless the scenario is an event war field whose clear trophy is owned; it is
			// used to drop trophy rewards that are not an upgrade.
			int currentEvaluation = GetCurrentEvaluation(warFieldMaster.ScenarioID);
			
			// Area count of the range in nPCWarFieldRangeModel, that is, the current range; it
			// becomes MaxRound below.
			uint nextRangeBaseAreaCount = GetRangeAreaCount(nPCWarFieldRangeModel);
			
			int currentRangeClearAreaRate = 0;
			
			// Sums the total enemy area counts of every range whose numeric value runs from 1 up
			// to, but not including, the current one, giving how many areas the earlier ranges
			// take.
			for(int i=1; i< (int)nPCWarFieldRangeModel.Range; i++){
					currentRangeClearAreaRate += (int)(new NPCWarFieldRangeModelBuilder().BuildByRange(warFieldMaster.ScenarioID, (global::Landetix.Model.NPCWarField.Range)i).GetTotalEnemyAreaCount());
			}
				
			// Round is the number of clears made inside this range. Example: for range value 2,
			// where range 1 has 10 areas and range 2 has 15, a TotalClearArea of 25 gives Round 25
			// - 10 = 15 of MaxRound 15.
			RoundInfoModel roundInfo = new RoundInfoModel((RoundRangeType)warFieldMaster.Range, userNPCWarFieldModel.userNPCWarFieldDataEntry.TotalClearArea - (uint)currentRangeClearAreaRate, nextRangeBaseAreaCount); 
			
			
			// The sum now counts areas through the end of the current range (25 in the example),
			// so lapRemain is 25 - 25 = 0 and hasNextRound is true; only an exact match counts.
			currentRangeClearAreaRate += (int)nextRangeBaseAreaCount;

			//UIの真ん中に出す数字
			int lapRemain = currentRangeClearAreaRate - (int)userNPCWarFieldModel.userNPCWarFieldDataEntry.TotalClearArea;
			
			//0だったら次レンジがある
			bool hasNextRound = (lapRemain == 0) ?  (true) : (false);
			
			//リワードマスター
			var npcWarFieldAreaRewardMaster = (NPCWarFieldAreaRewardMaster)HeapManager.Get(typeof(NPCWarFieldAreaRewardMaster).ToString());

			// Area-clear rewards are the entries whose AreaID equals the session's current area.
			var npcWarFieldAreaRewardMasterEntries = npcWarFieldAreaRewardMaster.GetAllMatchedEntry<NPCWarFieldAreaRewardMasterEntry>(areaReward => areaReward.AreaID == session.GetCurrentAreaID());
			
			//レンジの報酬を取得
			var rangeRewardMasters = nPCWarFieldRangeModel.NPCWarFieldRewardMasters;
			
			//データ変換
			var areaClearRewardsModel = new List<IRewardViewModel>();
			
			//属性抽出したい
			foreach(NPCWarFieldAreaRewardMasterEntry entry in npcWarFieldAreaRewardMasterEntries){
				// Each entry becomes a view model through its GiftID.
				areaClearRewardsModel.Add( new RewardViewModel(entry.GiftID));
			}


			var rangeClearRewardsModel    = new List<IRewardViewModel>();
			
			// Current-range gifts are filtered with allowEqual true, so a trophy equal to the
			// owned evaluation still shows; the next range uses false below.
			var giftBundleListModelBuilder = new GiftBundleListModelBuilder();
			
			//評価が高かったら抜いておく
			List<AbstractGiftModel> rangeRewardGiftModels = GetValidRangeRewardGifts(rangeRewardMasters, currentEvaluation, true);
			
			if(rangeRewardGiftModels.Count > 0)
			{
				foreach(var rangeRewardGiftModel in rangeRewardGiftModels){
					 // Each gift is wrapped in its own one-gift bundle because RewardViewModel
					 // reads only the first gift of a bundle.
					 rangeClearRewardsModel.Add(new RewardViewModel(giftBundleListModelBuilder.BuildByGifts(new List<AbstractGiftModel>(){rangeRewardGiftModel} )));
				}
				
			}

            List<IRewardViewModel> nextRangeClearRewardsModel = null;
			
			RoundInfoModel nextRoundInfo = null;
            //次レンジがあったら、次レンジのリワードを取得しておく
			if(hasNextRound && (int)nPCWarFieldRangeModel.Range < 4)
			{
				// Built from nextWarfieldMaster; its Round starts at 0 and MaxRound is its area
				// count, so SecondRewardPanelController shows the full count as laps left.
				var nextRangeModel = new NPCWarFieldRangeModelBuilder().BuildByRange(nextWarfieldMaster.ScenarioID, (global::Landetix.Model.NPCWarField.Range)nextWarfieldMaster.Range);

				uint nextRangeTotalCount  = GetRangeAreaCount(nextRangeModel);

				nextRoundInfo = new RoundInfoModel((RoundRangeType)nextWarfieldMaster.Range, 0, nextRangeTotalCount);
				
				nextRangeClearRewardsModel = new List<IRewardViewModel>();
				
				var nextRangeRewardMasters = nextRangeModel.NPCWarFieldRewardMasters;
				
				if(nextRangeRewardMasters != null && nextRangeRewardMasters.Count > 0)
				{
					List<AbstractGiftModel> nextRangeRewardGiftModels = GetValidRangeRewardGifts(nextRangeRewardMasters, currentEvaluation, false);
					
					if(nextRangeRewardGiftModels.Count > 0)
					{
						foreach(var nextRangeRewardGiftModel in nextRangeRewardGiftModels){
							 nextRangeClearRewardsModel.Add(new RewardViewModel(giftBundleListModelBuilder.BuildByGifts(new List<AbstractGiftModel>(){nextRangeRewardGiftModel} )));
						}
					}
				}

			}
			
            // Without a completed range, the model carries no next-range data and IsRangeClear is
            // false, which drives the single-phase result screen.
            if (!hasNextRound)
            {
                return new NPCBattleResultWinModel(roundInfo, areaClearRewardsModel, rangeClearRewardsModel);
			}
			else
			{
				// nextRoundInfo and nextRangeClearRewardsModel stay null here when the Range value
				// is 4 or more.
				return new NPCBattleResultWinModel(roundInfo, nextRoundInfo, areaClearRewardsModel, rangeClearRewardsModel, nextRangeClearRewardsModel);
			}
			
        }
		
		/// <summary>
		/// Expert uses GetEnemyAreaCountUntilRangeReward; every other range uses its total enemy
		/// area count.
		/// </summary>
		private uint GetRangeAreaCount(NPCWarFieldRangeModel rangeModel)
		{
			if(rangeModel.Range == Landetix.Model.NPCWarField.Range.Expert)
			{
				//最終レンジは特殊計算
				return rangeModel.GetEnemyAreaCountUntilRangeReward(); 
			}
			return rangeModel.GetTotalEnemyAreaCount(); //次のレンジに上がるまでの合計エリア数
		}
		
		/// <summary>
		/// Returns 0 when the scenario has no event master entry or the matching trophy is missing
		/// or has Count 0; otherwise it returns the owned trophy's Evaluation.
		/// </summary>
		private int GetCurrentEvaluation(uint scenarioID)
		{
			var eventNPCWarFieldMaster = (EventNPCWarFieldMaster)HeapManager.Get(typeof(EventNPCWarFieldMaster).ToString());
			EventNPCWarFieldMasterEntry eventNPCWarFieldMasterEntry =  eventNPCWarFieldMaster.FindByScenarioID(scenarioID);
			var currentEvaluation = 0;
			
			if(eventNPCWarFieldMasterEntry != null)
			{
				//ヒットしたらイベントのトロフィーだったらパラメーター取得
				TrophyInventory trophyInventory = global::Landetix.Model.Inventory.InventoryModel.GetInventory<TrophyInventory>();
				// Refreshes the inventory list before the trophy lookup.
				trophyInventory.UpdateList();
									 
				//クリアレンジのトロフィーを取得
				IInventoryItemTrophy trophyInventoryItem = trophyInventory.GetInventoryItemByEventIDAndEventScheme((int)eventNPCWarFieldMasterEntry.EventID, (uint)4);

				if(trophyInventoryItem != null && trophyInventoryItem.Count > 0)
				{
					currentEvaluation = trophyInventoryItem.TrophyItemData.Evaluation;
				}
			}			
			return currentEvaluation;
			
		}
		
		
		/// <summary>
		/// Turns reward master entries into gift models and keeps non-trophy gifts plus trophies
		/// whose evaluation beats currentEvaluation, or equals it when allowEqual is true. Example:
		/// with an owned evaluation of 2, a 3 is kept, a 2 only with allowEqual, and a 1 never. An
		/// empty master list yields an empty list.
		/// </summary>
		private List<AbstractGiftModel> GetValidRangeRewardGifts(List<NPCWarFieldRewardMasterEntry> rangeRewardMasters, int currentEvaluation, bool allowEqual)
		{
            var giftBundleListModelBuilder = new GiftBundleListModelBuilder();
			
			List<uint> giftIDs = new List<uint>(); 
			foreach(NPCWarFieldRewardMasterEntry rangeRewardMasterEntry in rangeRewardMasters)
			{
				giftIDs.Add(rangeRewardMasterEntry.GiftID);
			}
			
			GiftBundleListModel rangeRewardGiftBundle = giftIDs.Count > 0 ? giftBundleListModelBuilder.BuildByGiftIDs(giftIDs) : null;
			
			List<AbstractGiftModel> rangeRewardGiftModels = null;
			
			//新しい物あったら生成して上げて条件に沿っているかチェック
			if(rangeRewardGiftBundle!=null){
				rangeRewardGiftModels =  rangeRewardGiftBundle.GetGiftList().FindAll(
											(eachGift) =>
											{
												if(eachGift.ItemType == InventoryItemType.Trophy){
													// Trophy gifts whose item model is not
													// ITrophyItemData are dropped.
													ITrophyItemData itd = eachGift.ItemModel as ITrophyItemData;
													//下位互換は渡さない
													if(itd != null){
														if((itd.Evaluation > currentEvaluation) || (allowEqual && (itd.Evaluation == currentEvaluation))){
															return true;
														}
													}
												}
												else {
													return true;
												}
												return false;
											}
										);
			}
			else{
				rangeRewardGiftModels = new List<AbstractGiftModel>();
			}
			
			return rangeRewardGiftModels;
			
		}
	}
}
