/*
 * Combines a war field's master entry, its scenario entry and the player's progress record into
 * one model. It also carries the reward bundles, lotteries and time limits prepared by
 * WarFieldModelBuilder. Most properties read straight through to the master entry or the progress
 * record. The entrance resource decides whether entering costs stamina or tickets. Changes to
 * IsNew, MaxEval, clearing and S-clear receipt are written to the UserWarFieldModel this model
 * holds.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using Landetix.Model.Scenario;
using Landetix.Model.WarField.Loot;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.WarField
{
	public class WarFieldModel
	{
		/// <summary>
		/// Only the full constructor sets these backing fields; the parameterless one leaves them
		/// null, so members that read them need a model built the full way.
		/// </summary>
		private WarFieldMasterEntry warFieldMaster;
		private ScenarioMasterEntry scenarioMasterEntry;
		private UserWarFieldModel userWarFieldModel;
		private GiftBundleListModel firstTimeClearReward;
		private GiftBundleListModel lootCandidates;
		private WarFieldBattleLottery clearRewardLottery;
		private WarFieldBattleLottery evaluationRewardLottery;
		private WarFieldBattleLottery luckBonusRewardLottery;
		private TimeLimitationSetModel timeLimitationSetModel;
		private GiftBundleListModel firstTimeSClearReward;
		private WarFieldEntranceResource warFieldEntranceResource;

		/// <summary>
		/// The blank model that ModelFacade hands out; the deck editor reads only its WarFieldType.
		/// </summary>
		public WarFieldModel()
		{
		}

		/// <summary>
		/// The kind of war field, read by the deck editor; nothing sets it yet.
		/// </summary>
		public WarFieldType WarFieldType { get; set; }

		public WarFieldModel(
		    WarFieldMasterEntry warFieldMaster,
		    ScenarioMasterEntry scenarioMasterEntry,
		    UserWarFieldModel userWarFieldModel,
		    GiftBundleListModel lootCandidates,
		    WarFieldBattleLottery clearRewardLottery,
		    WarFieldBattleLottery evaluationRewardLottery,
		    GiftBundleListModel firstTimeClearReward,
		    WarFieldBattleLottery luckBonusRewardLottery,
		    TimeLimitationSetModel timeLimitationSetModel,
		    WarFieldEntranceResource warFieldEntranceResource,
			GiftBundleListModel firstTimeSClearReward,
			LimitedWarFieldThemeModel limitedWarFieldThemeModel
		)
		{
			this.warFieldMaster = warFieldMaster;
			this.scenarioMasterEntry = scenarioMasterEntry;
			this.userWarFieldModel = userWarFieldModel;
			this.lootCandidates = lootCandidates;
			this.clearRewardLottery = clearRewardLottery;
			this.evaluationRewardLottery = evaluationRewardLottery;
			this.firstTimeClearReward = firstTimeClearReward;
			this.luckBonusRewardLottery = luckBonusRewardLottery;
			this.timeLimitationSetModel = timeLimitationSetModel;
			this.warFieldEntranceResource = warFieldEntranceResource;
			this.firstTimeSClearReward = firstTimeSClearReward;
			this.LimitedWarFieldThemeModel = limitedWarFieldThemeModel;
		}

		public uint ID 
		{ 
			get { return warFieldMaster.ID; } 
		}

		public uint ScenarioID
		{
			get { return warFieldMaster.ScenarioID; }
		}

		public string Title
		{
			get { return warFieldMaster.Title; }
		}

		/// <summary>
		/// Ticket entry costs no stamina; Stamina and any other value cost the master Energy.
		/// </summary>
		public uint NeedStamina
		{
			get { 
				switch(warFieldEntranceResource)
				{
					case WarFieldEntranceResource.Stamina:
					return warFieldMaster.Energy;
					case WarFieldEntranceResource.WarFieldTicket:
					return 0;
					default:
					return warFieldMaster.Energy;
				}
			}
		}
		
		public uint HonorPoint1
		{
			get { return warFieldMaster.HonorPoint1; }
		}

		public uint HonorPoint2
		{
			get { return warFieldMaster.HonorPoint2; }
		}

		public uint RewardMoney
		{
			get { return warFieldMaster.RewardMoney; }
		}
		

		public uint RewardMaterial
		{
			get { return warFieldMaster.RewardMaterial; }
		}

		public uint ScenarioOpeningID {
			get { return warFieldMaster.ScenarioOpeningID; }
		}

		public bool IsCleared
		{
			get { return userWarFieldModel.IsCleared; }
		}
		
		public string WinConditionText
		{
			get { return warFieldMaster.WinConditionText; }
		}

		public GiftBundleListModel FirstTimeClearReward
		{
			get { return firstTimeClearReward; }
		}

		public GiftBundleListModel LootCandidates
		{
			get { return lootCandidates; }
		}

		public WarFieldBattleLottery ClearRewardLottery
		{
			get { return clearRewardLottery; }
		}

		public WarFieldBattleLottery EvaluationRewardLottery
		{
			get { return evaluationRewardLottery; }
		}
		
		public WarFieldBattleLottery LuckBonusRewardLottery
		{
			get { return luckBonusRewardLottery; }
		}

		public bool HasTimeLimitation
		{
			get{ return timeLimitationSetModel.HasTimeLimitation(); }
		}

		public GiftBundleListModel FirstTimeSClearReward
		{
			get { return firstTimeSClearReward; }
		}

		public bool HasFirstTimeSClearReward
		{
			// Null means there is no S-clear reward; the builder also leaves it null when the
			// master ID is 0.
			get { return ! (firstTimeSClearReward == null); }
		}

		public bool ReceivedFirstTimeSclearReward
		{
			get { return userWarFieldModel.ReceivedSClearReward; }
		}

		public ScenarioTypeName ScenarioTypeName
		{
			// Reading Value on the scenario type throws InvalidOperationException if the entry's
			// type is unset.
			get { return scenarioMasterEntry.ScenarioType.Value; }
		}

		public Dictionary<uint, uint> EventPreLotCount 
		{
			get 
			{ 
				// Returns a copy, so callers can change the dictionary without touching the master
				// entry; a missing table stays null.
				return warFieldMaster.EventPreLotCount == null ? null : new Dictionary<uint, uint>(warFieldMaster.EventPreLotCount);
			}
		}
		
		public uint WarFieldTicketNum
		{
			get { 
				switch(warFieldEntranceResource)
				{
					case WarFieldEntranceResource.Stamina:
						return 0;
					case WarFieldEntranceResource.WarFieldTicket:
						// Only ticket entry costs tickets, taking the master count, or 0 when it
						// is unset.
						return warFieldMaster.WarFieldTicketNum.HasValue ? warFieldMaster.WarFieldTicketNum.Value : 0 ;
					default:
						return 0;
				}
				 
			}
		}

		public WarFieldEntranceResource WarFieldEntranceResource
		{
			get { return warFieldEntranceResource; }
		}

		public uint Difficulty
		{
			get { return warFieldMaster.Difficulty; }
		}

		public bool HasWorldID
		{
			get { return scenarioMasterEntry.WorldID != 0; }
		}

		public uint LuckBonusNum
		{
			get { return warFieldMaster.LuckBonusNum.HasValue ? warFieldMaster.LuckBonusNum.Value : 0 ;}
		}

		/// <summary>
		/// LockWarFieldID 0 means the field has no prerequisite. Otherwise the prerequisite field
		/// is rebuilt with Stamina entry on every read, and this field stays locked until that one
		/// is cleared. An ID missing from the master throws KeyNotFoundException.
		/// </summary>
		public bool IsLocked{
			get{
				uint lockWarFieldID=warFieldMaster.LockWarFieldID;
				if(lockWarFieldID == 0){
					return false;
				}
				var warFieldModel = (new WarFieldModelBuilder ()).BuildByWarFieldID (lockWarFieldID);
				return !warFieldModel.IsCleared;
			}
		}

		public bool IsNew{
			get{
				return userWarFieldModel.IsNew;
			}
			set{
				userWarFieldModel.IsNew=value;
			}
		}

		public uint MaxEval{
			get{
				return userWarFieldModel.MaxEval;
			}
			// Keeps the best evaluation. An unevaluated record takes any value; otherwise only a
			// larger value replaces it, so a stored 3 ignores a later 2.
			set{
				uint currentMaxEval=MaxEval;
				if(currentMaxEval==(uint)WarFieldEvaluation.NotEvaluated){
					userWarFieldModel.MaxEval=value;
				} else if (value > currentMaxEval) {
					userWarFieldModel.MaxEval=value;
				}
			}
		}

		public LimitedWarFieldThemeModel LimitedWarFieldThemeModel { get; private set; }

		/// <summary>
		/// A field that is neither evaluated nor cleared fails at once. NotEvaluated checks only
		/// clearing, S needs S, and A accepts S or A. B accepts any stored evaluation, and C
		/// accepts anything past the first check. Other values throw UnityException.
		/// </summary>
		public bool IsClearedAboveEvaluation(uint evaluation) {
			WarFieldEvaluation warFieldEvaluation = GetCurrentEvaluation ();
			if (warFieldEvaluation == WarFieldEvaluation.NotEvaluated && !IsCleared) {
				return false;
			}
			switch (evaluation) {
			case (uint)WarFieldEvaluation.NotEvaluated:
				return IsCleared;
			case (uint)WarFieldEvaluation.S:
				return warFieldEvaluation == WarFieldEvaluation.S;
			case (uint)WarFieldEvaluation.A:
				return warFieldEvaluation == WarFieldEvaluation.S || warFieldEvaluation == WarFieldEvaluation.A;
			case (uint)WarFieldEvaluation.B:
				return warFieldEvaluation != WarFieldEvaluation.NotEvaluated;
			case (uint)WarFieldEvaluation.C:
				return true;
			default:
				throw new UnityEngine.UnityException("evaluation: " + evaluation + " must be 0, 1, 2, 3, 4");
			}

		}

		public WarFieldEvaluation GetCurrentEvaluation()
		{
			return (WarFieldEvaluation)MaxEval;
		}

		public void SetFirstTimeSClearRewardReceived()
		{
			// Without an S-clear bundle the receipt flag is left untouched.
			if (HasFirstTimeSClearReward)
			{
				userWarFieldModel.ReceivedSClearReward = true;
			}
		}

		/// <summary>
		/// Returns HonorPoint2 once the progress record shows the field cleared, and HonorPoint1
		/// before that.
		/// </summary>
		public uint GetClearHonorPoint(){
			if(userWarFieldModel.IsCleared){
				return HonorPoint2;
			}else{
				return HonorPoint1;
			}
		}

		public void ClearWarField(){
			userWarFieldModel.ClearWarField();
		}

		/// <summary>
		/// Both costs must be met, but in ticket mode NeedStamina is 0 and in stamina mode
		/// WarFieldTicketNum is 0, so in each mode the other requirement is zero.
		/// </summary>
		public bool HasEnoughResource(UserModel userModel, InventoryItemWarFieldTicket inventoryItemWarFieldTicket){
			if(userModel.GetCurrentStamina() >= NeedStamina && inventoryItemWarFieldTicket.Count >= WarFieldTicketNum){
				return true;
			}
			return false;
		}
		

	}

}
