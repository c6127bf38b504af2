/*
 * Wraps a character that carries special features so it can act as an organized member. Almost
 * every member forwards straight to the wrapped model. Attack, Defense, Wisdom and Life are
 * instead passed through a character type effect application model, and resistance is exposed
 * through an OrganizedResistanceModel built over the wrapped model's resistance. This object and
 * its resistance wrapper share one effect application model, and the property setter keeps them
 * pointing at the same instance. Writes such as Luck or IsNew go to the wrapped model, and the
 * extra-feature and boost calls go one level further down, to the wrapped model's UserCharacter.
 */
using System.Collections.Generic;
using Landetix.Dao.PlayerData;

using Landetix.Model.Character.Trait;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.SpecialFeature;

namespace Landetix.Model.Character
{
    /// <summary>
    /// 編成済み専門スキルユーザーキャラクターモデル
    /// </summary>
    public class OrganizedSpecialFeatureUserCharacterModel
        : ISpecialFeatureUserCharacter, IOrganizedSpecialFeatureUserCharacter, IHasSpecialFeature
    {
        /// <summary>
        /// The wrapped character. Every forwarding member reads or writes through it, so a change
        /// made through this wrapper and one made on the wrapped object are the same change.
        /// </summary>
        private ISpecialFeatureUserCharacter specialFeatureUserCharacterModel;
        /// <summary>
        /// Backing field for CharacterTypeEffectApplicationModel. Assign it only through the
        /// property, so that the resistance wrapper gets the same instance.
        /// </summary>
        private CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel;

        /// <summary>
        /// 専門スキルユーザーキャラクターモデルを元に <see cref="OrganizedSpecialFeatureUserCharacterModel"/> の新しいインスタンスを生成します。
        /// </summary>
        /// <param name="specialFeatureUserCharacterModel">専門スキルユーザーキャラクターモデル</param>
        /// <param name="characterTypeEffectApplicationModel">キャラクター性格効果適用モデル</param>
        public OrganizedSpecialFeatureUserCharacterModel(ISpecialFeatureUserCharacter specialFeatureUserCharacterModel, CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel)
        {
            // Must be stored first, because the next line reads ResistanceModel from it. A null
            // argument therefore throws on the next line rather than later.
            this.specialFeatureUserCharacterModel = specialFeatureUserCharacterModel;
            // The resistance wrapper has to exist before the property setter on the following line
            // runs, because that setter writes into it. Swapping these two lines would raise a
            // NullReferenceException. The effect model is given here and then assigned again by
            // the setter, which leaves both references equal.
            this.organizedResistanceModel = new OrganizedResistanceModel(this.specialFeatureUserCharacterModel.ResistanceModel, characterTypeEffectApplicationModel);
            // Goes through the property rather than the field, so the field and the resistance
            // wrapper are set together in one place.
            this.CharacterTypeEffectApplicationModel = characterTypeEffectApplicationModel;
        }

        #region IUserCharacter

        public IUserCharacter UserCharacter
        {
            // Returns the wrapped model's UserCharacter, which is also the target of the
            // extra-feature and boost methods at the end of this class.
            get { return specialFeatureUserCharacterModel.UserCharacter; }
        }

        #endregion

        #region ISpecialFeatureUserCharacter

        public ISpecialFeatureUserCharacter SpecialFeatureUserCharacter
        {
            // Exposes the wrapped instance itself, which gives callers the unadjusted base values
            // behind Attack, Defense, Wisdom and Life.
            get { return specialFeatureUserCharacterModel; }
        }

        public uint AddExp(uint exp)
        {
            // Growth calls such as this one change the wrapped model directly, and the returned
            // value is whatever that model reports. This wrapper caches nothing, so later reads
            // reflect the change.
            return specialFeatureUserCharacterModel.AddExp(exp);
        }

        public uint AddActiveSkillLevel(uint level)
        {
            return specialFeatureUserCharacterModel.AddActiveSkillLevel(level);
        }

        public uint AddLuck(uint luck)
        {
            return specialFeatureUserCharacterModel.AddLuck(luck);
        }

        public IDictionary<uint, uint> GetInheritedTraits()
        {
            // The dictionary comes straight from the wrapped model. Whether it is a copy or the
            // live collection is decided there, not here.
            return specialFeatureUserCharacterModel.GetInheritedTraits();
        }

        public IInheritedTraitSlot GetInheritedTraitSlotByID(uint id)
        {
            return specialFeatureUserCharacterModel.GetInheritedTraitSlotByID(id);
        }

        public uint AddCharacterTypeMaturity(uint maturity)
        {
            // Maturity is added on the wrapped model. The effect application model held here is
            // not refreshed by this call; replacing it is done only through the property setter.
            return specialFeatureUserCharacterModel.AddCharacterTypeMaturity(maturity);
        }

        public uint GetCharacterTypeEffect(CharacterModel.Properties property)
        {
            // Returns the wrapped model's own type effect value for the property. It does not go
            // through the effect application model used by the adjusted stats below.
            return specialFeatureUserCharacterModel.GetCharacterTypeEffect(property);
        }

        public uint InstanceID
        {
            get { return specialFeatureUserCharacterModel.InstanceID; }
        }

        public uint ActiveSkillLevel
        {
            get { return specialFeatureUserCharacterModel.ActiveSkillLevel; }
        }

        public uint Attack
        {
            // Takes the wrapped model's base Attack and hands it, together with the
            // Properties.Attack key, to ApplyParameterEffect. The effect model is read on every
            // access, so a new one set through the property applies at once.
            get { return CharacterTypeEffectApplicationModel.ApplyParameterEffect(specialFeatureUserCharacterModel.Attack, CharacterModel.Properties.Attack); }
        }

        public uint Defense
        {
            // Same pattern as Attack, using the base Defense and the Properties.Defence key.
            get { return CharacterTypeEffectApplicationModel.ApplyParameterEffect(specialFeatureUserCharacterModel.Defense, CharacterModel.Properties.Defence); }
        }

        public uint Wisdom
        {
            // Same pattern, using the base Wisdom and the Properties.Wisdom key.
            get { return CharacterTypeEffectApplicationModel.ApplyParameterEffect(specialFeatureUserCharacterModel.Wisdom, CharacterModel.Properties.Wisdom); }
        }

        public uint Life
        {
            // Life is adjusted the same way. LuckLifeBonus below is forwarded on its own and is
            // not added into this value here.
            get { return CharacterTypeEffectApplicationModel.ApplyParameterEffect(specialFeatureUserCharacterModel.Life, CharacterModel.Properties.Life); }
        }

        public uint CharacterLevel
        {
            get { return specialFeatureUserCharacterModel.CharacterLevel; }
        }

        public uint CharacterMaxLevel
        {
            get { return specialFeatureUserCharacterModel.CharacterMaxLevel; }
        }

        public uint ActiveSkillMaxLevel
        {
            get { return specialFeatureUserCharacterModel.ActiveSkillMaxLevel; }
        }

        public uint CharacterExp
        {
            get { return specialFeatureUserCharacterModel.CharacterExp; }
        }

        public uint CharacterExpOfCurrentLevel
        {
            get { return specialFeatureUserCharacterModel.CharacterExpOfCurrentLevel; }
        }

        public bool IsCharacterAtMaxLevel
        {
            get { return specialFeatureUserCharacterModel.IsCharacterAtMaxLevel; }
        }

        public bool IsCharacterAtEnhancementLevelMax
        {
            get { return specialFeatureUserCharacterModel.IsCharacterAtEnhancementLevelMax; }
        }

        public bool IsActiveSkillAtMaxLevel
        {
            get { return specialFeatureUserCharacterModel.IsActiveSkillAtMaxLevel; }
        }

        public uint RequiredCharacterExpOfCurrentLevel
        {
            get { return specialFeatureUserCharacterModel.RequiredCharacterExpOfCurrentLevel; }
        }

        public uint RequiredCharacterExpDiffOfCurrentLevel
        {
            get { return specialFeatureUserCharacterModel.RequiredCharacterExpDiffOfCurrentLevel; }
        }

        public uint RequiredCharacterExpOfMaxLevel
        {
            get { return specialFeatureUserCharacterModel.RequiredCharacterExpOfMaxLevel; }
        }

        public uint Luck
        {
            get { return specialFeatureUserCharacterModel.Luck; }
            // Writes through to the wrapped model. There is no local copy to keep in sync, and the
            // same holds for the IsNew, IsEvolved and IsProtected setters.
            set { specialFeatureUserCharacterModel.Luck = value; }
        }

        public IInheritedTraitSlot[] InheritedTraitSlots
        {
            get { return specialFeatureUserCharacterModel.InheritedTraitSlots; }
        }

        public uint LuckLifeBonus
        {
            get { return specialFeatureUserCharacterModel.LuckLifeBonus; }
        }

        public bool IsCharacterOnMaturePhase
        {
            get { return specialFeatureUserCharacterModel.IsCharacterOnMaturePhase; }
        }

        public uint CurrentCharacterTypeID
        {
            get { return specialFeatureUserCharacterModel.CurrentCharacterTypeID; }
        }

        public uint CharacterTypeMaturity
        {
            get { return specialFeatureUserCharacterModel.CharacterTypeMaturity; }
        }

        public IList<uint> MaturedCharacterTypeIDs
        {
            get { return specialFeatureUserCharacterModel.MaturedCharacterTypeIDs; }
        }

        public IList<CharacterTypeModel.MaturedEffectModel> MaturedCharacterTypeEffects
        {
            get { return specialFeatureUserCharacterModel.MaturedCharacterTypeEffects; }
        }

        public bool IsCharacterTypeMatured
        {
            get { return specialFeatureUserCharacterModel.IsCharacterTypeMatured; }
        }

        public CharacterTypeModel CurrentCharacterTypeModel
        {
            get { return specialFeatureUserCharacterModel.CurrentCharacterTypeModel; }
        }

        public CharacterModel CharacterModel
        {
            get { return specialFeatureUserCharacterModel.CharacterModel; }
        }

        public uint CharacterLimitBreakLevel
        {
            get { return specialFeatureUserCharacterModel.CharacterLimitBreakLevel; }
        }

        public uint GetAtkOfLevel(uint level)
        {
            // The per-level stat lookups are forwarded without the effect adjustment. As a result,
            // GetAtkOfLevel(CharacterLevel) can differ from Attack whenever the effect model
            // changes the value.
            return specialFeatureUserCharacterModel.GetAtkOfLevel(level);
        }

        public uint GetDefenseOfLevel(uint level)
        {
            return specialFeatureUserCharacterModel.GetDefenseOfLevel(level);
        }

        public uint GetWisdomOfLevel(uint level)
        {
            return specialFeatureUserCharacterModel.GetWisdomOfLevel(level);
        }

        public uint GetLifeOfLevel(uint level)
        {
            return specialFeatureUserCharacterModel.GetLifeOfLevel(level);
        }

        public uint GetLevelOfExp(uint exp)
        {
            return specialFeatureUserCharacterModel.GetLevelOfExp(exp);
        }

        public uint GetRequiredExpOfLevel(uint level)
        {
            return specialFeatureUserCharacterModel.GetRequiredExpOfLevel(level);
        }

        public uint GetRequiredExpDiffOfLevel(uint level)
        {
            return specialFeatureUserCharacterModel.GetRequiredExpDiffOfLevel(level);
        }

        public CharacterParameterRankModel EnrankValue(uint value)
        {
            // Ranking is done by the wrapped model on the value given. To rank an adjusted stat,
            // pass in, for example, Attack from this wrapper.
            return specialFeatureUserCharacterModel.EnrankValue(value);
        }

        public bool IsAttribute(CharacterAttributeModel.Types type)
        {
            return specialFeatureUserCharacterModel.IsAttribute(type);
        }

        public uint GetLuckLifeBonusOfLuck(uint luck)
        {
            return specialFeatureUserCharacterModel.GetLuckLifeBonusOfLuck(luck);
        }

        public bool IsOnSameLineage(ICharacter character)
        {
            // The lineage comparison runs on the wrapped model, and the given character is passed
            // through as is.
            return specialFeatureUserCharacterModel.IsOnSameLineage(character);
        }

        public uint CharacterID
        {
            get { return specialFeatureUserCharacterModel.CharacterID; }
        }

        public string Name
        {
            get { return specialFeatureUserCharacterModel.Name; }
        }

        public string Kana
        {
            get { return specialFeatureUserCharacterModel.Kana; }
        }

        public string Nickname
        {
            get { return specialFeatureUserCharacterModel.Nickname; }
        }

        public string Description
        {
            get { return specialFeatureUserCharacterModel.Description; }
        }

        public uint AttributeID
        {
            get { return specialFeatureUserCharacterModel.AttributeID; }
        }

        public string AttributeName
        {
            get { return specialFeatureUserCharacterModel.AttributeName; }
        }

        public bool AllowedToBeInDeck
        {
            get { return specialFeatureUserCharacterModel.AllowedToBeInDeck; }
        }

        public uint BelongingTo
        {
            get { return specialFeatureUserCharacterModel.BelongingTo; }
        }

        public uint Rarity
        {
            get { return specialFeatureUserCharacterModel.Rarity; }
        }

        public uint Cost
        {
            get { return specialFeatureUserCharacterModel.Cost; }
        }

        public uint CharacterTypeID
        {
            get { return specialFeatureUserCharacterModel.CharacterTypeID; }
        }

        public float CharacterTypeMaxMaturityCoefficient
        {
            get { return specialFeatureUserCharacterModel.CharacterTypeMaxMaturityCoefficient; }
        }

        public uint CharacterTypeMaturityMax
        {
            get { return specialFeatureUserCharacterModel.CharacterTypeMaturityMax; }
        }

        public uint EnhancementMaturity
        {
            get { return specialFeatureUserCharacterModel.EnhancementMaturity; }
        }

        public uint EnhancementExpBase
        {
            get { return specialFeatureUserCharacterModel.EnhancementExpBase; }
        }

        public uint EnhancementLevelMin
        {
            get { return specialFeatureUserCharacterModel.EnhancementLevelMin; }
        }

        public uint EnhancementLevelMax
        {
            get { return specialFeatureUserCharacterModel.EnhancementLevelMax; }
        }

        public uint EnhancementActiveSkillLevelMin
        {
            get { return specialFeatureUserCharacterModel.EnhancementActiveSkillLevelMin; }
        }

        public uint EnhancementActiveSkillLevelMax
        {
            get { return specialFeatureUserCharacterModel.EnhancementActiveSkillLevelMax; }
        }

        public uint SellPriceMin
        {
            get { return specialFeatureUserCharacterModel.SellPriceMin; }
        }

        public uint SellPriceMax
        {
            get { return specialFeatureUserCharacterModel.SellPriceMax; }
        }

        public uint JobID
        {
            get { return specialFeatureUserCharacterModel.JobID; }
        }

        public string MessageNew
        {
            get { return specialFeatureUserCharacterModel.MessageNew; }
        }

        public string MessageEvolution
        {
            get { return specialFeatureUserCharacterModel.MessageEvolution; }
        }

        public string ClanName
        {
            get { return specialFeatureUserCharacterModel.ClanName; }
        }

        public string BattlePassiveSkillName
        {
            get { return specialFeatureUserCharacterModel.BattlePassiveSkillName; }
        }

        public string BattlePassiveSkillDescription
        {
            get { return specialFeatureUserCharacterModel.BattlePassiveSkillDescription; }
        }

        public string BattlePassiveSkillSummary
        {
            get { return specialFeatureUserCharacterModel.BattlePassiveSkillSummary; }
        }

        public string BattleActiveSkillName
        {
            get { return specialFeatureUserCharacterModel.BattleActiveSkillName; }
        }

        public string BattleSuperSkillName
        {
            get { return specialFeatureUserCharacterModel.BattleSuperSkillName; }
        }

        public uint BattleSkillGaugeMax
        {
            get { return specialFeatureUserCharacterModel.BattleSkillGaugeMax; }
        }

        public uint LuckMin
        {
            get { return specialFeatureUserCharacterModel.LuckMin; }
        }

        public uint LuckMax
        {
            get { return specialFeatureUserCharacterModel.LuckMax; }
        }

        public bool CanMature
        {
            get { return specialFeatureUserCharacterModel.CanMature; }
        }

        public CharacterAttributeModel Attribute
        {
            get { return specialFeatureUserCharacterModel.Attribute; }
        }

        public Curve.CurveBase EnhancementCurve
        {
            get { return specialFeatureUserCharacterModel.EnhancementCurve; }
        }

        public CharacterLevelModel CharacterLevelModel
        {
            get { return specialFeatureUserCharacterModel.CharacterLevelModel; }
        }

        public Clan.ClanModel ClanModel
        {
            get { return specialFeatureUserCharacterModel.ClanModel; }
        }

        public TraitModel TraitModel
        {
            get { return specialFeatureUserCharacterModel.TraitModel; }
        }

        /// <summary>
        /// Created once in the constructor over the wrapped model's resistance object. It is never
        /// replaced afterwards; only its effect model is reassigned.
        /// </summary>
        private OrganizedResistanceModel organizedResistanceModel;

        public IResistance ResistanceModel
        {
            // Returns the wrapper rather than the wrapped model's resistance, so callers see
            // resistance with this object's effect model attached.
            get { return organizedResistanceModel; }
        }

        public BattleActiveSkillModel BattleActiveSkill
        {
            get { return specialFeatureUserCharacterModel.BattleActiveSkill; }
        }

        public BattleActiveSkillModel BattleSuperSkill
        {
            get { return specialFeatureUserCharacterModel.BattleSuperSkill; }
        }

        public CharacterParameterRankModel RankOfAttack
        {
            // Ranks come from the wrapped model and are not passed through ApplyParameterEffect
            // here, unlike the Attack, Defense and Wisdom values.
            get { return specialFeatureUserCharacterModel.RankOfAttack; }
        }

        public CharacterParameterRankModel RankOfDefense
        {
            get { return specialFeatureUserCharacterModel.RankOfDefense; }
        }

        public CharacterParameterRankModel RankOfWisdom
        {
            get { return specialFeatureUserCharacterModel.RankOfWisdom; }
        }

        public CharacterLineageModel LineageModel
        {
            get { return specialFeatureUserCharacterModel.LineageModel; }
        }

        public CharacterTypeModel CharacterTypeModel
        {
            get { return specialFeatureUserCharacterModel.CharacterTypeModel; }
        }

        public bool IsDisposed
        {
            get { return specialFeatureUserCharacterModel.IsDisposed; }
        }

        public long CreatedAt
        {
            get { return specialFeatureUserCharacterModel.CreatedAt; }
        }

        public bool IsNew
        {
            get { return specialFeatureUserCharacterModel.IsNew; }
            // Status flags are stored only on the wrapped model. Setting one here is visible at
            // once through SpecialFeatureUserCharacter.
            set { specialFeatureUserCharacterModel.IsNew = value; }
        }

        public bool IsEvolved
        {
            get { return specialFeatureUserCharacterModel.IsEvolved; }
            set { specialFeatureUserCharacterModel.IsEvolved = value; }
        }

        public bool IsProtected
        {
            get { return specialFeatureUserCharacterModel.IsProtected; }
            set { specialFeatureUserCharacterModel.IsProtected = value; }
        }

        public uint CurrentCharacterTypeMaturityMax
        {
            get { return specialFeatureUserCharacterModel.CurrentCharacterTypeMaturityMax; }
        }

        public bool IsEnhancedFully
        {
            get { return specialFeatureUserCharacterModel.IsEnhancedFully; }
        }

        public bool IsLimitBreakable
        {
            get { return specialFeatureUserCharacterModel.IsLimitBreakable; }
        }

        public uint LastMaturingCharacterTypeID
        {
            get { return specialFeatureUserCharacterModel.LastMaturingCharacterTypeID; }
        }

        public void UpdateCurrentCharacterType()
        {
            // Updates the wrapped model's current type only. The effect application model used
            // here for the adjusted stats stays whatever was last assigned through the property.
            specialFeatureUserCharacterModel.UpdateCurrentCharacterType();
        }

        public void UpdateMaturedCharacterTypeEffects()
        {
            specialFeatureUserCharacterModel.UpdateMaturedCharacterTypeEffects();
        }

        public void UpdateTraitModel()
        {
            specialFeatureUserCharacterModel.UpdateTraitModel();
        }

        public void UpdateResistanceModel()
        {
            // Only the wrapped model is told to update. organizedResistanceModel is not rebuilt
            // here and keeps wrapping the object it received in the constructor.
            specialFeatureUserCharacterModel.UpdateResistanceModel();
        }

        public uint AddLimitBreakExp(uint exp)
        {
            // Limit break progress is applied to the wrapped model and its return value is passed
            // back unchanged.
            return specialFeatureUserCharacterModel.AddLimitBreakExp(exp);
        }

        public uint AddLimitBreakLevel(uint level)
        {
            return specialFeatureUserCharacterModel.AddLimitBreakLevel(level);
        }

        #endregion

        #region IHasSpecialFeature

        public T GetSpecialFeature<T>() where T : class, ISpecialFeature
        {
            // The explicit cast throws InvalidCastException if the wrapped model does not
            // implement IHasSpecialFeature. What is returned when no feature of type T exists is
            // decided by the wrapped model.
            return ((IHasSpecialFeature)specialFeatureUserCharacterModel).GetSpecialFeature<T>();
        }

        public bool HasSpecialFeature<T>() where T : class, ISpecialFeature
        {
            // Same cast and forwarding as GetSpecialFeature, so this and the Get call always
            // answer from the same source.
            return ((IHasSpecialFeature)specialFeatureUserCharacterModel).HasSpecialFeature<T>();
        }

        public T GetSpecialFeatureAcrossContexts<T>() where T : class, ISpecialFeature
        {
            // The across-contexts lookups use the same cast as above, and they ignore nothing
            // here: any context rules belong to the wrapped model.
            return ((IHasSpecialFeature)specialFeatureUserCharacterModel).GetSpecialFeatureAcrossContexts<T>();
        }

        public bool HasSpecialFeatureAcrossContexts<T>() where T : class, ISpecialFeature
        {
            return ((IHasSpecialFeature)specialFeatureUserCharacterModel).HasSpecialFeatureAcrossContexts<T>();
        }

        public void SelectContext(ISpecialFeatureSelector selector)
        {
            // The selected context is stored on the wrapped model. Any later per-context lookup
            // made through either this wrapper or the wrapped object therefore sees the same
            // selection.
            specialFeatureUserCharacterModel.SelectContext(selector);
        }

        public IList<ISpecialFeature> SpecialFeatures
        {
            // The list comes straight from the wrapped model, so callers share it with that model.
            get { return specialFeatureUserCharacterModel.SpecialFeatures; }
        }

        public bool HasAnySpecialFeature
        {
            get { return specialFeatureUserCharacterModel.HasAnySpecialFeature; }
        }

        public bool HasAnySpecialFeatureAcrossContexts
        {
            get { return specialFeatureUserCharacterModel.HasAnySpecialFeatureAcrossContexts; }
        }

        #endregion

        #region IOrganizedSpecialFeatureUserCharacter

        /// <summary>
        /// キャラクター性格効果適用モデルを取得または設定します。
        /// </summary>
        public CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel
        {
            // Also handed to organizedResistanceModel, so the stats and resistance always use the
            // same effect model.
            get { return characterTypeEffectApplicationModel; }
            set
            {
                // The field is updated first, so the adjusted stats use the new value straight
                // after this line.
                characterTypeEffectApplicationModel = value;
                // Keeps the resistance wrapper on the same effect model. Without this line,
                // resistance would go on using the instance given at construction while the stats
                // used the new one.
                organizedResistanceModel.CharacterTypeEffectApplicationModel = value;
            }
        }

        #endregion

        public void ExtraFeatureInitialize(IList<uint?> extraFeatureList = null)
        {
            // Forwarded to UserCharacter rather than to the wrapped model. A null list, which is
            // the default, is passed along unchanged for the callee to handle.
            UserCharacter.ExtraFeatureInitialize(extraFeatureList);
        }

        public void ExtraFeatureBuildByList(System.Action callback = null)
        {
            // The optional callback is passed through untouched. When and whether it is invoked is
            // decided by UserCharacter.
            UserCharacter.ExtraFeatureBuildByList(callback);
        }

        public bool IsExtraFeatureMatch(int matchTypeID)
        {
            // The match check is answered entirely by UserCharacter for the given type ID.
            return UserCharacter.IsExtraFeatureMatch(matchTypeID);
        }

        public void UpdateCharacterBoostModel(List<IUserWarFieldParameterBoostSettingData> userWarFieldParameterBoostSettingData)
        {
            // The boost settings go to UserCharacter. Passing them does not change the effect
            // application model used here for Attack, Defense, Wisdom and Life.
            UserCharacter.UpdateCharacterBoostModel(userWarFieldParameterBoostSettingData);
        }
    }
}
