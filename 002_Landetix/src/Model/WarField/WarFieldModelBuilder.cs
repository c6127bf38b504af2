/*
 * Assembles a WarFieldModel from a war field master entry. It loads the player's progress for that
 * field, the owning scenario entry, the loot gift bundles, three reward lotteries and the
 * first-clear and first-S-clear bundles. It also builds the limited theme and the scenario's time
 * limits for the chosen entrance resource. Overloads without a resource use Stamina. Lookups by ID
 * go through the master table in HeapManager first.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.Item;
using Landetix.Model.Scenario;
using Landetix.Model.WarField.Loot;
using System.Collections.Generic;
using TeldaRel.Transaction;

namespace Landetix.Model.WarField
{
	public class WarFieldModelBuilder
	{

		public WarFieldModelBuilder ()
		{
		}
		 
		public WarFieldModel BuildByWarFieldID(uint warFieldID){
			return BuildByWarFieldID(warFieldID, WarFieldEntranceResource.Stamina);
		}

		public WarFieldModel BuildByWarFieldID(uint warFieldID, WarFieldEntranceResource warFieldEntranceResource)
		{
			WarFieldMaster warFieldMaster = (WarFieldMaster)HeapManager.Get(typeof(WarFieldMaster).ToString());
			// Master entries are keyed by the ID's decimal string.
			WarFieldMasterEntry warFieldMasterEntry = (WarFieldMasterEntry)warFieldMaster.GetEntry(warFieldID.ToString());

			// An unknown ID throws here instead of passing null on to the build step.
			if (warFieldMasterEntry == null)
			{
				throw new KeyNotFoundException("warFieldId: " + warFieldID + "is not in WarFieldMaster");
			}

			return BuildByWarFieldMaster(warFieldMasterEntry, warFieldEntranceResource);
		}

		public WarFieldModel BuildByWarFieldMaster(WarFieldMasterEntry warFieldMasterEntry)
		{
			return BuildByWarFieldMaster(warFieldMasterEntry, WarFieldEntranceResource.Stamina);
		}

		public WarFieldModel BuildByWarFieldMaster(WarFieldMasterEntry warFieldMasterEntry, WarFieldEntranceResource warFieldEntranceResource)
		{
			UserWarFieldModel userWarFieldModel = (new UserWarFieldBuilder ()).BuildByWarFieldID (warFieldMasterEntry.ID);
			
			ScenarioMaster scenarioMaster = (ScenarioMaster)HeapManager.Get(typeof(ScenarioMaster).ToString());
			// The scenario entry is not null-checked, so a missing one is passed to the model as
			// null.
			ScenarioMasterEntry scenarioMasterEntry = (ScenarioMasterEntry)scenarioMaster.GetEntry(warFieldMasterEntry.ScenarioID.ToString());

			GiftBundleListModelBuilder giftBundleListModelBuilder = new GiftBundleListModelBuilder ();

			GiftBundleListModel lootCandidates = giftBundleListModelBuilder.BuildByGiftIDs (warFieldMasterEntry.LootCandidates);

			WarFieldBattleLotteryBuilder warFieldBattleLotteryBuilder = new WarFieldBattleLotteryBuilder ();

			// All three lotteries are built whatever the lot IDs hold; only the first-time bundles
			// below are optional.
			WarFieldBattleLottery clearReward = warFieldBattleLotteryBuilder.BuildByLotID (warFieldMasterEntry.ClearReward);
			WarFieldBattleLottery evaluationReward = warFieldBattleLotteryBuilder.BuildByLotID (warFieldMasterEntry.EvaluationReward);
			WarFieldBattleLottery luckBonusReward = warFieldBattleLotteryBuilder.BuildByLotID (warFieldMasterEntry.LuckBonusReward);

			GiftBundleListModel firstTimeClearReward=null;
			// A first-clear bundle is built for any ID that is present, including 0.
			if(warFieldMasterEntry.FirstTimeClearReward.HasValue){
				firstTimeClearReward = giftBundleListModelBuilder.BuildByGiftID(warFieldMasterEntry.FirstTimeClearReward.Value);
			}
			
			GiftBundleListModel firstTimeSClearReward=null;
			if(warFieldMasterEntry.FirstTimeSClearReward.HasValue){
				// The S-clear bundle also needs a nonzero ID, so 0 leaves it null and
				// HasFirstTimeSClearReward false.
				if(warFieldMasterEntry.FirstTimeSClearReward.Value != 0){
					firstTimeSClearReward = giftBundleListModelBuilder.BuildByGiftID(warFieldMasterEntry.FirstTimeSClearReward.Value);
				}
			}

			LimitedWarFieldThemeModel limitedWarFieldThemeModel = new LimitedWarFieldThemeModel(warFieldMasterEntry);

			// Time limits come from the scenario ID and the entrance resource, so fields of one
			// scenario get limits built from the same inputs.
			TimeLimitationSetModel timeLimitationSetModel = new TimeLimitationSetModelBuilder()
				.BuildByScenarioIDAndWarFieldEntranceResource(warFieldMasterEntry.ScenarioID, warFieldEntranceResource);
			
			return new WarFieldModel(
				warFieldMasterEntry,
				scenarioMasterEntry,
			    userWarFieldModel,
			    lootCandidates,
			    clearReward,
			    evaluationReward,
			    firstTimeClearReward,
			    luckBonusReward,
				timeLimitationSetModel,
				warFieldEntranceResource,
				firstTimeSClearReward,
				limitedWarFieldThemeModel
			);
			
		}
		
	}
}
