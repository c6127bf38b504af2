namespace Landetix.Model.WarField.Loot
{
	using System.Collections.Generic;

	using Landetix.Dao;
	using Landetix.Dao.PlayerData;

	using TeldaRel.Transaction;

	/// <summary>
	/// Loot model list factory
	/// </summary>
	public class LootModelListBuilder {
		UserLootData userLootDataDao;
		LootModelBuilder lootModelBuilder;
		List<ILootModel> listLootModels;
		
		///<summary>
		/// Constructor
		/// </summary>
		public LootModelListBuilder() {
			this.userLootDataDao = (UserLootData)HeapManager.Get(typeof(UserLootData).ToString());
			this.lootModelBuilder = new LootModelBuilder();
			this.listLootModels = new List<ILootModel>();
		}
		
		/// <summary>
		/// Build and return all of loot model list by user loot data entries
		/// </summary>
		/// <returns>The loot model list by all user loot data entries.</returns>
		public LootModelList BuildByAllUserLootDataEntries() {
			return this.BuildByUserLootDataEntries(this.userLootDataDao.Entries<UserLootDataEntry>());
		}
		
		/// <summary>
		/// Build and return loot model list by user loot data entries
		/// </summary>
		/// <returns>The loot model list by user loot data entries.</returns>
		/// <param name="userLootDataEntries">User loot data entries.</param>
		public LootModelList BuildByUserLootDataEntries(List<UserLootDataEntry> userLootDataEntries) {
			// Clear and evaluation rewards keep only the last matching entry; rare rewards keep
			// every match.
			ILootModel clearReward = null;
			ILootModel evaluationReward = null;
			List<ILootModel> luckBonusRewards = new List<ILootModel>();			
			userLootDataEntries.ForEach(userLootDataEntry => {
				ILootModel lootModel = this.lootModelBuilder.BuildByUserLoot(userLootDataEntry);	
				
				Debug.Log ("DropType: " + lootModel.DropType);
				if (lootModel.DropType == UserLootDataEntry.LootDropType.ClearReward) {
					Debug.Log("ClearReward" + lootModel);
					clearReward = lootModel;
				}
				else if (lootModel.DropType == UserLootDataEntry.LootDropType.EvaluationReward) {
					Debug.Log("EvaluationReward" + lootModel);
					evaluationReward = lootModel;
				}
				else if (lootModel.DropType == UserLootDataEntry.LootDropType.RareReward) {
					Debug.Log("運報酬" + lootModel);
					luckBonusRewards.Add (lootModel);
				}
				
				// Every built model goes into the shared list, including types outside the three
				// branches, so RemoveAll can release them later.
				this.listLootModels.Add(lootModel);
			});
			// The list field is never cleared, so a second build on the same instance returns
			// models from earlier calls as well.
			return new LootModelList(this.listLootModels, clearReward, evaluationReward, luckBonusRewards);
		}
		
		/// <summary>
		/// Remove all of loot model by user loot data entries
		/// </summary>
		public void RemoveAll() {
			// Releases every model this builder produced through the same LootModelBuilder that
			// created it.
			this.listLootModels.ForEach(lootModel => this.lootModelBuilder.Remove(lootModel));
		}
	}
}
