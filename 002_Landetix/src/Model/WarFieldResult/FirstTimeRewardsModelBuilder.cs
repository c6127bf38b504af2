/*
 * Decides which first-time rewards a finished war field grants and collects them into a
 * FirstTimeRewardsModel keyed by reward type. BuildByWarFieldModel checks four cases in turn: war
 * field clear, S evaluation, scenario clear and world clear. Each one is added only when its
 * condition holds and a reward exists. The scenario and world checks build their models through
 * builders created per call. The world check also reads the scenario and war field masters from
 * HeapManager to find the world's last war field.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.Item;
using Landetix.Model.Scenario;
using Landetix.Model.WarField;
using Landetix.Model.World;

namespace Landetix.Model.WarFieldResult
{
	/// <summary>
	/// 履行時最初だけもらえる報酬リストのモデルを組みたてる
	/// </summary>
	public class FirstTimeRewardsModelBuilder
	{
		public FirstTimeRewardsModelBuilder ()
		{
		}
		
		/// <summary>
		/// モデルをビルドする
		/// </summary>
		/// <param name="warFieldModel">戦場モデル</param>
		/// <param name="isMaxEvaluation">最大評価かどうか</param>
		public FirstTimeRewardsModel BuildByWarFieldModel (WarFieldModel warFieldModel, bool isMaxEvaluation)
		{
			FirstTimeRewardsModel firstTimeRewardsModel = new FirstTimeRewardsModel ();
			// WorldModelBuilder is given the same scenarioModelBuilder that builds the
			// ScenarioModel below, so both views of the scenario come from one builder.
			GiftBundleListModelBuilder giftBundleListModelBuilder = new GiftBundleListModelBuilder ();
			ScenarioModelBuilder scenarioModelBuilder = new ScenarioModelBuilder ();
			ScenarioListModelBuilder scenarioListModelBuilder = new ScenarioListModelBuilder (scenarioModelBuilder);
			WarFieldModelBuilder warFieldModelBuilder = new WarFieldModelBuilder ();
			UserWorldModelBuilder userWorldModelBuilder = new UserWorldModelBuilder ();
			WorldModelBuilder worldModelBuilder = new WorldModelBuilder (warFieldModelBuilder, scenarioModelBuilder, scenarioListModelBuilder, userWorldModelBuilder);

			Debug.Log ("warFieldModel: isCleared" + warFieldModel.IsCleared);
			Debug.Log ("warFieldModel: FirstTimeClearReward" + warFieldModel.FirstTimeClearReward);
			//戦場クリアの報酬判定
			if (!warFieldModel.IsCleared && warFieldModel.FirstTimeClearReward != null) {
				firstTimeRewardsModel.Add (FirstTimeRewardType.WarFieldClear, warFieldModel.FirstTimeClearReward);
			}
			
			//S評価の報酬判定
			if (isMaxEvaluation && warFieldModel.HasFirstTimeSClearReward && !warFieldModel.ReceivedFirstTimeSclearReward) {
				firstTimeRewardsModel.Add (FirstTimeRewardType.SEvaluation, warFieldModel.FirstTimeSClearReward);
			}
			
			//ミッションクリアの報酬判定
			ScenarioModel scenarioModel = scenarioModelBuilder.BuildByScenarioID (warFieldModel.ScenarioID);
			// The scenario reward is built from its gift ID into a GiftBundleListModel, while the
			// war field rewards above are added as they are.
			if (scenarioModel.IsLastUnclearedWarField (warFieldModel)) {
				if (scenarioModel.FirstTimeClaerReward != null) {
					GiftBundleListModel scenarioClearReward = giftBundleListModelBuilder.BuildByGiftID (scenarioModel.FirstTimeClaerReward.Value);
					firstTimeRewardsModel.Add (FirstTimeRewardType.ScenarioClear, scenarioClearReward);
				}
			}
			
			//軍勢クリアの報酬判定
			if (!scenarioModel.HasWorldID ()) {
				return firstTimeRewardsModel;
			}
			
			WorldModel worldModel = worldModelBuilder.BuildByWorldID (scenarioModel.WorldID);

			//lastWarFieldかどうか
			if (!warFieldModel.IsCleared && GetLastWarFieldByWorldID (scenarioModel.WorldID).ID == warFieldModel.ID) {
				if (worldModel.FirstTimeClearReward != null && worldModel.ID != WorldMaster.OdaWorldID) {
					firstTimeRewardsModel.Add (FirstTimeRewardType.WorldClear, giftBundleListModelBuilder.BuildByGiftID (worldModel.FirstTimeClearReward.Value));
				}
			}

			return firstTimeRewardsModel;
		}

		/// <summary>
		/// Finds the entry GetBiggestScenarioByWorldID returns for the world, then the entry
		/// GetBiggestByScenarioID returns for that scenario. Both masters are fetched from
		/// HeapManager by their type name.
		/// </summary>
		private WarFieldMasterEntry GetLastWarFieldByWorldID (uint worldID)
		{
			ScenarioMaster scenarioMaster = (ScenarioMaster)TeldaRel.Transaction.HeapManager.Get (typeof(ScenarioMaster).ToString ());
			WarFieldMaster warFieldMaster = (WarFieldMaster)TeldaRel.Transaction.HeapManager.Get (typeof(WarFieldMaster).ToString ());
			ScenarioMasterEntry scenarioMasterEntry = scenarioMaster.GetBiggestScenarioByWorldID (worldID);
			return warFieldMaster.GetBiggestByScenarioID (scenarioMasterEntry.ID);
		}

	}
}
