/*
 * Wraps a user character that has been placed in a deck and presents it through the same character
 * interfaces, so it can be held wherever an IUserCharacter is expected. Nearly every member,
 * setters included, forwards straight to the wrapped instance, so writes land on that shared
 * object. The exceptions depend on a CharacterTypeEffectApplicationModel. The Attack, Defense,
 * Wisdom and Life getters pass the wrapped value and its property key through
 * ApplyParameterEffect. ResistanceModel returns an OrganizedResistanceModel built from the wrapped
 * character's resistance object and the same effect model, and the effect-model setter keeps that
 * resistance wrapper in step.
 */
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using System;
using System.Collections.Generic;

/// <summary>
/// 編成デッキキャラクターモデル
/// </summary>
namespace Landetix.Model.Character
{
    /// <summary>
    /// Implements IUserCharacter as well as the deck interfaces, so an instance can be handed to
    /// ReinforcedCharacterStatusViewBuilder.BuildByUserCharacter, whose view model then reads the
    /// effect-adjusted stats and the organized resistance model rather than the raw ones.
    /// </summary>
    public class OrganizedUserCharacterModel : ICharacter, ILeveledCharacter, IOrganizedInDeck, IOrganizedUserCharacter, IUserCharacter
    {
        #region - Private Field -
        /// <summary>
        /// The wrapped character that nearly every member reads or writes through; it must be
        /// non-null from construction on, since the constructor dereferences it at once to get its
        /// ResistanceModel.
        /// </summary>
        private IUserCharacter userCharacterModel;
        /// <summary>
        /// Backing field for CharacterTypeEffectApplicationModel; the stat getters read it through
        /// that property on every call, so replacing it changes Attack, Defense, Wisdom and Life
        /// immediately with no rebuild.
        /// </summary>
        private CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel;
        /// <summary>
        /// Resistance wrapper returned by ResistanceModel; created once in the constructor from the
        /// resistance object the wrapped character exposed at that moment, after which only its
        /// effect model is replaced.
        /// </summary>
        private OrganizedResistanceModel organizedResistanceModel;
        #endregion

        /// <summary>
        /// Both arguments are used right away, and userCharacterModel must be non-null because its
        /// ResistanceModel is read during construction.
        /// </summary>
        public OrganizedUserCharacterModel(IUserCharacter userCharacterModel, CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel)
        {
            this.userCharacterModel = userCharacterModel;
            // Must run before the property assignment below, because that setter writes into
            // organizedResistanceModel; with the order reversed the setter would dereference a
            // null field.
            this.organizedResistanceModel = new OrganizedResistanceModel(this.userCharacterModel.ResistanceModel, characterTypeEffectApplicationModel);
            // Goes through the property setter rather than the field so the resistance wrapper is
            // handed the same effect model; it already received it in its constructor, so both end
            // up holding one instance.
            this.CharacterTypeEffectApplicationModel = characterTypeEffectApplicationModel;
        }

        #region - Public Prpperty -
        /// <summary>
        /// Exposes the unwrapped character, whose Attack, Defense, Wisdom and Life are the raw
        /// values that this class's stat getters feed into ApplyParameterEffect; the per-level
        /// getters such as GetAtkOfLevel also return those unadjusted values.
        /// </summary>
        public IUserCharacter UserCharacter { get { return userCharacterModel; } }
        #endregion

        #region - Public Method -
        /// <summary>
        /// Forwarded to the wrapped character; this class caches no character-type state, so the
        /// type getters below reflect the update at once.
        /// </summary>
        public void UpdateCurrentCharacterType() { userCharacterModel.UpdateCurrentCharacterType(); }

        public void UpdateMaturedCharacterTypeEffects() { userCharacterModel.UpdateMaturedCharacterTypeEffects();  }

        /// <summary>
        /// Forwarded; TraitModel is read through on every access, so callers see the updated trait
        /// model without re-wrapping.
        /// </summary>
        public void UpdateTraitModel() { userCharacterModel.UpdateTraitModel(); }

        /// <summary>
        /// Forwarded to the wrapped character only; organizedResistanceModel keeps the resistance
        /// object captured in the constructor and is not rebuilt here.
        /// </summary>
        public void UpdateResistanceModel() { userCharacterModel.UpdateResistanceModel(); }

        public bool IsDisposed { get { return userCharacterModel.IsDisposed; } }

        public long CreatedAt { get { return userCharacterModel.CreatedAt; } }

        /// <summary>
        /// The setter writes through to the wrapped character, as do IsEvolved and IsProtected
        /// below, so the change is visible to every other holder of that same instance.
        /// </summary>
        public bool IsNew { get { return userCharacterModel.IsNew; } set { userCharacterModel.IsNew = value; } }

        public bool IsEvolved { get { return userCharacterModel.IsEvolved; } set { userCharacterModel.IsEvolved = value; } }

        public bool IsProtected { get { return userCharacterModel.IsProtected; } set { userCharacterModel.IsProtected = value; } }

        /// <summary>
        /// Forwarded; ReinforcedCharacterStatusViewModel reads this member, not
        /// CharacterTypeMaturityMax, for its maturity ceiling.
        /// </summary>
        public uint CurrentCharacterTypeMaturityMax { get { return userCharacterModel.CurrentCharacterTypeMaturityMax; } }

        public bool IsEnhancedFully { get { return userCharacterModel.IsEnhancedFully; } }

        public bool IsLimitBreakable { get { return userCharacterModel.IsLimitBreakable; } }

        public uint LastMaturingCharacterTypeID { get { return userCharacterModel.LastMaturingCharacterTypeID; } }

        /// <summary>
        /// The Add methods pass the amount on unadjusted and return the wrapped character's result
        /// unchanged; the character-type effect is applied only when Attack, Defense, Wisdom or
        /// Life are read.
        /// </summary>
        public uint AddLimitBreakExp(uint exp) { return userCharacterModel.AddLimitBreakExp(exp); }

        public uint AddLimitBreakLevel(uint level) { return userCharacterModel.AddLimitBreakLevel(level); }

        public uint AddExp(uint exp) { return userCharacterModel.AddExp(exp); }

        public uint AddActiveSkillLevel(uint level) { return userCharacterModel.AddActiveSkillLevel(level); }

        public uint AddLuck(uint luck) { return userCharacterModel.AddLuck(luck); }

        public IDictionary<uint, uint> GetInheritedTraits() { return userCharacterModel.GetInheritedTraits(); }

        public IInheritedTraitSlot GetInheritedTraitSlotByID(uint id) { return userCharacterModel.GetInheritedTraitSlotByID(id); }

        public uint AddCharacterTypeMaturity(uint maturity) { return userCharacterModel.AddCharacterTypeMaturity(maturity); }

        /// <summary>
        /// Returns the wrapped character's own type-effect value for the property; it does not
        /// consult this class's CharacterTypeEffectApplicationModel.
        /// </summary>
        public uint GetCharacterTypeEffect(CharacterModel.Properties property) { return userCharacterModel.GetCharacterTypeEffect(property); }

        /// <summary>
        /// The default null list is forwarded unchanged, so how null is treated is decided by the
        /// wrapped character.
        /// </summary>
        public void ExtraFeatureInitialize(IList<uint?> extraFeatureList = null) { userCharacterModel.ExtraFeatureInitialize(extraFeatureList); }

        /// <summary>
        /// The callback, null by default, is passed on as is; this class adds no work of its own
        /// before or after the build.
        /// </summary>
        public void ExtraFeatureBuildByList(Action callback = null) { userCharacterModel.ExtraFeatureBuildByList(callback); }

        public bool IsExtraFeatureMatch(int matchTypeID) { return userCharacterModel.IsExtraFeatureMatch(matchTypeID); }

        /// <summary>
        /// Boost settings go only to the wrapped character; apart from whatever it does with them,
        /// the sole stat adjustment this class adds is the character-type effect.
        /// </summary>
        public void UpdateCharacterBoostModel(List<Dao.PlayerData.IUserWarFieldParameterBoostSettingData> userWarFieldParameterBoostSettingData) { userCharacterModel.UpdateCharacterBoostModel(userWarFieldParameterBoostSettingData); }
        #endregion

        #region - Public Prpperty -
        /// <summary>
        /// デッキ毎のインデックス
        /// </summary>
        public uint InstanceID { get { return userCharacterModel.InstanceID; } }

        /// <summary>
        /// 現在のスキルLv
        /// </summary>
        public uint ActiveSkillLevel { get { return userCharacterModel.ActiveSkillLevel; } }

        /// <summary>
        /// 現在の攻撃力
        /// </summary>
        public uint Attack { get { return this.CharacterTypeEffectApplicationModel.ApplyParameterEffect(this.UserCharacter.Attack, Landetix.Model.Character.CharacterModel.Properties.Attack); } }

        /// <summary>
        /// 現在の防衛力
        /// </summary>
        public uint Defense { get { return this.CharacterTypeEffectApplicationModel.ApplyParameterEffect(this.UserCharacter.Defense, Landetix.Model.Character.CharacterModel.Properties.Defence); } }

        /// <summary>
        /// 現在の知力
        /// </summary>
        public uint Wisdom { get { return this.CharacterTypeEffectApplicationModel.ApplyParameterEffect(this.UserCharacter.Wisdom, Landetix.Model.Character.CharacterModel.Properties.Wisdom); } }

        /// <summary>
        /// 現在の体力
        /// </summary>
        public uint Life { get { return this.CharacterTypeEffectApplicationModel.ApplyParameterEffect(this.UserCharacter.Life, Landetix.Model.Character.CharacterModel.Properties.Life); } }

        /// <summary>
        /// 現在のレベル
        /// </summary>
        public uint CharacterLevel { get { return userCharacterModel.CharacterLevel; } }

        /// <summary>
        /// 現在の最大レベル
        /// </summary>
        public uint CharacterMaxLevel { get { return userCharacterModel.CharacterMaxLevel; } }

        /// <summary>
        /// 現在のスキルの最大Lv
        /// </summary>
        public uint ActiveSkillMaxLevel { get { return userCharacterModel.ActiveSkillMaxLevel; } }

        /// <summary>
        /// 現在の経験値
        /// </summary>
        public uint CharacterExp { get { return userCharacterModel.CharacterExp; } }

        /// <summary>
        /// レベルアップに必要な経験値
        /// </summary>
        public uint CharacterExpOfCurrentLevel { get { return userCharacterModel.CharacterExpOfCurrentLevel; } }

        /// <summary>
        /// 現在のレベルが最大値か
        /// </summary>
        public bool IsCharacterAtMaxLevel { get { return userCharacterModel.IsCharacterAtMaxLevel; } }

        /// <summary>
        /// 強化が限界に達しているか
        /// </summary>
        public bool IsCharacterAtEnhancementLevelMax { get { return userCharacterModel.IsCharacterAtEnhancementLevelMax; } }

        /// <summary>
        /// スキル強化が限界に達しているか
        /// </summary>
        public bool IsActiveSkillAtMaxLevel { get { return userCharacterModel.IsActiveSkillAtMaxLevel; } }

        /// <summary>
        /// レベルアップに必要な経験値
        /// </summary>
        public uint RequiredCharacterExpOfCurrentLevel { get { return userCharacterModel.RequiredCharacterExpOfCurrentLevel; } }

        /// <summary>
        /// レベルアップに必要な経験値の差分
        /// </summary>
        public uint RequiredCharacterExpDiffOfCurrentLevel { get { return userCharacterModel.RequiredCharacterExpDiffOfCurrentLevel; } }

        /// <summary>
        /// 最大レベルときのレベルアップに必要な経値
        /// </summary>
        public uint RequiredCharacterExpOfMaxLevel { get { return userCharacterModel.RequiredCharacterExpOfMaxLevel; } }

        /// <summary>
        /// 現在の運命度
        /// </summary>
        public uint Luck { get { return userCharacterModel.Luck; } set { userCharacterModel.Luck = value; } }

        /// <summary>
        /// 継承特性の配列
        /// </summary>
        public IInheritedTraitSlot[] InheritedTraitSlots { get { return userCharacterModel.InheritedTraitSlots; } }

        /// <summary>
        /// 運命度で得る体力ボーナスの値
        /// </summary>
        public uint LuckLifeBonus { get { return userCharacterModel.LuckLifeBonus; } }

        /// <summary>
        /// 育っているフェーズに居るかどうか
        /// </summary>
        public bool IsCharacterOnMaturePhase { get { return userCharacterModel.IsCharacterOnMaturePhase; } }

        /// <summary>
        /// 現在の騎乗タイプID
        /// </summary>
        public uint CurrentCharacterTypeID { get { return userCharacterModel.CurrentCharacterTypeID; } }

        /// <summary>
        /// 現在の騎乗タイプ成長度
        /// </summary>
        public uint CharacterTypeMaturity { get { return userCharacterModel.CharacterTypeMaturity; } }

        /// <summary>
        /// 解放済みの騎乗タイプID
        /// </summary>
        public IList<uint> MaturedCharacterTypeIDs { get { return userCharacterModel.MaturedCharacterTypeIDs; } }

        /// <summary>
        /// 解放済みの騎乗タイプのエフェクトモデル
        /// </summary>
        public IList<CharacterTypeModel.MaturedEffectModel> MaturedCharacterTypeEffects { get { return userCharacterModel.MaturedCharacterTypeEffects; } }

        /// <summary>
        /// 騎乗タイプ成長が最大かどうか
        /// </summary>
        public bool IsCharacterTypeMatured { get { return userCharacterModel.IsCharacterTypeMatured; } }

        /// <summary>
        /// 現在の騎乗タイプモデル
        /// </summary>
        public CharacterTypeModel CurrentCharacterTypeModel { get { return userCharacterModel.CurrentCharacterTypeModel; } }

        /// <summary>
        /// キャラクターモデル
        /// </summary>
        public CharacterModel CharacterModel { get { return userCharacterModel.CharacterModel; } }

        /// <summary>
        /// 限界突破値
        /// </summary>
        public uint CharacterLimitBreakLevel { get { return userCharacterModel.CharacterLimitBreakLevel; } }

        /// <summary>
        /// 指定レベルの攻撃力を返す
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public uint GetAtkOfLevel(uint level) { return userCharacterModel.GetAtkOfLevel(level); }

        /// <summary>
        /// 指定レベルの防御力を返す
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public uint GetDefenseOfLevel(uint level) { return userCharacterModel.GetDefenseOfLevel(level); }

        /// <summary>
        /// 指定レベルの知力を返す
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public uint GetWisdomOfLevel(uint level) { return userCharacterModel.GetWisdomOfLevel(level); }

        /// <summary>
        /// 指定レベルの体力を返す
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public uint GetLifeOfLevel(uint level) { return userCharacterModel.GetLifeOfLevel(level); }

        /// <summary>
        /// Forwarded; the result comes from the wrapped character and is untouched by the
        /// character-type effect.
        /// </summary>
        public uint GetLevelOfExp(uint exp) { return userCharacterModel.GetLevelOfExp(exp); }
        /// <summary>
        /// 指定レベルに必要な総経験値を返す
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public uint GetRequiredExpOfLevel(uint level) { return userCharacterModel.GetRequiredExpOfLevel(level); }

        /// <summary>
        /// Forwarded; ReinforcedCharacterStatusViewModel calls the same-named method on
        /// CharacterModel rather than on this wrapper.
        /// </summary>
        public uint GetRequiredExpDiffOfLevel(uint level) { return userCharacterModel.GetRequiredExpDiffOfLevel(level); }

        /// <summary>
        /// Ranks whatever value is passed in, so handing it this wrapper's Attack ranks the
        /// effect-adjusted figure, whereas RankOfAttack is read from the wrapped character.
        /// </summary>
        public CharacterParameterRankModel EnrankValue(uint value) { return userCharacterModel.EnrankValue(value); }

        /// <summary>
        /// Forwarded; this wrapper does not alter the character's attribute.
        /// </summary>
        public bool IsAttribute(CharacterAttributeModel.Types type) { return userCharacterModel.IsAttribute(type); }

        public uint GetLuckLifeBonusOfLuck(uint luck) { return userCharacterModel.GetLuckLifeBonusOfLuck(luck); }

        /// <summary>
        /// The argument may itself be a wrapper; it is passed on as received and compared by the
        /// wrapped character.
        /// </summary>
        public bool IsOnSameLineage(ICharacter character) { return userCharacterModel.IsOnSameLineage(character); }
        #endregion

        #region - Public Prpperty -
        /// <summary>
        /// 所持キャラクターID
        /// </summary>
        public uint CharacterID { get { return userCharacterModel.CharacterID; } }

        /// <summary>
        /// 名前
        /// </summary>
        public string Name { get { return userCharacterModel.Name; } }

        /// <summary>
        /// 読み仮名
        /// </summary>
        public string Kana { get { return userCharacterModel.Kana; } }

        /// <summary>
        /// ニックネーム
        /// </summary>
        public string Nickname { get { return userCharacterModel.Nickname; } }

        /// <summary>
        /// キャラクター説明文
        /// </summary>
        public string Description { get { return userCharacterModel.Description; } }

        /// <summary>
        /// キャラクター属性ID
        /// </summary>
        public uint AttributeID { get { return userCharacterModel.AttributeID; } }

        /// <summary>
        /// キャラクター属性名
        /// </summary>
        public string AttributeName { get { return userCharacterModel.AttributeName; } }

        /// <summary>
        /// Forwarded; this wrapper applies no deck checks of its own.
        /// </summary>
        public bool AllowedToBeInDeck { get { return userCharacterModel.AllowedToBeInDeck; } }

        /// <summary>
        /// 所属
        /// </summary>
        public uint BelongingTo { get { return userCharacterModel.BelongingTo; } }

        /// <summary>
        /// レアリティ
        /// </summary>
        public uint Rarity { get { return userCharacterModel.Rarity; } }

        /// <summary>
        /// コスト
        /// </summary>
        public uint Cost { get { return userCharacterModel.Cost; } }

        /// <summary>
        /// 初期騎乗タイプ
        /// </summary>
        public uint CharacterTypeID { get { return userCharacterModel.CharacterTypeID; } }

        /// <summary>
        /// 騎乗成長度最大係数
        /// </summary>
        public float CharacterTypeMaxMaturityCoefficient { get { return userCharacterModel.CharacterTypeMaxMaturityCoefficient; } }

        /// <summary>
        /// 定騎乗成長度最大値
        /// </summary>
        public uint CharacterTypeMaturityMax { get { return userCharacterModel.CharacterTypeMaturityMax; } }

        /// <summary>
        /// 強化の成長度
        /// </summary>
        public uint EnhancementMaturity { get { return userCharacterModel.EnhancementMaturity; } }

        /// <summary>
        /// 強化に必要な経験値の基礎値
        /// </summary>
        public uint EnhancementExpBase { get { return userCharacterModel.EnhancementExpBase; } }

        /// <summary>
        /// 最低強化値
        /// </summary>
        public uint EnhancementLevelMin { get { return userCharacterModel.EnhancementLevelMin; } }

        /// <summary>
        /// 最大強化値
        /// </summary>
        public uint EnhancementLevelMax { get { return userCharacterModel.EnhancementLevelMax; } }

        /// <summary>
        /// スキルの最低強化値
        /// </summary>
        public uint EnhancementActiveSkillLevelMin { get { return userCharacterModel.EnhancementActiveSkillLevelMin; } }

        /// <summary>
        /// スキルの最大強化値
        /// </summary>
        public uint EnhancementActiveSkillLevelMax { get { return userCharacterModel.EnhancementActiveSkillLevelMax; } }

        /// <summary>
        /// 最低売却価格
        /// </summary>
        public uint SellPriceMin { get { return userCharacterModel.SellPriceMin; } }

        /// <summary>
        /// 最高売却価格
        /// </summary>
        public uint SellPriceMax { get { return userCharacterModel.SellPriceMax; } }

        /// <summary>
        /// JobID
        /// </summary>
        public uint JobID { get { return userCharacterModel.JobID; } }

        /// <summary>
        /// 入手時などに使われるコメント
        /// </summary>
        public string MessageNew { get { return userCharacterModel.MessageNew; } }

        /// <summary>
        /// 進化時などに使われるコメント
        /// </summary>
        public string MessageEvolution { get { return userCharacterModel.MessageEvolution; } }

        /// <summary>
        /// 家名
        /// </summary>
        public string ClanName { get { return userCharacterModel.ClanName; } }

        /// <summary>
        /// パッシブスキル名
        /// </summary>
        public string BattlePassiveSkillName { get { return userCharacterModel.BattlePassiveSkillName; } }

        /// <summary>
        /// パッシブスキルの説明文
        /// </summary>
        public string BattlePassiveSkillDescription { get { return userCharacterModel.BattlePassiveSkillDescription; } }

        /// <summary>
        /// パッシブスキルの概要
        /// </summary>
        public string BattlePassiveSkillSummary { get { return userCharacterModel.BattlePassiveSkillSummary; } }

        /// <summary>
        /// アクティブスキル名
        /// </summary>
        public string BattleActiveSkillName { get { return userCharacterModel.BattleActiveSkillName; } }

        /// <summary>
        /// スーパースキル名
        /// </summary>
        public string BattleSuperSkillName { get { return userCharacterModel.BattleSuperSkillName; } }

        /// <summary>
        /// 最大ゲージ
        /// </summary>
        public uint BattleSkillGaugeMax { get { return userCharacterModel.BattleSkillGaugeMax; } }

        /// <summary>
        /// 最低運命度
        /// </summary>
        public uint LuckMin { get { return userCharacterModel.LuckMin; } }

        /// <summary>
        /// 最大運命度
        /// </summary>
        public uint LuckMax { get { return userCharacterModel.LuckMax;  } }

        /// <summary>
        /// 成長していて最大値いに達していないかどうか
        /// </summary>
        public bool CanMature { get { return userCharacterModel.CanMature; } }

        /// <summary>
        /// 属性
        /// </summary>
        public CharacterAttributeModel Attribute { get { return userCharacterModel.Attribute; } }

        /// <summary>
        /// 強化曲線
        /// </summary>
        public Landetix.Model.Curve.CurveBase EnhancementCurve { get { return userCharacterModel.EnhancementCurve; } }

        /// <summary>
        /// キャラレベルモデル
        /// </summary>
        public CharacterLevelModel CharacterLevelModel { get { return userCharacterModel.CharacterLevelModel; } }

        /// <summary>
        /// 家名のモデル
        /// </summary>
        public Clan.ClanModel ClanModel { get { return userCharacterModel.ClanModel; } }

        /// <summary>
        /// 特性のモデル
        /// </summary>
        public TraitModel TraitModel { get { return userCharacterModel.TraitModel; } }

        /// <summary>
        /// 補正のモデル
        /// </summary>
        public IResistance ResistanceModel { get { return this.organizedResistanceModel; } }

        /// <summary>
        /// アクティブスキルモデル
        /// </summary>
        public BattleActiveSkillModel BattleActiveSkill { get { return userCharacterModel.BattleActiveSkill; } }

        /// <summary>
        /// スーパースキルモデル
        /// </summary>
        public BattleActiveSkillModel BattleSuperSkill { get { return userCharacterModel.BattleSuperSkill; } }

        /// <summary>
        /// 攻撃力のレベル
        /// </summary>
        public CharacterParameterRankModel RankOfAttack { get { return userCharacterModel.RankOfAttack; } }

        /// <summary>
        /// 防御力のレベル
        /// </summary>
        public CharacterParameterRankModel RankOfDefense { get { return userCharacterModel.RankOfDefense; } }

        /// <summary>
        /// 知力のレベル
        /// </summary>
        public CharacterParameterRankModel RankOfWisdom { get { return userCharacterModel.RankOfWisdom; } }

        /// <summary>
        /// 系譜モデル
        /// </summary>
        public CharacterLineageModel LineageModel { get { return userCharacterModel.LineageModel; } }

        /// <summary>
        /// 騎乗タイプのモデル
        /// </summary>
        public CharacterTypeModel CharacterTypeModel { get { return userCharacterModel.CharacterTypeModel; } }

        /// <summary>
        /// 騎乗タイプ性能反映モデル
        /// </summary>
        public CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel 
        { 
            // Returns the same instance that the stat getters use and that the setter hands to the
            // resistance wrapper.
            get { return this.characterTypeEffectApplicationModel; } 
            // Assigning a new effect model updates both consumers so stats and resistances use the
            // same one; the value is stored in both without any checks.
            set 
            {
                this.characterTypeEffectApplicationModel = value;
                this.organizedResistanceModel.CharacterTypeEffectApplicationModel = value;
            }
        }
        #endregion
    }
}
