/*
 * Read-only character model for a rank-match opponent, built from the opponent's saved values
 * (character ID, exp, luck, limit break level, character type data and inherited traits). Most
 * master values are forwarded to a CharacterModel that is loaded by ID on first use. Level, stats
 * and life are derived on each read from exp, the matured type effects, the optional city power-up
 * percentages and the supplied effect application model. The Add methods and the Luck setter throw
 * NotSupportedException, and members with no meaning for an opponent return fixed values or throw.
 * The constructor must assign CharacterID before reading CharacterModel, because that getter
 * builds the model from the ID.
 */
using System;
using System.Collections.Generic;

using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.City;
using Landetix.Model.Curve;
using Landetix.Model.Clan;

using UnityEngine;

namespace Landetix.Model.RankMatch
{
	/// <summary>
	/// Fixed after construction except CityPowerUpParams, which is settable and changes Attack,
	/// Defense and Wisdom, and everything derived from them, on the next read.
	/// </summary>
	public class RmcOpponentCharacterModel : ICharacter, ILeveledCharacter, IRmcCharacterModel
	{
		/// <summary>
		/// Stored as given; the Luck setter refuses changes, so this value never moves after
		/// construction.
		/// </summary>
		private uint __luck;
		/// <summary>
		/// One slot per entry of the constructor's inheritedTraits dictionary, or an empty array
		/// when that dictionary is null.
		/// </summary>
		private IInheritedTraitSlot[] inheritedTraitSlots;

		private uint __currentCharacterTypeID;
		private IList<uint> __maturedCharacterTypeIDs;
		private IList<CharacterTypeModel.MaturedEffectModel> __maturedCharacterTypeEffects;

		/// <summary>
		/// Built once in the constructor from __currentCharacterTypeID and reused by
		/// CurrentCharacterTypeMaturityMax.
		/// </summary>
		private CharacterTypeModel __currentCharacterTypeModel;

		private uint __limitBreakLevel;
		
		/// <summary>
		/// Cache filled by the CharacterModel getter on first access; stays null until then.
		/// </summary>
		private CharacterModel __characterModel;

		/// <summary>
		/// Cache filled by AbnormalStateAttacks on first read.
		/// </summary>
		private List<AbnormalStateID> __abnormalStateAttacks;

		/// <summary>
		/// Applied to Life, Attack, Defense and Wisdom to produce the Effective values, and also
		/// handed to the resistance model at construction.
		/// </summary>
		private CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel;
		
		public RmcOpponentCharacterModel(uint characterID, uint exp, uint luck,
			uint limitBreakLevel,
			uint currentCharacterTypeID, IList<uint> maturedCharacterTypeIDs, IList<CharacterTypeModel.MaturedEffectModel> maturedCharacterTypeEffects,
			byte slotID, IDictionary<uint, uint> inheritedTraits, IInheritedTraitSlotStrategy inheritedTraitSlotStrategy,
			Func<IList<uint>, IList<uint>, TraitModel> traitBuilder, CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel)
		{
			// Must come before the first CharacterModel access below, since that getter builds the
			// master model from CharacterID.
			this.CharacterID = characterID;
			this.CharacterExp = exp;
			this.__luck = luck;

			this.__limitBreakLevel = limitBreakLevel;

			this.__currentCharacterTypeID = currentCharacterTypeID;
			this.__maturedCharacterTypeIDs = maturedCharacterTypeIDs;
			this.__maturedCharacterTypeEffects = maturedCharacterTypeEffects;

			this.SlotID = slotID;
			
			// Each dictionary key becomes a slot ID and each value that slot's trait ID, in the
			// dictionary's iteration order.
			var slots = new List<IInheritedTraitSlot>();
			if (inheritedTraits != null)
			{
				foreach (var inheritedTraitInfo in inheritedTraits)
				{
					var inheritedTraitSlotID = inheritedTraitInfo.Key;
					var inheritedTraitID = inheritedTraitInfo.Value;
					slots.Add(new ImmutableInheritedTraitSlot(inheritedTraitSlotID, inheritedTraitID, this, inheritedTraitSlotStrategy));
				}
			}
			this.inheritedTraitSlots = slots.ToArray();
			
			// First read of CharacterModel, which triggers the lookup by CharacterID.
			var innateTraitIDs = this.CharacterModel.TraitModel.InnateTraitIDs;
			var inheritedTraitIDs = TraitUtil.GetInheritedTraitIDsByInheritedTraitSlots(inheritedTraitSlots);
			// Innate traits come from the master model and inherited ones from the slots just
			// built; traitBuilder decides how the two lists combine.
			this.TraitModel = traitBuilder(innateTraitIDs, inheritedTraitIDs); // 特性
			
			// Base resistances adjusted by a fluctuation map derived from the matured type
			// effects, then wrapped with the effect application model.
			var characterResistanceModel = new LeveledResistanceModel(
				this.CharacterModel.ResistanceModel,
				LeveledResistanceBuilder.GetFluctuationMap(maturedCharacterTypeEffects));
			this.ResistanceModel = new OrganizedResistanceModel(characterResistanceModel, characterTypeEffectApplicationModel); // 特性加算済み耐性値
			
			this.characterTypeEffectApplicationModel = characterTypeEffectApplicationModel;

			this.__currentCharacterTypeModel = new CharacterTypeBuilder().BuildByID(this.CurrentCharacterTypeID);
		}

		#region CharacterModelのパラメータそのまま		
		public uint CharacterID { get; private set; }
		public string Name {
			get { return this.CharacterModel.Name; }
		}
		public string Kana {
			get { return this.CharacterModel.Kana; }
		}
		public string Nickname {
			get { return this.CharacterModel.Nickname; }
		}
		public string Description {
			get { return this.CharacterModel.Description; }
		}
		public uint AttributeID {
			get { return this.CharacterModel.AttributeID; }
		}
		public string AttributeName {
			get { return this.CharacterModel.AttributeName; }
		}
		public bool AllowedToBeInDeck {
			get { return this.CharacterModel.AllowedToBeInDeck; }
		}
		public uint BelongingTo {
			get { return this.CharacterModel.BelongingTo; }
		}
		public uint Rarity {
			get { return this.CharacterModel.Rarity; }
		}
		public uint Cost {
			get { return this.CharacterModel.Cost; }
		}
		public uint CharacterTypeID {
			get {
				return this.CharacterModel.CharacterTypeID;
			}
		}
		public float CharacterTypeMaxMaturityCoefficient {
			get {
				return this.CharacterModel.CharacterTypeMaxMaturityCoefficient;
			}
		}
		public uint CharacterTypeMaturityMax {
			get {
				return this.CharacterModel.CharacterTypeMaturityMax;
			}
		}
		public uint EnhancementMaturity {
			get { return this.CharacterModel.EnhancementMaturity; }
		}
		public uint EnhancementExpBase {
			get { return this.CharacterModel.EnhancementExpBase; }
		}
		public uint EnhancementLevelMin {
			get { return this.CharacterModel.EnhancementLevelMin; }
		}
		public uint EnhancementLevelMax {
			get { return this.CharacterModel.EnhancementLevelMax; }
		}
		public uint EnhancementActiveSkillLevelMin {
			get { return this.CharacterModel.EnhancementActiveSkillLevelMin; }
		}
		public uint EnhancementActiveSkillLevelMax {
			get { return this.CharacterModel.EnhancementActiveSkillLevelMax; }
		}
		public uint SellPriceMin {
			get { return this.CharacterModel.SellPriceMin; }
		}
		public uint SellPriceMax {
			get { return this.CharacterModel.SellPriceMax; }
		}
		public uint JobID {
			get { return this.CharacterModel.JobID; }
		}
		public string MessageNew {
			get { return this.CharacterModel.MessageNew; }
		}
		public string MessageEvolution {
			get { return this.CharacterModel.MessageEvolution; }
		}
		public string ClanName {
			get { return this.CharacterModel.ClanName; }
		}
		public string BattlePassiveSkillName {
			get { return this.CharacterModel.BattlePassiveSkillName; }
		}
		public string BattlePassiveSkillDescription {
			get { return this.CharacterModel.BattlePassiveSkillDescription; }
		}
		public string BattlePassiveSkillSummary {
			get { return this.CharacterModel.BattlePassiveSkillSummary; }
		}
		public string BattleActiveSkillName {
			get { return this.CharacterModel.BattleActiveSkillName; }
		}
		public string BattleSuperSkillName {
			get { return this.CharacterModel.BattleSuperSkillName; }
		}
		public uint BattleSkillGaugeMax {
			get { return this.CharacterModel.BattleSkillGaugeMax; }
		}
		public uint LuckMin {
			get { return this.CharacterModel.LuckMin; }
		}
		public uint LuckMax {
			get { return this.CharacterModel.LuckMax; }
		}
		public bool CanMature
		{
			get { return this.CharacterModel.CanMature; }
		}
		public CharacterAttributeModel Attribute {
			get { return this.CharacterModel.Attribute; }
		}
		public CurveBase EnhancementCurve {
			get { return this.CharacterModel.EnhancementCurve; }
		}
		public CharacterLevelModel CharacterLevelModel {
			get { return this.CharacterModel.CharacterLevelModel; }
		}
		public ClanModel ClanModel {
			get { return this.CharacterModel.ClanModel; }
		}
		/// <summary>
		/// Not forwarded to CharacterModel: this is the trait model built in the constructor, which
		/// includes the inherited traits.
		/// </summary>
		public TraitModel TraitModel { get; private set; }
		public IResistance ResistanceModel { get; private set; }
		public BattleActiveSkillModel BattleActiveSkill {
			get { return this.CharacterModel.BattleActiveSkill; }
		}
		public BattleActiveSkillModel BattleSuperSkill {
			get { return this.CharacterModel.BattleSuperSkill; }
		}
		/// <summary>
		/// Ranks EffectiveAtk, so city bonuses and the effect application model both affect the
		/// rank; defense and wisdom ranks below work the same way.
		/// </summary>
		public CharacterParameterRankModel RankOfAttack {
			get { return this.CharacterModel.EnrankValue(EffectiveAtk); }
		}
		public CharacterParameterRankModel RankOfDefense {
			get { return this.CharacterModel.EnrankValue(EffectiveDef); }
		}
		public CharacterParameterRankModel RankOfWisdom {
			get { return this.CharacterModel.EnrankValue(EffectiveWis); }
		}
		public CharacterLineageModel LineageModel { get { return this.CharacterModel.LineageModel; } }
		public CharacterTypeModel CharacterTypeModel { get { return this.CharacterModel.CharacterTypeModel; } }
		public uint GetAtkOfLevel(uint level) {
			return this.CharacterModel.GetAtkOfLevel(level);
		}
		public uint GetDefenseOfLevel(uint level) {
			return this.CharacterModel.GetDefenseOfLevel(level);
		}
		public uint GetWisdomOfLevel(uint level) {
			return this.CharacterModel.GetWisdomOfLevel(level);
		}
		public uint GetLifeOfLevel(uint level) {
			return this.CharacterModel.GetLifeOfLevel(level);
		}
		public uint GetLevelOfExp(uint exp) {
			return this.CharacterModel.GetLevelOfExp(exp);
		}
		public uint GetRequiredExpOfLevel(uint level) {
			return this.CharacterModel.GetRequiredExpOfLevel(level);
		}
		public uint GetRequiredExpDiffOfLevel(uint level) {
			return this.CharacterModel.GetRequiredExpDiffOfLevel(level);
		}
		public CharacterParameterRankModel EnrankValue(uint value) {
			return this.CharacterModel.EnrankValue(value);
		}
		public bool IsAttribute(CharacterAttributeModel.Types type) {
			return this.CharacterModel.IsAttribute(type);
		}
		public uint GetLuckLifeBonusOfLuck(uint luck) {
			return this.CharacterModel.GetLuckLifeBonusOfLuck(luck);
		}
		public bool IsOnSameLineage(ICharacter character) {
			return this.CharacterModel.IsOnSameLineage(character);
		}
		#endregion
		
		/// <summary>
		/// Throws on every read; ToString passes "none" in its place so formatting does not fail.
		/// </summary>
		public uint InstanceID {
			get {
				throw new NotSupportedException();
			}
		}
		/// <summary>
		/// Always 0, so IsActiveSkillAtMaxLevel is true only when ActiveSkillMaxLevel is also 0.
		/// </summary>
		public uint ActiveSkillLevel {
			get {
				return 0;
			}
		}
		
		/// <summary>
		/// Example: level attack 90 plus matured Attack effects 10 gives BaseAttack 100; a city Atk
		/// of 15 gives rate 0.15, amount 15.0, floored to 15, so Attack is 115.
		/// </summary>
		public uint Attack {
			get {
				var attackBonus = (uint)GetAmountOfAtkChange();
				return this.BaseAttack + attackBonus;
			}
		}
		/// <summary>
		/// Level stat plus matured type effects, without city bonus; the city percentage is taken
		/// from this value, so the bonus is never applied on top of itself.
		/// </summary>
		private uint BaseAttack {
			get {
				return this.CharacterModel.GetAtkOfLevel(this.CharacterLevel)
					 + GetCharacterTypeEffect(CharacterModel.Properties.Attack);
			}
		}
		
		public uint Defense {
			get {
				var defenseBonus = (uint)GetAmountOfDefChange();
				return this.BaseDefense + defenseBonus;
			}
		}
		private uint BaseDefense {
			get {
				return this.CharacterModel.GetDefenseOfLevel(this.CharacterLevel)
					 + GetCharacterTypeEffect(CharacterModel.Properties.Defence);
			}
		}
				
		public uint Wisdom {
			get {
				var wisdomBonus = (uint)GetAmountOfWisChange();
				return this.BaseWisdom + wisdomBonus;
			}
		}
		private uint BaseWisdom {
			get {
				return this.CharacterModel.GetWisdomOfLevel(this.CharacterLevel)
					 + GetCharacterTypeEffect(CharacterModel.Properties.Wisdom);
			}
		}
		
		/// <summary>
		/// Adds the luck life bonus and matured Life effects, but no city bonus, unlike Attack,
		/// Defense and Wisdom.
		/// </summary>
		public uint Life {
			get {
				return this.CharacterModel.GetLifeOfLevel(this.CharacterLevel)
					 + this.LuckLifeBonus
					 + GetCharacterTypeEffect(CharacterModel.Properties.Life);
			}
		}
		
		/// <summary>
		/// Recomputed from CharacterExp on every read; nothing is cached.
		/// </summary>
		public uint CharacterLevel {
			get {
				return this.CharacterModel.GetLevelOfExp(this.CharacterExp);
			}
		}
		/// <summary>
		/// Example: EnhancementLevelMax 50 with limit break level 5 gives 55.
		/// </summary>
		public uint CharacterMaxLevel {
			get {
				return this.CharacterModel.EnhancementLevelMax
					 + this.CharacterLimitBreakLevel;
			}
		}
		/// <summary>
		/// This returns the active skill level maximum.
		/// </summary>
		public uint ActiveSkillMaxLevel {
			get {
				return this.CharacterModel.EnhancementActiveSkillLevelMax;
			}
		}
		
		public uint CharacterExp { get; private set; }
		public uint CharacterExpOfCurrentLevel {
			get {
				// Exp earned past the threshold of the current level; e.g. exp 1200 at a level
				// whose cumulative requirement is 1000 gives 200.
				return this.CharacterExp - this.CharacterModel.GetRequiredExpOfLevel(this.CharacterLevel);
			}
		}
		/// <summary>
		/// Uses equality against the limit-break-raised maximum, while the next check uses &gt;=
		/// against the unbroken EnhancementLevelMax.
		/// </summary>
		public bool IsCharacterAtMaxLevel {
			get {
				return this.CharacterLevel == this.CharacterMaxLevel;
			}
		}
		public bool IsCharacterAtEnhancementLevelMax {
			get {
				return this.CharacterLevel >= this.EnhancementLevelMax;
			}
		}
		public bool IsActiveSkillAtMaxLevel {
			get {
				return this.ActiveSkillLevel == this.ActiveSkillMaxLevel;
			}
		}
		/// <summary>
		/// Cumulative exp needed for the next level, or 0 at the maximum so no level past it is
		/// queried.
		/// </summary>
		public uint RequiredCharacterExpOfCurrentLevel {
			get {
				if (this.CharacterLevel == this.CharacterMaxLevel)
				{
					return 0;
				}
				return this.CharacterModel.GetRequiredExpOfLevel(this.CharacterLevel + 1);
			}
		}
		/// <summary>
		/// Passes the current level rather than level + 1 to the diff lookup; 0 at the maximum.
		/// </summary>
		public uint RequiredCharacterExpDiffOfCurrentLevel {
			get {
				if (this.CharacterLevel == this.CharacterMaxLevel)
				{
					return 0;
				}
				return this.CharacterModel.GetRequiredExpDiffOfLevel(this.CharacterLevel);
			}
		}
		public uint RequiredCharacterExpOfMaxLevel {
			get {
				return this.CharacterModel.GetRequiredExpOfLevel(this.CharacterMaxLevel);
			}
		}
		
		public uint Luck {
			get {
				return this.__luck;
			}
			set {
				// 設定しない
				throw new NotSupportedException();
			}
		}
		public IInheritedTraitSlot[] InheritedTraitSlots {
			get {
				return this.inheritedTraitSlots;
			}
		}
		/// <summary>
		/// Derived from the fixed luck through the master model's luck-to-life table.
		/// </summary>
		public uint LuckLifeBonus {
			get {
				return GetLuckLifeBonusOfLuck(this.Luck);
			}
		}
		
		/// <summary>
		/// True once the character can mature and has reached EnhancementLevelMax, regardless of
		/// limit breaks.
		/// </summary>
		public bool IsCharacterOnMaturePhase
		{
			get { return this.CharacterModel.CanMature && this.IsCharacterAtEnhancementLevelMax; }
		}

		public uint CurrentCharacterTypeID {
			get {
				return __currentCharacterTypeID;
			}
		}
		public uint CurrentCharacterTypeMaturityMax {
			get {
				// Math.Round on a double rounds half to even: MaturityMax 100 with coefficient
				// 1.25 gives 125, while 5 with 0.5 gives 2.5, which rounds to 2.
				return (uint)Math.Round(CurrentCharacterTypeModel.MaturityMax * CharacterTypeMaxMaturityCoefficient);
			}
		}
		/// <summary>
		/// Throws on every read; this model keeps no maturity progress, only the already matured
		/// type IDs and effects.
		/// </summary>
		public uint CharacterTypeMaturity {
			get {
				throw new NotSupportedException();
			}
		}
		public IList<uint> MaturedCharacterTypeIDs {
			get {
				return __maturedCharacterTypeIDs;
			}
		}
		public IList<CharacterTypeModel.MaturedEffectModel> MaturedCharacterTypeEffects {
			get {
				return __maturedCharacterTypeEffects;
			}
		}
		public bool IsCharacterTypeMatured {
			get {
				throw new NotSupportedException();
			}
		}
		
		public CharacterTypeModel CurrentCharacterTypeModel {
			get {
				return __currentCharacterTypeModel;
			}
		}
		
		#region CharacterModel経由のIMutableCharacterの実装
		// 設定しない
		public uint AddExp(uint exp) {
			throw new NotSupportedException();
		}
		public uint AddActiveSkillLevel(uint level)	{
			throw new NotSupportedException();
		}
		// 設定しない
		public uint AddLuck(uint luck) {
			throw new NotSupportedException();
		}
		// 設定しない
		public uint AddCharacterTypeMaturity(uint maturity) {
			throw new NotSupportedException();
		}
		/// <summary>
		/// Sums every matured effect whose parameter matches; e.g. two Attack effects of 10 and 5
		/// give 15, and no match gives 0. The matured effects list is iterated directly, so it must
		/// be non-null for any stat to be read.
		/// </summary>
		public uint GetCharacterTypeEffect(CharacterModel.Properties property) {
			uint effectValue = 0;
			foreach (var maturedEffect in MaturedCharacterTypeEffects) {
				if (maturedEffect.ParameterType == property) {
					effectValue += maturedEffect.Value;
				}
			}
			return effectValue;
		}
		#endregion
		
		/// <summary>
		/// Slots whose TraitID is null are skipped; Dictionary.Add throws if two slots report the
		/// same SlotID.
		/// </summary>
		public IDictionary<uint, uint> GetInheritedTraits()
		{
			var ret = new Dictionary<uint, uint>();
			
			foreach (var slot in this.InheritedTraitSlots)
			{
				if (slot.TraitID != null)
				{
					ret.Add(slot.SlotID, (uint)slot.TraitID);
				}
			}
			
			return ret;
		}
		
		/// <summary>
		/// Linear search returning the first slot with a matching ID, or null when none matches.
		/// </summary>
		public IInheritedTraitSlot GetInheritedTraitSlotByID(uint id)
		{
			foreach (var slot in this.InheritedTraitSlots)
			{
				if (slot.SlotID == id)
					return slot;
			}
			return null;
		}
		
		public uint CharacterLimitBreakLevel {
			get {
				return this.__limitBreakLevel;
			}
		}
		
		public byte SlotID { get; private set; }

		/// <summary>
		/// Looked up by CharacterID on first read, and the same list instance is returned
		/// afterwards.
		/// </summary>
		public List<AbnormalStateID> AbnormalStateAttacks {
			get {
				if (this.__abnormalStateAttacks == null)
				{
					var builder = new ActiveSkillInfoRetrieverBuilder();
					var retriever = builder.BuildByCharacterID(this.CharacterID);
					this.__abnormalStateAttacks = retriever.AbnormalStateIDs;
				}
				
				return this.__abnormalStateAttacks;
			}
		}
		
		/// <summary>
		/// CurrentLife and LastLife both report EffectiveLife, so they never differ from each other
		/// or from full life.
		/// </summary>
		public uint CurrentLife {
			get {
				return this.EffectiveLife;
			}
		}
		public uint LastLife {
			get {
				return this.EffectiveLife;
			}
		}
		/// <summary>
		/// Life passed through the effect application model for the Life property; the Atk, Def and
		/// Wis versions below do the same with their own property.
		/// </summary>
		public uint EffectiveLife {
			get {
				return this.characterTypeEffectApplicationModel.ApplyParameterEffect(this.Life,
					CharacterModel.Properties.Life);
			}
		}
		public uint EffectiveAtk {
			get {
				return this.characterTypeEffectApplicationModel.ApplyParameterEffect(this.Attack,
					CharacterModel.Properties.Attack);
			}
		}
		public uint EffectiveDef {
			get {
				return this.characterTypeEffectApplicationModel.ApplyParameterEffect(this.Defense,
					CharacterModel.Properties.Defence);
			}
		}
		public uint EffectiveWis {
			get {
				return this.characterTypeEffectApplicationModel.ApplyParameterEffect(this.Wisdom,
					CharacterModel.Properties.Wisdom);
			}
		}


		/// <summary>
		/// Fixed sentinel value, the same for every opponent character.
		/// </summary>
		public uint BattleAIID {
			get {
				return uint.MaxValue;
			}
		}
		
		public uint CurrentBattleSkillGauge {
			get {
				return 0;
			}
		}

		/// <summary>
		/// Intentionally empty because life here is always recomputed from EffectiveLife.
		/// </summary>
		public void CorrectMaxLife()
		{
			// do nothing.
		}
		
		/// <summary>
		/// When null, every city rate is 0 and the stat bonuses are 0.
		/// </summary>
		public CityModel.PowerUpParams? CityPowerUpParams { get; set; }

		/// <summary>
		/// Builds the master model by CharacterID on first access and caches it; later reads return
		/// the same instance.
		/// </summary>
		public CharacterModel CharacterModel
		{
			get
			{
				if (this.__characterModel == null)
				{
					this.__characterModel =
						new CharacterBuilder().BuildByCharacterID(this.CharacterID);
				}
				
				return this.__characterModel;
			}
		}

		private int GetAmountOfMaxLifeChange()
		{
			// Same flooring as the Atk, Def and Wis versions, taken from the Life-based amount.
			var maxLifeChange = Mathf.FloorToInt(GetAmountOfMaxLifeChangeDeriveFromCity());
			
			return maxLifeChange;
		}

		private int GetAmountOfAtkChange()
		{
			var amount = GetAmountOfAtkChangeDeriveFromCity();
			// FloorToInt rounds toward negative infinity, e.g. 14.7 becomes 14, so fractional
			// bonuses are dropped.
			var change = Mathf.FloorToInt(amount);
			
			return change;
		}

		private int GetAmountOfDefChange()
		{
			var amount = GetAmountOfDefChangeDeriveFromCity();
			var change = Mathf.FloorToInt(amount);
			
			return change;
		}

		private int GetAmountOfWisChange()
		{
			var amount = GetAmountOfWisChangeDeriveFromCity();
			var change = Mathf.FloorToInt(amount);

			return change;
		}
		
		private float GetAmountOfMaxLifeChangeDeriveFromCity()
		{
			// City values are percentages: HP 20 gives a rate of 0.2; no params gives 0.
			var rate = this.CityPowerUpParams.HasValue
						? ((float)CityPowerUpParams.Value.HP * 0.01f)
						: 0f;
			
			// Based on Life, which already includes the luck bonus and matured Life effects.
			var amount = GetAmountOfParamChangeDeriveFromCity(this.Life, rate);
			
			return amount;
		}

		private float GetAmountOfAtkChangeDeriveFromCity()
		{
			var rate = this.CityPowerUpParams.HasValue
						? ((float)CityPowerUpParams.Value.Atk * 0.01f)
						: 0f;
			
			var amount = GetAmountOfParamChangeDeriveFromCity(this.BaseAttack, rate);
			
			return amount;
		}

		private float GetAmountOfDefChangeDeriveFromCity()
		{
			var rate = this.CityPowerUpParams.HasValue
						? ((float)CityPowerUpParams.Value.Def * 0.01f)
						: 0f;
			
			var amount = GetAmountOfParamChangeDeriveFromCity(this.BaseDefense, rate);

			return amount;
		}

		private float GetAmountOfWisChangeDeriveFromCity()
		{
			var rate = this.CityPowerUpParams.HasValue
						? ((float)CityPowerUpParams.Value.Int * 0.01f)
						: 0f;
			
			var amount = GetAmountOfParamChangeDeriveFromCity(this.BaseWisdom, rate);
			
			return amount;
		}
		
		/// <summary>
		/// Plain product of base and rate; e.g. 200 at rate 0.1 gives 20.0, with no rounding at
		/// this step.
		/// </summary>
		private float GetAmountOfParamChangeDeriveFromCity(uint baseValue, float rate)
		{
			var amount = (float)baseValue * rate;
			
			return amount;
		}
			
		/// <summary>
		/// Building the arguments reads CharacterModel and AbnormalStateAttacks, so calling this
		/// may trigger both lookups.
		/// </summary>
		public override string ToString()
		{
			return string.Format("[RmcOpponentCharacterModel: CharacterID={0}, Name={1}, Kana={2}, Nickname={3}, Description={4}, AttributeID={5}, AttributeName={6}, AllowedToBeInDeck={7}, BelongingTo={8}, Rarity={9}, Cost={10}, EnhancementExpBase={11}, EnhancementLevelMin={12}, EnhancementLevelMax={13}, EnhancementActiveSkillLevelMin={14}, EnhancementActiveSkillLevelMax={15}, SellPriceMin={16}, SellPriceMax={17}, JobID={18}, MessageNew={19}, MessageEvolution={20}, ClanName={21}, BattlePassiveSkillName={22}, BattlePassiveSkillDescription={23}, BattlePassiveSkillSummary={24}, BattleActiveSkillName={25}, BattleSuperSkillName={26}, BattleSkillGaugeMax={27}, LuckMin={28}, LuckMax={29}, Attribute={30}, EnhancementCurve={31}, CharacterLevelModel={32}, ClanModel={33}, TraitModel={34}, ResistanceModel={35}, BattleActiveSkill={36}, BattleSuperSkill={37}, RankOfAttack={38}, RankOfDefense={39}, RankOfWisdom={40}, LineageModel={41}, InstanceID={42}, ActiveSkillLevel={43}, Attack={44}, Defense={45}, Wisdom={46}, Life={47}, CharacterLevel={48}, CharacterMaxLevel={49}, ActiveSkillMaxLevel={50}, CharacterExp={51}, CharacterExpOfCurrentLevel={52}, IsCharacterAtMaxLevel={53}, IsActiveSkillAtMaxLevel={54}, RequiredCharacterExpOfCurrentLevel={55}, RequiredCharacterExpDiffOfCurrentLevel={56}, RequiredCharacterExpOfMaxLevel={57}, Luck={58}, InheritedTraitSlots={59}, SlotID={60}, AbnormalStateAttacks={61}, CurrentLife={62}, LastLife={63}, EffectiveAtk={64}, EffectiveDef={65}, EffectiveWis={66}, BattleAIID={67}, CurrentBattleSkillGauge={68}, CharacterModel={69}]", CharacterID, Name, Kana, Nickname, Description, AttributeID, AttributeName, AllowedToBeInDeck, BelongingTo, Rarity, Cost, EnhancementExpBase, EnhancementLevelMin, EnhancementLevelMax, EnhancementActiveSkillLevelMin, EnhancementActiveSkillLevelMax, SellPriceMin, SellPriceMax, JobID, MessageNew, MessageEvolution, ClanName, BattlePassiveSkillName, BattlePassiveSkillDescription, BattlePassiveSkillSummary, BattleActiveSkillName, BattleSuperSkillName, BattleSkillGaugeMax, LuckMin, LuckMax, Attribute, EnhancementCurve, CharacterLevelModel, ClanModel, TraitModel, ResistanceModel, BattleActiveSkill, BattleSuperSkill, RankOfAttack, RankOfDefense, RankOfWisdom, LineageModel, "none", ActiveSkillLevel, Attack, Defense, Wisdom, Life, CharacterLevel, CharacterMaxLevel, ActiveSkillMaxLevel, CharacterExp, CharacterExpOfCurrentLevel, IsCharacterAtMaxLevel, IsActiveSkillAtMaxLevel, RequiredCharacterExpOfCurrentLevel, RequiredCharacterExpDiffOfCurrentLevel, RequiredCharacterExpOfMaxLevel, Luck, InheritedTraitSlots, SlotID, AbnormalStateAttacks, CurrentLife, LastLife, EffectiveAtk, EffectiveDef, EffectiveWis, BattleAIID, CurrentBattleSkillGauge, CharacterModel);
		}
	}
}
