/*
 * Runs one character-enhancement session: it holds a base character and a list of material
 * characters, keeps the enhancement model and the type-change strategy pointed at the same
 * selection, and answers preview and precondition queries before anything changes. Callers set the
 * base character, add materials, call Initialize, then call Exec. Exec checks preconditions, adds
 * scaled exp, luck and maturity to the base character, deducts money, consumes the materials,
 * sends the usage logs and returns a before/after record. After Exec the session is reset and must
 * be initialized again. Material warnings are cached and the cache is dropped whenever the base
 * character or the materials change.
 */
using System;
using System.Collections.Generic;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.HadoopLogs;

namespace Landetix.Model.Character.Enhancement
{
	public class EnhancementFacade
	{
		private IEnhancementEfficiencyStrategy efficiencyStrategy;
		private IEnhancementMaterialCharacterLuckStrategy materialCharacterLuckStrategy;
		private ICharacterTypeChangeStrategy characterTypeChangeStrategy;
		private UserCharacterModel baseCharacter;
		private IList<IEnhancementMaterial> materials;
		private EnhancementModel enhancementModel;
		private EnhancementMaterialCharacterBuilder enhancementMaterialCharacterBuilder;
		private UserCharacterBuilder userCharacterBuilder;
		/// <summary>
		/// Set by Initialize and required by Exec; Exec clears it again, so each Exec needs its own
		/// Initialize call.
		/// </summary>
		private bool initialized;
		/// <summary>
		/// Lazily built cache of warnings for the current selection; null means it must be rebuilt
		/// on the next read of MaterialWarnings.
		/// </summary>
		private IList<IEnhancementMaterialWarning> warnings;

		/// <summary>
		/// The strategies must be assigned before Reset runs, because Reset builds the material
		/// builder from the luck strategy and the BaseCharacter setter writes into the type-change
		/// strategy.
		/// </summary>
		public EnhancementFacade(IEnhancementEfficiencyStrategy efficiencyStrategy, IEnhancementMaterialCharacterLuckStrategy materialLuckStrategy, ICharacterTypeChangeStrategy characterTypeChangeStrategy)
		{
			this.efficiencyStrategy = efficiencyStrategy;
			this.materialCharacterLuckStrategy = materialLuckStrategy;
			this.characterTypeChangeStrategy = characterTypeChangeStrategy;
			Reset();
		}

		/// <summary>
		/// Taken from ModelFacade on every Reset, so each session reads the user model current at
		/// that time.
		/// </summary>
		public UserModel User { get; private set; }

		public EnhancementModel EnhancementModel
		{
			get
			{
				return enhancementModel;
			}
			private set
			{
				enhancementModel = value;
			}
		}

		public IEnhancementMaterialCharacterLuckStrategy MaterialCharacterLuckStrategy
		{
			get
			{
				return materialCharacterLuckStrategy;
			}
		}

		public UserCharacterModel BaseCharacter
		{
			get
			{
				return baseCharacter;
			}
			// Keeps the facade, the enhancement model and the type-change strategy on the same
			// base character, and drops cached warnings because they are computed against it.
			private set
			{
				warnings = null;
				baseCharacter = value;
				enhancementModel.BaseCharacter = value;
				characterTypeChangeStrategy.BaseCharacter = value;
			}
		}

		public IList<IEnhancementMaterial> Materials
		{
			get
			{
				return materials;
			}
			// Only this setter clears warnings; Add and Remove called through the getter bypass
			// it, which is why the material methods clear the cache themselves.
			private set
			{
				warnings = null;
				materials = value;
				enhancementModel.Materials = value;
			}
		}

		public bool HasRequiredMaterials
		{
			get
			{
				// True once at least one material is present.
				return 1 <= Materials.Count ? true : false;
			}
		}

		public bool HasRequiredMoney
		{
			get
			{
				return EnhancementModel.RequiredMoney <= User.Money ? true : false;
			}
		}

		public bool HasBaseCharacter
		{
			get
			{
				return null != BaseCharacter;
			}
		}

		public bool HasWarning
		{
			get
			{
				// Reading MaterialWarnings here builds the warning cache if it is empty.
				return 1 <= MaterialWarnings.Count ? true : false;
			}
		}

		/// <summary>以下の場合true
		/// - ベースキャラのプラチナ限界突破フェーズ中
		/// - エンチャント後にレベル最大になる
		/// </summary>
		public bool WillReachMaxLevel
		{
			// Reading this with no base character throws, because BaseCharacter is dereferenced
			// without a null check.
			get
			{
				if (BaseCharacter.IsCharacterOnLimitBreakPhase) {
					// During the limit-break phase the answer is true whatever exp the materials
					// would add.
					return true;
				}

				// Example: required exp 1000, current exp 700 and enhancement exp 300 gives 1000
				// <= 1000, so true.
				return BaseCharacter.RequiredCharacterExpOfMaxLevel <= BaseCharacter.CharacterExp + EnhancementModel.EnhancementExp;
			}
		}

		public IList<IEnhancementMaterialWarning> MaterialWarnings
		{
			get
			{
				// Rebuilds by flattening each material's warnings against the current base
				// character, keeping material order.
				if (null == warnings) {
					warnings = new List<IEnhancementMaterialWarning>();
					foreach (IEnhancementMaterial material in Materials) {

						IList<IEnhancementMaterialWarning> materialWarnings = material.GetEnhancementMaterialWarnings(BaseCharacter);
						if (1 <= materialWarnings.Count) {
							foreach (IEnhancementMaterialWarning materialWarning in materialWarnings) {
								warnings.Add(materialWarning);
							}
						}
					}
				}
				return warnings;
			}
		}

		public bool IsAbleToEnhance
		{
			get
			{
				// Exec also rejects a fully enhanced character or a missing Initialize call, so
				// true here does not mean Exec will succeed.
				bool result = true;

				result &= HasRequiredMoney;
				result &= HasRequiredMaterials;
				result &= HasBaseCharacter;

				return result;
			}
		}

		/// <summary>強化素材コレクションのラックの合計</summary>
		public uint MaterialLuckSum
		{
			get
			{
				// With no base character, luck effects cannot be computed, so the sum is reported
				// as 0.
				if (null == BaseCharacter) {
					return 0;
				}

				uint result = 0;
				foreach (IEnhancementMaterial material in Materials) {
					result += material.GetLuckEffect(BaseCharacter);
				}
				return result;
			}
		}

		public IList<CharacterTypeModel> PossiblePotentialCharacterTypes
		{
			get {
				// The strategy already knows the base character through the BaseCharacter setter,
				// so these three properties need no argument.
				return characterTypeChangeStrategy.PossiblePotentialCharacterTypes;
			}
		}

		public IList<CharacterTypeModel> PossibleCharacterTypes
		{
			get {
				return characterTypeChangeStrategy.PossibleCharacterTypes;
			}
		}

		public bool IsCharacterTypeChangable
		{
			get {
				return characterTypeChangeStrategy.IsTypeChangable;
			}
		}

		public bool CanMatureMore
		{
			get
			{
				// Needs a base character; with none set this throws.
				return BaseCharacter.CanMatureMore;
			}
		}

		/// <summary>ベースキャラのセッター</summary>
		public UserCharacterModel SetBaseCharacter(uint id)
		{
			// The previous base character is released from the builder before a new one is built
			// from the id.
			if (null != BaseCharacter) {
				userCharacterBuilder.Remove(BaseCharacter);
			}
			BaseCharacter = userCharacterBuilder.BuildByID(id);
			return BaseCharacter;
		}

		public bool ExceedsMoneyIfAdded(uint id)
		{
			// Builds a material model for the id but does not add it to Materials; true only when
			// the money would fall strictly short of the cost with it added.
			EnhancementMaterialCharacterModel enhancementMaterialCharacterModel = enhancementMaterialCharacterBuilder.BuildByUserCharacterID(id);
			return User.Money < EnhancementModel.RequiredMoneyIfAdded(enhancementMaterialCharacterModel);
		}

		/// <summary>素材キャラをcharacterIDで追加するメソッド</summary>
		public EnhancementMaterialCharacterModel AddEnhancementMaterialCharacter(uint id)
		{
			// Compares instance ids, so the base character itself cannot be picked as its own
			// material.
			if (null != BaseCharacter && BaseCharacter.InstanceID == id)
			{
				throw new Exception("Can't add base character for its material!");
			}

			EnhancementMaterialCharacterModel enhancementMaterialCharacterModel = enhancementMaterialCharacterBuilder.BuildByUserCharacterID(id);
			Materials.Add(enhancementMaterialCharacterModel);
			// Warnings are cleared here because adding through the getter does not run the
			// Materials setter.
			warnings = null;
			return enhancementMaterialCharacterModel;
		}

		/// <summary>素材キャラを除くメソッド</summary>
		public void RemoveEnhancementMaterialCharacter(EnhancementMaterialCharacterModel enhancementMaterialCharacterModel)
		{
			// The builder releases the model before it leaves the list; warnings are then cleared
			// for the same reason as when adding.
			enhancementMaterialCharacterBuilder.Remove(enhancementMaterialCharacterModel);
			Materials.Remove(enhancementMaterialCharacterModel);
			warnings = null;
		}

		public uint GetLuckAsMaterialCharacter(IUserCharacter userCharacter)
		{
			// Passes the base character field as it stands, which may be null when none is set.
			return MaterialCharacterLuckStrategy.GetMaterialLuck(baseCharacter, userCharacter);
		}

		public uint GetOpenedInheritedTraitSlotNumIfEnhanced()
		{
			// Counts slots on the previewed post-enhancement character; 0 when no base character
			// is set.
			ILeveledCharacter leveledCharacter = GetDummyEnhancedCharacterModel();
			if (null == leveledCharacter)
			{
				return 0;
			}

			return GetOpenedInheritedTraitSlotNum(leveledCharacter);
		}

		public uint GetOpenedInheritedTraitSlotNum()
		{
			if (null == BaseCharacter)
			{
				return 0;
			}

			return GetOpenedInheritedTraitSlotNum(BaseCharacter);
		}

		public void Initialize()
		{
			// Prepares the efficiency strategy, whose GetEfficiency is used by Exec.
			this.efficiencyStrategy.Initialize();
			this.initialized=true;
		}

		/// <summary>ベースキャラを強化するメソッド</summary>
		/// <remarks>
		/// 処理の内容:
		///
		/// 1. 必須パラメータが正しく設定されているかチェック
		/// 2. 必要なゼニーをユーザーデータから減らす
		/// 3. ベースキャラの経験値と投入モンスターボールの効率を計算して足す
		/// 4. 素材キャラのゲームデータを削除
		/// 5. 素材キャラのゲームデータをインベントリから削除
		/// </remarks>
		public EnhancementResult Exec()
		{
			// All checks run before any state changes, so a failed check leaves the user, base
			// character and materials untouched.
			if (!HasBaseCharacter) {
				throw new System.Exception("Set base character first!");
			}

			if (!HasRequiredMoney) {
				throw new System.Exception("The user doesn't have enough money!");
			}

			if (!HasRequiredMaterials) {
				throw new System.Exception("Materials should be specified!");
			}

			if (this.BaseCharacter.IsEnhancedFully) {
				throw new System.Exception("The character has already been enhanced fully!");
			}

			if (!this.initialized)
			{
				throw new Exception("Initialize first!");
			}

			//強化に必要なゼニーを保存しておく。あとで書くから。
			uint requiredMoney = this.EnhancementModel.RequiredMoney;

			EnhancementResult enhancementResult = new EnhancementResult();
			// IDs are collected before the materials are consumed below.
			enhancementResult.MaterialCharacterIDs = GetMaterialCharacterIDs();
			enhancementResult.MaterialUserCharacterIDs = GetMaterialUserCharacterIDs();

			enhancementResult.BaseCharacterID = BaseCharacter.CharacterID;
			enhancementResult.CharacterMaxLevel = BaseCharacter.CharacterMaxLevel;
			enhancementResult.MaturityMax = BaseCharacter.CurrentCharacterTypeMaturityMax;

			enhancementResult.BeforeMoney = (uint)this.User.Money;
			enhancementResult.BeforeCharacterExp = BaseCharacter.CharacterExp;
			enhancementResult.BeforeCharacterLevel = BaseCharacter.CharacterLevel;
			enhancementResult.BeforeCharacterAttack = BaseCharacter.Attack;
			enhancementResult.BeforeCharacterDefense = BaseCharacter.Defense;
			enhancementResult.BeforeCharacterLuck = BaseCharacter.Luck;
			enhancementResult.BeforeCharacterTypeMatured = BaseCharacter.IsCharacterTypeMatured;
			enhancementResult.BeforeCharacterTypeMaturity = BaseCharacter.CharacterTypeMaturity;
			enhancementResult.BeforeOpenedInheritedTraitSlotsNum = GetOpenedInheritedTraitSlotNum(BaseCharacter);

			//エンチャント効率
			EnhancementEfficiency enhancementEfficiency = efficiencyStrategy.GetEfficiency(this.BaseCharacter.IsCharacterOnMaturePhase);
			enhancementResult.Efficiency = enhancementEfficiency;

			//経験値計算
			uint addedExp = (uint)(this.EnhancementModel.EnhancementExp * enhancementEfficiency.efficiency);
			global::Debug.Log(string.Format("original exp: {0}, efficiency: {1}, final exp: {2}", this.EnhancementModel.EnhancementExp, enhancementEfficiency.efficiency, addedExp));

			//経験値追加
			BaseCharacter.AddExp(addedExp);
			// Luck is added unscaled, unlike exp and maturity.
			BaseCharacter.AddLuck(this.EnhancementModel.EnhancementLuck);


			// Maturity is scaled by the same efficiency, so 10 maturity at 1.5 adds 15.
			uint addedMaturity = (uint)(this.EnhancementModel.EnhancementCharacterTypeMaturity * enhancementEfficiency.efficiency);
			BaseCharacter.AddCharacterTypeMaturity(addedMaturity);

			//ゼニー削除
			this.User.Money -= (int)requiredMoney;

			// お気に入り判定
			FavoriteCharacterDetectionModel favoriteCharacterCondition = new FavoriteCharacterDetectionModel ();
			// Checked after growth so the favorite rule sees the enhanced character.
			if (favoriteCharacterCondition.IsFavoriteCharacter (BaseCharacter)) {
				favoriteCharacterCondition.SetFavoriteCharacter (BaseCharacter);
			}

			enhancementResult.AfterMoney = (uint)this.User.Money;
			enhancementResult.AfterCharacterExp = BaseCharacter.CharacterExp;
			enhancementResult.AfterCharacterLevel = BaseCharacter.CharacterLevel;
			enhancementResult.AfterCharacterAttack = BaseCharacter.Attack;
			enhancementResult.AfterCharacterDefense = BaseCharacter.Defense;
			enhancementResult.AfterCharacterLuck = BaseCharacter.Luck;
			enhancementResult.AfterCharacterTypeMatured = BaseCharacter.IsCharacterTypeMatured;
			enhancementResult.AfterCharacterTypeMaturity = BaseCharacter.CharacterTypeMaturity;
			enhancementResult.AfterOpenedInheritedTraitSlotsNum = GetOpenedInheritedTraitSlotNum(BaseCharacter);

			global::Debug.Log(string.Format("before luck: {0}, after luck: {1}", enhancementResult.BeforeCharacterLuck, enhancementResult.AfterCharacterLuck));

			// ハドログ(強化素材)
			UseItemLog.UsePurposeType useItemPurpose = enhancementResult.BeforeCharacterExp != enhancementResult.AfterCharacterExp ?
			                                            UseItemLog.UsePurposeType.OBJ_STRENGTH : UseItemLog.UsePurposeType.OBJ_MATURE;
			foreach (IEnhancementMaterial material in this.Materials)
			{
				// A material that is not a character throws here, after the base character and
				// money have already changed.
				ConsumeMaterial(material, useItemPurpose);
			}

			CharacterInventory characterInventory = InventoryModel.GetInventory<CharacterInventory>();
			// Inventory entries are removed by user-character id, using the list captured before
			// consumption.
			foreach ( uint removeUserCharacterId in enhancementResult.MaterialUserCharacterIDs )
			{
				characterInventory.RemoveEntry(removeUserCharacterId);
			}

			// ハドログ(強化費用)
			CurrencyMaster master = DaoFacade.GetDao<CurrencyMaster>();
			// The currency master is keyed by the money element id as a string; its name is used
			// in the money usage log.
			CurrencyMasterEntry moneyMasterEntry = (CurrencyMasterEntry)master.GetEntry(InventoryItemType.Money.ElementID.ToString());
			UseItemLog tradeMoneyLog = new UseItemLog( InventoryItemType.Money.TypeID, InventoryItemType.Money.ElementID, useItemPurpose, requiredMoney, 0, 0, 0, moneyMasterEntry.Name, "", "", 0, 0 );
			tradeMoneyLog.Send();

			// ハドログ(強化キャラ)
			StrengtheningLog strengtheningLog = new StrengtheningLog(
				BaseCharacter.CharacterID,
				BaseCharacter.Rarity,
				requiredMoney,
				this.GetMaterialCharacterIDs(),
				enhancementResult.BeforeCharacterExp,
				enhancementResult.AfterCharacterExp,
				enhancementResult.BeforeCharacterLevel,
				enhancementResult.AfterCharacterLevel,
				enhancementResult.BeforeCharacterLuck,
				enhancementResult.AfterCharacterLuck,
				enhancementResult.BeforeCharacterTypeMaturity,
				enhancementResult.AfterCharacterTypeMaturity,
				BaseCharacter.MaturedCharacterTypeIDs
				);
			strengtheningLog.Send();

			// Reset clears the base character and materials and replaces the builders, so the
			// facade is ready for a new selection.
			Reset();
			this.initialized=false;
			return enhancementResult;
		}

		/// <summary>
		/// Returns a preview of the base character after enhancement, with exp, luck and maturity
		/// each clamped to their caps, without changing the real character.
		/// </summary>
		public ILeveledCharacter GetDummyEnhancedCharacterModel()
		{
			// 未指定の場合は、ミイラ的なLeveledCharacterをnullで返す
			// Constructorの外側なので、ここで回避しておく
			if (null == BaseCharacter)
			{
				return null;
			}

			uint exp = 0;
			// The exp cap is the exp required to reach the level given by EnhancementLevelMin.
			uint expMax = BaseCharacter.GetRequiredExpOfLevel(BaseCharacter.EnhancementLevelMin);
			if (BaseCharacter.IsCharacterOnLimitBreakPhase)
			{
				// In the limit-break phase materials add no exp; if exp is somehow below the cap
				// while materials are set, an error is logged and the cap is used.
				if (expMax > BaseCharacter.CharacterExp && this.EnhancementModel.Materials.Count > 0)
				{
					global::Debug.LogError(string.Format("Character already on Limit Break Phase, But exp is insufficiency. {0}/{1}", BaseCharacter.CharacterExp, expMax));
					exp = expMax;
				}
				else
				{
					exp =  BaseCharacter.CharacterExp;
				}
			}
			else
			{
				// Example: cap 5000, current exp 4800 and enhancement exp 500 gives 5000.
				exp = Math.Min (
				expMax, BaseCharacter.CharacterExp + this.EnhancementModel.EnhancementExp
				);
			}

			// Example: LuckMax 100, luck 90 and enhancement luck 20 gives 100.
			uint luck =  Math.Min (
				BaseCharacter.LuckMax, BaseCharacter.Luck + this.EnhancementModel.EnhancementLuck
				);

			uint maturity = Math.Min (
				BaseCharacter.CurrentCharacterTypeMaturityMax, BaseCharacter.CharacterTypeMaturity + this.EnhancementModel.EnhancementCharacterTypeMaturity
				);

			// 見た目上強化後の
			DummyEnhancedCharacterBuilder modelBuilder = new DummyEnhancedCharacterBuilder();
			ILeveledCharacter leveledCharacter = modelBuilder.BuildByUserCharacter(this.BaseCharacter, exp, luck, maturity);
			return leveledCharacter;
		}

		public CharacterTypeChangeResult ChangeCharacterType(uint characterTypeID)
		{
			// Allowed when the current type is matured or the target type is already in the
			// matured list.
			if (!BaseCharacter.IsCharacterTypeMatured &&
			    -1 == BaseCharacter.MaturedCharacterTypeIDs.IndexOf(characterTypeID)) {
				throw new Exception(string.Format("Can't change to {0} because the character is not matured!", characterTypeID));
			}

			CharacterTypeModel selectedCharacterType = null;
			// Without a break, a later entry with the same id replaces an earlier match.
			foreach (CharacterTypeModel characterType in PossibleCharacterTypes) {
				if (characterType.ID == characterTypeID) {
					selectedCharacterType = characterType;
				}
			}

			if (null == selectedCharacterType) {
				throw new Exception(string.Format("Can't change character type id to {0}!", characterTypeID));
			}

			CharacterTypeChangeResult characterTypeChangeResult = new CharacterTypeChangeResult();
			characterTypeChangeResult.BeforeCharacterTypeID = BaseCharacter.CurrentCharacterTypeID;
			BaseCharacter.CurrentCharacterTypeID = characterTypeID;
			// The after value is read back from the character rather than copied from the
			// argument.
			characterTypeChangeResult.AfterCharacterTypeID = BaseCharacter.CurrentCharacterTypeID;

			return characterTypeChangeResult;
		}

		#region private method

		/// <summary>
		/// EnhancementModel must exist before the Materials and BaseCharacter setters run, since
		/// both write into it.
		/// </summary>
		private void Reset()
		{
			User = ModelFacade.Get<UserModel>();

			EnhancementModel = new EnhancementModel();
			Materials = new List<IEnhancementMaterial>();

			// New builders replace the old ones without releasing what the old ones built.
			enhancementMaterialCharacterBuilder = new EnhancementMaterialCharacterBuilder(materialCharacterLuckStrategy);

			userCharacterBuilder = new UserCharacterBuilder();

			// Set last so the type-change strategy and the model are cleared together with the
			// cached warnings.
			BaseCharacter = null;
		}

		private void ConsumeMaterial(IEnhancementMaterial material, UseItemLog.UsePurposeType useItemPurpose)
		{
			// Only character materials can be consumed; any other material type throws.
			if (material is EnhancementMaterialCharacterModel)
			{
				EnhancementMaterialCharacterModel enhancementMaterial = material as EnhancementMaterialCharacterModel;

				enhancementMaterialCharacterBuilder.RemoveEvenUserData(enhancementMaterial);

				// ハドログ
				UseItemLog log = new UseItemLog( InventoryItemType.Character.TypeID, enhancementMaterial.UserCharacter.CharacterID, useItemPurpose, 1, 0, 0, 0, enhancementMaterial.UserCharacter.Name, "", "", enhancementMaterial.UserCharacter.Rarity, 0 );
				log.Send();
			}
			else
			{
				throw new Exception("impossible");
			}
		}

		/// <summary>強化に使う素材キャラクターのID配列</summary>
		private IList<uint> GetMaterialCharacterIDs()
		{
			IList<uint> ids = new List<uint>();
			// Non-character materials are skipped, so the list can be shorter than Materials.
			foreach (IEnhancementMaterial material in materials)
			{
				if (material is EnhancementMaterialCharacterModel) {
					ids.Add((material as EnhancementMaterialCharacterModel).CharacterID);
				}
			}
			return ids;
		}

		/// <summary>強化に使う素材キャラクター(UserCharacter)のID配列</summary>
		private IList<uint> GetMaterialUserCharacterIDs()
		{
			IList<uint> ids = new List<uint>();
			foreach (IEnhancementMaterial material in materials)
			{
				if (material is EnhancementMaterialCharacterModel) {
					// These are instance ids used for inventory removal, unlike the master
					// character ids collected above.
					ids.Add((material as EnhancementMaterialCharacterModel).UserCharacterID);
				}
			}
			return ids;
		}

		private uint GetOpenedInheritedTraitSlotNum(ILeveledCharacter userCharacter)
		{
			uint result = 0;
			// Counts only slots whose IsOpened is true; a character with no slots gives 0.
			foreach (IInheritedTraitSlot inheritedTraitSlot in userCharacter.InheritedTraitSlots)
			{
				if (inheritedTraitSlot.IsOpened)
				{
					result++;
				}
			}
			return result;
		}

		private string GetMaterialIdentifier<T>(uint id)
		{
			// Example: T of uint and id 5 gives "System.UInt32.5".
			return string.Format("{0}.{1}", typeof(T).ToString(), id);
		}

		#endregion
	}
}
