/*
 * Applies the rewards of a finished war field session to the player and keeps one view model per
 * reward kind for display. The constructor initializes the shared UserModel and CityModel and
 * builds the loot list from all stored user loot entries. Win acts only on an unfinished session.
 * It builds the evaluation first, grants honor, money, material, loot and first-time rewards, then
 * summarizes limit-break and gem use. Finally it writes the post-result honor and evaluation into
 * the session statistic, clears the war field, stores its evaluation and marks the session
 * Finalizing. Lose only marks the session Finalizing.
 */
using Landetix.Model.WarField.Loot;
using Landetix.Model.WarField;

namespace Landetix.Model.WarFieldResult
{
    using WarFieldEvaluation = Dao.PlayerData.WarFieldEvaluation;
	using UserWarFieldSessionDataEntry = Dao.PlayerData.UserWarFieldSessionDataEntry;


	public class WarFieldResultModel
	{
		private Dao.PlayerData.UserWarFieldSessionDataEntry userWarFieldSessionDataEntry;
        private WarFieldModel warFieldModel;
        private LootModelListBuilder lootModelListBuilder;
        private LootModelList lootModelList;
        private FirstTimeRewardsModel firstTimeRewardsModel;

        public HonorResultViewModel honorResultModel;
		public MoneyResultViewModel moneyResultModel;
        public MaterialResultViewModel materialResultModel;
        public EvalResultViewModel evalResultModel;
        private LootsResultViewModel lootsResultViewModel;
        private FirstTimeRewardsResultViewModel firstTimeRewardsResultViewModel;
        private LimitBreakResultViewModel limitBreakResultViewModel;
        private GemsResultViewModel gemsResultViewModel;


        public WarFieldResultModel() {

        }

        public WarFieldResultModel(UserWarFieldSessionDataEntry userWarFieldSessionDataEntry, LootModelListBuilder lootModelListBuilder, WarFieldModel warFieldModel, FirstTimeRewardsModel firstTimeRewardsModel)
		{
			if (userWarFieldSessionDataEntry == null) { }

            // Both shared models are initialized before any reward step here reads or changes the
            // user's honor, money or material.
            ModelFacade.Get<UserModel>().Initialize();
            ModelFacade.Get<City.CityModel>().Initialize(null);

            this.warFieldModel = warFieldModel;
			this.userWarFieldSessionDataEntry = userWarFieldSessionDataEntry;
            this.lootModelListBuilder = lootModelListBuilder;
            // The list is built at construction; AddLoots later works on this same list.
            this.lootModelList = lootModelListBuilder.BuildByAllUserLootDataEntries();
            this.firstTimeRewardsModel = firstTimeRewardsModel;
		}

        public WarFieldModel WarFieldModel
        {
            get{ return warFieldModel; }
        }

        public HonorResultViewModel HonorResultModel
        {
            get{ return honorResultModel; }
        }

		public MoneyResultViewModel MoneyResultModel
		{
			get{ return moneyResultModel; }
		}

        public MaterialResultViewModel MaterialResultModel
        {
            get { return materialResultModel; }
        }

        public EvalResultViewModel EvalResultModel
        {
            get { return evalResultModel; }
        }

        public LootsResultViewModel LootsResultViewModel
        {
            get { return lootsResultViewModel; }
        }

        public FirstTimeRewardsResultViewModel FirstTimeRewardsResultViewModel
        {
            get { return firstTimeRewardsResultViewModel; }
        }

        public LimitBreakResultViewModel LimitBreakResultViewModel
        {
            get { return limitBreakResultViewModel; }
        }

        public GemsResultViewModel GemsResultViewModel
        {
            get { return gemsResultViewModel; }
        }

        public string WarFieldTitle
        {
            get{
                if(warFieldModel != null)
                {
                    return warFieldModel.Title;
                }
                // Fallback for a model built without a war field, as the parameterless constructor
                // leaves it.
                return "test...";
            }
        }
        
        public uint HelperOwnerPlayerID
        {
            get
            {
                // Only the first helper is considered; no helpers gives 0.
                var Helpers = userWarFieldSessionDataEntry.Statistic.Helpers;
                if (Helpers == null || Helpers.Count==0)
                {
                    return 0;
                }
                return Helpers[0].OwnerUserID;
            }
        }

        public bool IsHelperOwnerFriend
        {
            get
            {
                // Same first-helper rule as HelperOwnerPlayerID; no helpers gives false.
                var Helpers = userWarFieldSessionDataEntry.Statistic.Helpers;
                if(Helpers == null || Helpers.Count==0)
                {
                    return false;
                }
                return Helpers[0].IsOwnerFriend;
            }
        }

        public void Lose()
        {
            // Grants nothing; only an unfinished session is moved on, any other status is left as
            // is.
            if (userWarFieldSessionDataEntry.FinishStatus != UserWarFieldSessionDataEntry.FinishStatusType.UnFinished)
            {
                return;
            }

            userWarFieldSessionDataEntry.FinishStatus = UserWarFieldSessionDataEntry.FinishStatusType.Finalizing;
        }

        public void Win()
        {
            if(userWarFieldSessionDataEntry != null)
            {
                // Win sets Finalizing at its end, so every call after the first returns here.
                if (userWarFieldSessionDataEntry.FinishStatus != UserWarFieldSessionDataEntry.FinishStatusType.UnFinished)
                {
                    return;
                }

                evalResultModel = new EvalResultViewModel(userWarFieldSessionDataEntry);
                this.honorResultModel = this.AddHonor();
                this.moneyResultModel = this.AddMoney();
                this.materialResultModel = this.AddMaterial();
                this.lootsResultViewModel = this.AddLoots();

                Debug.Log(lootsResultViewModel);

                firstTimeRewardsResultViewModel = AddFirstTimeRewards();

                Debug.Log(firstTimeRewardsResultViewModel);

                limitBreakResultViewModel = AddLimitBreak();
                gemsResultViewModel = AddGems();

                //honor after result
                var stat = userWarFieldSessionDataEntry.Statistic;
                UserModel userModel = ModelFacade.Get<UserModel>();
                // Read after AddHonor, so it already includes the honor just granted.
                stat.HonorAfterResult = (uint)userModel.Honor;
                stat.Evaluation = EvalResultModel.Count;
                userWarFieldSessionDataEntry.Statistic = stat;

                this.ClearWarField();
                this.SetMaxEval();
                
                // Setting this last means the rewards above are applied before the session leaves
                // UnFinished.
                userWarFieldSessionDataEntry.FinishStatus = UserWarFieldSessionDataEntry.FinishStatusType.Finalizing;
            }
        }

        private LootsResultViewModel AddLoots()
        {
            if (userWarFieldSessionDataEntry != null)
            {
                // Order matters: the clear reward, the evaluation reward (only at max evaluation)
                // and the luck bonus are marked first. They are logged while still unopened, then
                // opened.
                this.lootModelList.SetClearRewardDropped();

                if (evalResultModel.IsMaxRank())
                {
                    this.lootModelList.SetEvaluationRewardDropped();
                }

                this.lootModelList.SetLuckBonusRewardDropped();

                this.SendHadoopLog();

                this.lootModelList.OpenAllDropped();

                var lootsResultViewModel = new LootsResultViewModelBuilder().BuildByLootModelList(this.lootModelList);
                // The builder's RemoveAll runs only after the view model has been built from the
                // list.
                this.lootModelListBuilder.RemoveAll();

                return lootsResultViewModel;
            }
            return null;
        }

        private void SendHadoopLog()
        {
            this.lootModelList.SendHadoopLog(this.userWarFieldSessionDataEntry.CreatedAt, this.warFieldModel.ScenarioID, this.warFieldModel.ID, this.warFieldModel.Title, this.warFieldModel.IsCleared);
        }

        private FirstTimeRewardsResultViewModel AddFirstTimeRewards()
        {
            if(userWarFieldSessionDataEntry == null) { return null; }

            // Rewards are granted before the view model is built from the same model.
            firstTimeRewardsModel.GiveAll();
            var model = new FirstTimeRewardsResultViewModelBuilder().Build(firstTimeRewardsModel);
            return model;

        }

        private void SetMaxEval()
        {
            // Overwrites MaxEval with this result's count; a count of 3 also marks the first-time
            // S-clear reward received.
            warFieldModel.MaxEval = this.EvalResultModel.Count;
            if(EvalResultModel.Count == 3)
            {
                warFieldModel.SetFirstTimeSClearRewardReceived();
            }
        }

		private HonorResultViewModel AddHonor()
		{
			var giveHonorValue = warFieldModel.GetClearHonorPoint();

            UserModel userModel = ModelFacade.Get<UserModel>();
            // Honor before the grant is captured so the view model can show both the old value and
            // the amount added.
            var currentHonor = (uint)userModel.Honor;
            userModel.AddHonor((int)giveHonorValue);

			return new HonorResultViewModel(giveHonorValue, currentHonor);
		}

		private MoneyResultViewModel AddMoney()
		{
			var totalMultiplyValue = EvalResultModel.Multiply;

            var originalDropValue = warFieldModel.RewardMoney;

            UserModel userModel = ModelFacade.Get<UserModel>();
            // The view model is built from money before the grant, the base reward and the
            // evaluation multiplier.
            var currentMoney = (uint)userModel.Money;

            var moneyResultModel = new MoneyResultViewModel(currentMoney, 
                                                            originalDropValue, 
                                                            totalMultiplyValue);

            var clear = warFieldModel.IsCleared ? 1 : 0;

            // Both logs record the truncated product of reward and multiplier, for example 100 × 2
            // logs 200. The amount actually added to Money comes from the view model's delta.
            var questGetItemLog = new HadoopLogs.QuestGetItemLog(
                userWarFieldSessionDataEntry.CreatedAt, 
                warFieldModel.ScenarioID,
                warFieldModel.ID, 
                warFieldModel.Title, 
                clear, 
                (int)Inventory.InventoryItemType.Money.TypeID,
                (int)Inventory.InventoryItemType.Money.ElementID, 
                (int)(originalDropValue * totalMultiplyValue));

            var getItemLog = new HadoopLogs.GetItemLog(
                (int)Inventory.InventoryItemType.Money.TypeID,
                (int)Inventory.InventoryItemType.Money.ElementID,
                HadoopLogs.GetItemLog.ItemFromType.BATTLE_PRIZE, 
                (int)(originalDropValue * totalMultiplyValue),
                Inventory.InventoryModel.Money().ItemData.ItemName);
            
            getItemLog.Send();
            questGetItemLog.Send();
            userModel.Money += (int)moneyResultModel.DeltaMoneyIncreasedMultiplied;
            
            return moneyResultModel;

		}

        private MaterialResultViewModel AddMaterial()
        {
            var totalMultiplyValue = EvalResultModel.Multiply;

            var dropValue = warFieldModel.RewardMaterial;

            UserModel userModel = ModelFacade.Get<UserModel>();
            var currentMaterial = (uint)userModel.Material;

            // Same pattern as AddMoney: the view model takes material before the grant, and both
            // logs carry the truncated reward × multiplier.
            var materialResultModel = new MaterialResultViewModel(currentMaterial,
                                                                  dropValue,
                                                                  totalMultiplyValue);

            var clear = warFieldModel.IsCleared ? 1 : 0;
            var questGetItemLog = new HadoopLogs.QuestGetItemLog(
                userWarFieldSessionDataEntry.CreatedAt, 
                warFieldModel.ScenarioID,
                warFieldModel.ID, 
                warFieldModel.Title, 
                clear, 
                (int)Inventory.InventoryItemType.Material.TypeID,
                (int)Inventory.InventoryItemType.Material.ElementID, 
                (int)(dropValue * totalMultiplyValue));

            var getItemLog = new HadoopLogs.GetItemLog(
                (int)Inventory.InventoryItemType.Material.TypeID,
                (int)Inventory.InventoryItemType.Material.ElementID,
               HadoopLogs.GetItemLog.ItemFromType.BATTLE_PRIZE,
                (int)(dropValue * totalMultiplyValue),
                Inventory.InventoryModel.Material().ItemData.ItemName);
            
            getItemLog.Send();
            questGetItemLog.Send();
            // The amount added is the view model's delta, not the logged product.
            userModel.Material += (int)materialResultModel.DeltaIncreasedMultiplied;
            
            return materialResultModel;
            
        }

        private GemsResultViewModel AddGems()
        {
            if (userWarFieldSessionDataEntry != null)
            {
                uint extendRound = userWarFieldSessionDataEntry.Statistic.ExtendRound;
                uint recoverEmptyLifeMember = userWarFieldSessionDataEntry.Statistic.RecoverEmptyLifeWithUnitsAlive;
                uint recoverEmptyLifeReinforcement = userWarFieldSessionDataEntry.Statistic.RecoverEmptyLifeWithoutUnitsAlive;
                uint consumedGemAmount = userWarFieldSessionDataEntry.Statistic.ConsumedGemAmount;

                // Recoveries with and without units alive are summed into one count.
                var model = new GemsResultViewModel(extendRound, recoverEmptyLifeMember + recoverEmptyLifeReinforcement, consumedGemAmount);
                return model;
            }
            return null;
        }

        private LimitBreakResultViewModel AddLimitBreak()
        {
            if (userWarFieldSessionDataEntry != null)
            {
                var model = new LimitBreakResultViewModel(userWarFieldSessionDataEntry);
                // The first character's texture is loaded here, while the result is being built.
                model.ReadFirstCharacterTexture();
                return model;
            }
            return null;
        }

		private void ClearWarField()
		{
            warFieldModel.ClearWarField();
		}
	}
}
