/*
 * Wraps a UserCharacterModel so it can carry special features per context, in the same way
 * SpecialFeatureCharacterModel does for a CharacterModel. Reads, setters and mutating calls such
 * as AddExp, AddLuck or UpdateTraitModel all go straight to the wrapped instance. The feature
 * members work over containers given at construction. SelectContext stores one container chosen by
 * a selector, and SpecialFeatures reads that container or, with none chosen, an empty list.
 * Nothing is cached, so a change made through this wrapper, through UserCharacter or through
 * another reference to the same UserCharacterModel is seen on the next read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Landetix.Model.SpecialFeature;
using Landetix.Model.Character.Trait;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Clan;
using Landetix.Model.Curve;
using Landetix.Model.Character;
using Landetix.Dao.PlayerData;


namespace Landetix.Model.Character
{
	/// <summary>
	/// The only state of its own is the container list and the selected container, so two wrappers
	/// over one UserCharacterModel share all character data but can have different selected
	/// contexts.
	/// </summary>
	public class SpecialFeatureUserCharacterModel : ISpecialFeatureUserCharacter
	{
        /// <summary>
        /// The wrapped instance; it is never null after construction and is also handed out
        /// unwrapped through UserCharacter.
        /// </summary>
        private UserCharacterModel userCharacter;
        /// <summary>
        /// Stored as the caller's list reference, so later changes to that list are seen by the
        /// AcrossContexts lookups and by SelectContext.
        /// </summary>
        private IList<ISpecialFeatureContainer> specialFeatureContainers;
        /// <summary>
        /// Set only by SelectContext; null until the first call, or when a selector returns null.
        /// </summary>
        private ISpecialFeatureContainer currentSpecialFeatureContainer;
        /// <summary>
        /// Empty fallback for SpecialFeatures while no context is selected; nothing in this class
        /// adds to it.
        /// </summary>
        private IList<ISpecialFeature> defaultSpecialFeatures = new List<ISpecialFeature>();

        /// <summary>
        /// Rejects a null instance or a null container list with ArgumentNullException. An empty
        /// list is allowed and leaves every feature lookup empty, null or false.
        /// </summary>
        public SpecialFeatureUserCharacterModel(UserCharacterModel userCharacter, IList<ISpecialFeatureContainer> specialFeatureContainers)
        {
            if (userCharacter == null)
            {
                throw new ArgumentNullException("userCharacter");
            }
            if (specialFeatureContainers == null)
            {
                throw new ArgumentNullException("specialFeatureContainers");
            }
            
            this.userCharacter = userCharacter;
            this.specialFeatureContainers = specialFeatureContainers;
        }

        /// <summary>
        /// Hands out the wrapped instance itself, so calls made on it change the same data this
        /// wrapper reads but go around the special-feature members.
        /// </summary>
        public IUserCharacter UserCharacter
        {
            get { return this.userCharacter; }
        }

        /// <summary>
        /// From here on the members forward to the wrapped instance on every call, so values such
        /// as Attack or CharacterLevel always match its current state, and their rules are those of
        /// UserCharacterModel.
        /// </summary>
        public uint CharacterID
        {
            get { return userCharacter.CharacterID; }
        }

        public string Name
        {
            get { return userCharacter.Name; }
        }

        public string Kana
        {
            get { return userCharacter.Kana; }
        }

        public string Nickname
        {
            get { return userCharacter.Nickname; }
        }

        public string Description
        {
            get { return userCharacter.Description; }
        }

        public uint AttributeID
        {
            get { return userCharacter.AttributeID; }
        }

        public string AttributeName
        {
            get { return userCharacter.AttributeName; }
        }

        public bool AllowedToBeInDeck
        {
            get { return userCharacter.AllowedToBeInDeck; }
        }

        public uint BelongingTo
        {
            get { return userCharacter.BelongingTo; }
        }

        public uint Rarity
        {
            get { return userCharacter.Rarity; }
        }

        public uint Cost
        {
            get { return userCharacter.Cost; }
        }

        public uint CharacterTypeID
        {
            get { return userCharacter.CharacterTypeID; }
        }

        public float CharacterTypeMaxMaturityCoefficient
        {
            get { return userCharacter.CharacterTypeMaxMaturityCoefficient; }
        }

        public uint CharacterTypeMaturityMax
        {
            get { return userCharacter.CharacterTypeMaturityMax; }
        }

        public uint EnhancementMaturity
        {
            get { return userCharacter.EnhancementMaturity; }
        }

        public uint EnhancementExpBase
        {
            get { return userCharacter.EnhancementExpBase; }
        }

        public uint EnhancementLevelMin
        {
            get { return userCharacter.EnhancementLevelMin; }
        }

        public uint EnhancementLevelMax
        {
            get { return userCharacter.EnhancementLevelMax; }
        }

        public uint EnhancementActiveSkillLevelMin
        {
            get { return userCharacter.EnhancementActiveSkillLevelMin; }
        }

        public uint EnhancementActiveSkillLevelMax
        {
            get { return userCharacter.EnhancementActiveSkillLevelMax; }
        }

        public uint SellPriceMin
        {
            get { return userCharacter.SellPriceMin; }
        }

        public uint SellPriceMax
        {
            get { return userCharacter.SellPriceMax; }
        }

        public uint JobID
        {
            get { return userCharacter.JobID; }
        }

        public string MessageNew
        {
            get { return userCharacter.MessageNew; }
        }

        public string MessageEvolution
        {
            get { return userCharacter.MessageEvolution; }
        }

        public string ClanName
        {
            get { return userCharacter.ClanName; }
        }

        public string BattlePassiveSkillName
        {
            get { return userCharacter.BattlePassiveSkillName; }
        }

        public string BattlePassiveSkillDescription
        {
            get { return userCharacter.BattlePassiveSkillDescription; }
        }

        public string BattlePassiveSkillSummary
        {
            get { return userCharacter.BattlePassiveSkillSummary; }
        }

        public string BattleActiveSkillName
        {
            get { return userCharacter.BattleActiveSkillName; }
        }

        public string BattleSuperSkillName
        {
            get { return userCharacter.BattleSuperSkillName; }
        }

        public uint BattleSkillGaugeMax
        {
            get { return userCharacter.BattleSkillGaugeMax; }
        }

        public uint LuckMin
        {
            get { return userCharacter.LuckMin; }
        }

        public uint LuckMax
        {
            get { return userCharacter.LuckMax; }
        }

        public bool CanMature
        {
            get { return userCharacter.CanMature; }
        }

        public CharacterAttributeModel Attribute
        {
            get { return userCharacter.Attribute; }
        }

        public CurveBase EnhancementCurve
        {
            get { return userCharacter.EnhancementCurve; }
        }

        public CharacterLevelModel CharacterLevelModel
        {
            get { return userCharacter.CharacterLevelModel; }
        }

        public ClanModel ClanModel
        {
            get { return userCharacter.ClanModel; }
        }

        public TraitModel TraitModel
        {
            get { return userCharacter.TraitModel; }
        }

        public IResistance ResistanceModel
        {
            get { return userCharacter.ResistanceModel; }
        }

        public BattleActiveSkillModel BattleActiveSkill
        {
            get { return userCharacter.BattleActiveSkill; }
        }

        public BattleActiveSkillModel BattleSuperSkill
        {
            get { return userCharacter.BattleSuperSkill; }
        }

        public CharacterParameterRankModel RankOfAttack
        {
            get { return userCharacter.RankOfAttack; }
        }

        public CharacterParameterRankModel RankOfDefense
        {
            get { return userCharacter.RankOfDefense; }
        }

        public CharacterParameterRankModel RankOfWisdom
        {
            get { return userCharacter.RankOfWisdom; }
        }

        public CharacterLineageModel LineageModel
        {
            get { return userCharacter.LineageModel; }
        }

        public CharacterTypeModel CharacterTypeModel
        {
            get { return userCharacter.CharacterTypeModel; }
        }

        /// <summary>
        /// Returns the wrapped instance's own CharacterModel without wrapping it again, so this
        /// wrapper's selected context does not travel with it.
        /// </summary>
        public CharacterModel CharacterModel
        {
            get { return userCharacter.CharacterModel; }
        }

        public uint InstanceID
        {
            get { return userCharacter.InstanceID; }
        }

        public uint ActiveSkillLevel
        {
            get { return userCharacter.ActiveSkillLevel; }
        }

        public uint Attack
        {
            get { return userCharacter.Attack; }
        }

        public uint Defense
        {
            get { return userCharacter.Defense; }
        }

        public uint Wisdom
        {
            get { return userCharacter.Wisdom; }
        }

        public uint Life
        {
            get { return userCharacter.Life; }
        }

        public uint CharacterLevel
        {
            get { return userCharacter.CharacterLevel; }
        }

        public uint CharacterMaxLevel
        {
            get { return userCharacter.CharacterMaxLevel; }
        }

        public uint ActiveSkillMaxLevel
        {
            get { return userCharacter.ActiveSkillMaxLevel; }
        }

        public uint CharacterExp
        {
            get { return userCharacter.CharacterExp; }
        }

        public uint CharacterExpOfCurrentLevel
        {
            get { return userCharacter.CharacterExpOfCurrentLevel; }
        }

        public bool IsCharacterAtMaxLevel
        {
            get { return userCharacter.IsCharacterAtMaxLevel; }
        }

        public bool IsCharacterAtEnhancementLevelMax
        {
            get { return userCharacter.IsCharacterAtEnhancementLevelMax; }
        }

        public bool IsActiveSkillAtMaxLevel
        {
            get { return userCharacter.IsActiveSkillAtMaxLevel; }
        }

        public uint RequiredCharacterExpOfCurrentLevel
        {
            get { return userCharacter.RequiredCharacterExpOfCurrentLevel; }
        }

        public uint RequiredCharacterExpDiffOfCurrentLevel
        {
            get { return userCharacter.RequiredCharacterExpDiffOfCurrentLevel; }
        }

        public uint RequiredCharacterExpOfMaxLevel
        {
            get { return userCharacter.RequiredCharacterExpOfMaxLevel; }
        }

        /// <summary>
        /// The setter does no checking of its own and passes the value to the wrapped instance as
        /// is; LuckLifeBonus and any other holder of the same UserCharacterModel see it on the next
        /// read.
        /// </summary>
        public uint Luck
        {
            get
            {
                return this.userCharacter.Luck;
            }
            set
            {
                this.userCharacter.Luck = value;
            }
        }

        public IInheritedTraitSlot[] InheritedTraitSlots
        {
            get { return userCharacter.InheritedTraitSlots; }
        }

        /// <summary>
        /// Derived on each read from the current Luck through the forwarding members, so it equals
        /// the wrapped instance's GetLuckLifeBonusOfLuck applied to its own Luck. Example: after
        /// Luck is set to 5, this returns GetLuckLifeBonusOfLuck(5).
        /// </summary>
        public uint LuckLifeBonus
        {
            get { return this.GetLuckLifeBonusOfLuck(this.Luck); }
        }

        /// <summary>
        /// Read through the UserCharacter property rather than the field; both are the same wrapped
        /// instance, so the result is identical.
        /// </summary>
        public bool IsCharacterOnMaturePhase
        {
            get { return this.UserCharacter.IsCharacterOnMaturePhase; }
        }

        public uint CurrentCharacterTypeID
        {
            get { return userCharacter.CurrentCharacterTypeID; }
        }

        public uint CharacterTypeMaturity
        {
            get { return userCharacter.CharacterTypeMaturity; }
        }

        public IList<uint> MaturedCharacterTypeIDs
        {
            get { return userCharacter.MaturedCharacterTypeIDs; }
        }

        public IList<CharacterTypeModel.MaturedEffectModel> MaturedCharacterTypeEffects
        {
            get { return userCharacter.MaturedCharacterTypeEffects; }
        }

        public bool IsCharacterTypeMatured
        {
            get { return userCharacter.IsCharacterTypeMatured; }
        }

        public CharacterTypeModel CurrentCharacterTypeModel
        {
            get { return userCharacter.CurrentCharacterTypeModel; }
        }

        public uint CharacterLimitBreakLevel
        {
            get { return userCharacter.CharacterLimitBreakLevel; }
        }

        public bool IsDisposed
        {
            get { return userCharacter.IsDisposed; }
        }

        public long CreatedAt
        {
            get { return userCharacter.CreatedAt; }
        }

        /// <summary>
        /// The IsNew, IsEvolved and IsProtected setters write through to the wrapped instance, so a
        /// flag changed here changes for every holder of that UserCharacterModel.
        /// </summary>
        public bool IsNew
        {
            get { return userCharacter.IsNew; }
            set { userCharacter.IsNew = value; }
        }

        public bool IsEvolved
        {
            get { return userCharacter.IsEvolved; }
            set { userCharacter.IsEvolved = value; }
        }

        public bool IsProtected
        {
            get { return userCharacter.IsProtected; }
            set { userCharacter.IsProtected = value; }
        }

        public uint CurrentCharacterTypeMaturityMax
        {
            get { return userCharacter.CurrentCharacterTypeMaturityMax; }
        }

        public bool IsEnhancedFully
        {
            get { return userCharacter.IsEnhancedFully; }
        }

        public bool IsLimitBreakable
        {
            get { return userCharacter.IsLimitBreakable; }
        }

        public uint LastMaturingCharacterTypeID
        {
            get { return userCharacter.LastMaturingCharacterTypeID; }
        }

        /// <summary>
        /// The Update methods rebuild state inside the wrapped instance only; the special-feature
        /// containers and the selected context are left untouched.
        /// </summary>
        public void UpdateCurrentCharacterType()
        {
            userCharacter.UpdateCurrentCharacterType();
        }

        public void UpdateMaturedCharacterTypeEffects()
        {
            userCharacter.UpdateMaturedCharacterTypeEffects();
        }

        public void UpdateTraitModel()
        {
            userCharacter.UpdateTraitModel();
        }

        public void UpdateResistanceModel()
        {
            userCharacter.UpdateResistanceModel();
        }

        /// <summary>
        /// AddLimitBreakExp and AddLimitBreakLevel change the wrapped instance and pass its uint
        /// result back unchanged.
        /// </summary>
        public uint AddLimitBreakExp(uint exp)
        {
            return userCharacter.AddLimitBreakExp(exp);
        }

        public uint AddLimitBreakLevel(uint level)
        {
            return userCharacter.AddLimitBreakLevel(level);
        }

        /// <summary>
        /// The current context's features, or the empty default list when SelectContext has not
        /// been called or its selector returned null.
        /// </summary>
        public IList<ISpecialFeature> SpecialFeatures
        {
            get
            {
                return currentSpecialFeatureContainer == null ? this.defaultSpecialFeatures : this.currentSpecialFeatureContainer.SpecialFeatures;
            }
        }

        public bool HasAnySpecialFeature
        {
            // False whenever no context is selected, because the default list has Count 0.
            get { return 1 <= this.SpecialFeatures.Count; }
        }

        /// <summary>
        /// Checks every container in list order, regardless of the current selection, and stops at
        /// the first non-empty one; false for an empty container list.
        /// </summary>
        public bool HasAnySpecialFeatureAcrossContexts
        {
            get
            {
                foreach (ISpecialFeatureContainer specialFeatureContainer in specialFeatureContainers)
                {
                    if (1 <= specialFeatureContainer.SpecialFeatures.Count)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The level, exp, rank, attribute and lineage helpers forward unchanged and do not depend
        /// on the selected context.
        /// </summary>
        public uint GetAtkOfLevel(uint level)
        {
            return userCharacter.GetAtkOfLevel(level);
        }

        public uint GetDefenseOfLevel(uint level)
        {
            return userCharacter.GetDefenseOfLevel(level);
        }

        public uint GetWisdomOfLevel(uint level)
        {
            return userCharacter.GetWisdomOfLevel(level);
        }

        public uint GetLifeOfLevel(uint level)
        {
            return userCharacter.GetLifeOfLevel(level);
        }

        public uint GetLevelOfExp(uint exp)
        {
            return userCharacter.GetLevelOfExp(exp);
        }

        public uint GetRequiredExpOfLevel(uint level)
        {
            return userCharacter.GetRequiredExpOfLevel(level);
        }

        public uint GetRequiredExpDiffOfLevel(uint level)
        {
            return userCharacter.GetRequiredExpDiffOfLevel(level);
        }

        public CharacterParameterRankModel EnrankValue(uint value)
        {
            return userCharacter.EnrankValue(value);
        }

        public bool IsAttribute(CharacterAttributeModel.Types type)
        {
            return userCharacter.IsAttribute(type);
        }

        public uint GetLuckLifeBonusOfLuck(uint luck)
        {
            return userCharacter.GetLuckLifeBonusOfLuck(luck);
        }

        public bool IsOnSameLineage(ICharacter character)
        {
            return this.userCharacter.IsOnSameLineage(character);
        }

        /// <summary>
        /// AddExp, AddActiveSkillLevel, AddLuck and AddCharacterTypeMaturity mutate the wrapped
        /// instance. Reads here such as CharacterLevel, Luck or LuckLifeBonus reflect the change on
        /// their next call, because nothing is cached.
        /// </summary>
        public uint AddExp(uint exp)
        {
            return this.userCharacter.AddExp(exp);
        }

        public uint AddActiveSkillLevel(uint level)
        {
            return this.userCharacter.AddActiveSkillLevel(level);
        }

        public uint AddLuck(uint luck)
        {
            return this.userCharacter.AddLuck(luck);
        }

        /// <summary>
        /// Returns exactly what the wrapped instance returns; whether that dictionary is shared or
        /// newly built is decided there.
        /// </summary>
        public IDictionary<uint, uint> GetInheritedTraits()
        {
            return this.userCharacter.GetInheritedTraits();
        }

        public IInheritedTraitSlot GetInheritedTraitSlotByID(uint id)
        {
            return this.userCharacter.GetInheritedTraitSlotByID(id);
        }

        public uint AddCharacterTypeMaturity(uint maturity)
        {
            return this.userCharacter.AddCharacterTypeMaturity(maturity);
        }

        public uint GetCharacterTypeEffect(CharacterModel.Properties property)
        {
            return this.userCharacter.GetCharacterTypeEffect(property);
        }

        /// <summary>
        /// Returns the first feature in the current context that passes `is T`, so derived or
        /// implementing types also match. Returns null when nothing matches or no context is
        /// selected.
        /// </summary>
        public T GetSpecialFeature<T>() where T : class,ISpecialFeature
        {
            foreach (ISpecialFeature specialFeature in this.SpecialFeatures)
            {
                if (specialFeature is T)
                {
                    return (T)specialFeature;
                }
            }
            return null;
        }

        /// <summary>
        /// Same scope and first-match rule as GetSpecialFeature, reduced to a bool.
        /// </summary>
        public bool HasSpecialFeature<T>() where T : class,ISpecialFeature
        {
            return this.GetSpecialFeature<T>() != null;
        }

        /// <summary>
        /// Ignores the selection and walks the containers, then each container's features, in list
        /// order; it returns the first T, so an earlier container wins over a later one that holds
        /// the same feature type.
        /// </summary>
        public T GetSpecialFeatureAcrossContexts<T>() where T : class,ISpecialFeature
        {
            foreach (ISpecialFeatureContainer specialFeatureContainer in specialFeatureContainers)
            {
                foreach (ISpecialFeature specialFeature in specialFeatureContainer.SpecialFeatures)
                {
                    if (specialFeature is T)
                    {
                        return (T)specialFeature;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Can be true while HasSpecialFeature&lt;T&gt;() is false, when only an unselected
        /// container holds a T.
        /// </summary>
        public bool HasSpecialFeatureAcrossContexts<T>() where T : class,ISpecialFeature
        {
            return this.GetSpecialFeatureAcrossContexts<T>() != null;
        }
        /// <summary>
        /// Overwrites the current context with the selector's pick from the full container list;
        /// calling it again with another selector switches context without rebuilding anything.
        /// </summary>
        public void SelectContext(ISpecialFeatureSelector selector)
        {
            this.currentSpecialFeatureContainer = selector.SelectContainer(this.specialFeatureContainers);
        }

        /// <summary>
        /// A null list is forwarded as null; what the default means is left to the wrapped
        /// instance.
        /// </summary>
        public void ExtraFeatureInitialize(IList<uint?> extraFeatureList = null)
        {
            this.userCharacter.ExtraFeatureInitialize(extraFeatureList);
        }

        /// <summary>
        /// The optional callback is passed on as given, null included; when it runs is decided by
        /// the wrapped instance.
        /// </summary>
        public void ExtraFeatureBuildByList(Action callback = null)
        {
            this.userCharacter.ExtraFeatureBuildByList(callback);
        }

        /// <summary>
        /// The answer comes wholly from the wrapped instance; special features play no part in it.
        /// </summary>
        public bool IsExtraFeatureMatch(int matchTypeID)
        {
            return this.userCharacter.IsExtraFeatureMatch(matchTypeID);
        }

        /// <summary>
        /// Forwards the caller's list itself to the wrapped instance; this wrapper keeps nothing
        /// from it.
        /// </summary>
        public void UpdateCharacterBoostModel(List<IUserWarFieldParameterBoostSettingData> userWarFieldParameterBoostSettingData)
        {
            this.userCharacter.UpdateCharacterBoostModel(userWarFieldParameterBoostSettingData);
        }
    }
}
