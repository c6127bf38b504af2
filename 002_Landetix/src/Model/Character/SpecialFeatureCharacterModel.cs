/*
 * Wraps a CharacterModel so it can carry special features per context. Every ICharacter member is
 * forwarded to the wrapped model on each read. The feature members work over a list of
 * ISpecialFeatureContainer objects given at construction. SelectContext makes one container
 * current by handing the whole list to a selector and storing its pick; until then, or when the
 * pick is null, SpecialFeatures is an empty list. The "AcrossContexts" members ignore that pick
 * and scan every container in list order. SpecialFeaturedCharacterBuilder creates these wrappers
 * and selects a context itself only when it is given exactly one event id.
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
using Landetix.Model;
using Landetix.Model.SpecialFeature.Character;

namespace Landetix.Model.Character
{
	/// <summary>
	/// Holds no copies of character data, so values read through it change whenever the wrapped
	/// CharacterModel changes.
	/// </summary>
	public class SpecialFeatureCharacterModel : ICharacter, IHasSpecialFeature
	{
        /// <summary>
        /// The wrapped model; it is set once in the constructor, which rejects null.
        /// </summary>
        private CharacterModel character;
        /// <summary>
        /// Kept as the caller's list reference, not a copy, so containers later added to or removed
        /// from that list are seen by the AcrossContexts members and by later SelectContext calls.
        /// </summary>
        private IList<ISpecialFeatureContainer> specialFeatureContainers;
        /// <summary>
        /// The container chosen by the last SelectContext call; null before the first call, and
        /// null again if a selector returns null.
        /// </summary>
        private ISpecialFeatureContainer currentSpecialFeatureContainer;
        /// <summary>
        /// Fallback that SpecialFeatures returns while no container is selected; it starts empty
        /// and nothing in this class adds to it, so HasAnySpecialFeature is false and
        /// GetSpecialFeature returns null before a context is picked.
        /// </summary>
        private IList<ISpecialFeature> defaultSpecialFeatures = new List<ISpecialFeature>();

        /// <summary>
        /// Both arguments are required; a null in either throws ArgumentNullException before any
        /// field is set. An empty container list is accepted and makes every feature lookup come
        /// back empty, null or false.
        /// </summary>
        public SpecialFeatureCharacterModel(CharacterModel character, IList<ISpecialFeatureContainer> specialFeatureContainers)
        {
            if (character == null)
            {
                throw new ArgumentNullException("userCharacter");
            }
            if (specialFeatureContainers == null)
            {
                throw new ArgumentNullException("specialFeatureContainers");
            }
            
            this.character = character;
            this.specialFeatureContainers = specialFeatureContainers;
        }

        /// <summary>
        /// The members from here down to CharacterTypeModel only forward to the wrapped model, so
        /// their ranges and null behaviour are those of CharacterModel.
        /// </summary>
        public uint CharacterID
        {
            get { return character.CharacterID; }
        }

        public string Name
        {
            get { return character.Name; }
        }

        public string Kana
        {
            get { return character.Kana; }
        }

        public string Nickname
        {
            get { return character.Nickname; }
        }

        public string Description
        {
            get { return character.Description; }
        }

        public uint AttributeID
        {
            get { return character.AttributeID; }
        }

        public string AttributeName
        {
            get { return character.AttributeName; }
        }

        public bool AllowedToBeInDeck
        {
            get { return character.AllowedToBeInDeck; }
        }

        public uint BelongingTo
        {
            get { return character.BelongingTo; }
        }

        public uint Rarity
        {
            get { return character.Rarity; }
        }

        public uint Cost
        {
            get { return character.Cost; }
        }

        public uint CharacterTypeID
        {
            get { return character.CharacterTypeID; }
        }

        public float CharacterTypeMaxMaturityCoefficient
        {
            get { return character.CharacterTypeMaxMaturityCoefficient; }
        }

        public uint CharacterTypeMaturityMax
        {
            get { return character.CharacterTypeMaturityMax; }
        }

        public uint EnhancementMaturity
        {
            get { return character.EnhancementMaturity; }
        }

        public uint EnhancementExpBase
        {
            get { return character.EnhancementExpBase; }
        }

        public uint EnhancementLevelMin
        {
            get { return character.EnhancementLevelMin; }
        }

        public uint EnhancementLevelMax
        {
            get { return character.EnhancementLevelMax; }
        }

        public uint EnhancementActiveSkillLevelMin
        {
            get { return character.EnhancementActiveSkillLevelMin; }
        }

        public uint EnhancementActiveSkillLevelMax
        {
            get { return character.EnhancementActiveSkillLevelMax; }
        }

        public uint SellPriceMin
        {
            get { return character.SellPriceMin; }
        }

        public uint SellPriceMax
        {
            get { return character.SellPriceMax; }
        }

        public uint JobID
        {
            get { return character.JobID; }
        }

        public string MessageNew
        {
            get { return character.MessageNew; }
        }

        public string MessageEvolution
        {
            get { return character.MessageEvolution; }
        }

        public string ClanName
        {
            get { return character.ClanName; }
        }

        public string BattlePassiveSkillName
        {
            get { return character.BattlePassiveSkillName; }
        }

        public string BattlePassiveSkillDescription
        {
            get { return character.BattlePassiveSkillDescription; }
        }

        public string BattlePassiveSkillSummary
        {
            get { return character.BattlePassiveSkillSummary; }
        }

        public string BattleActiveSkillName
        {
            get { return character.BattleActiveSkillName; }
        }

        public string BattleSuperSkillName
        {
            get { return character.BattleSuperSkillName; }
        }

        public uint BattleSkillGaugeMax
        {
            get { return character.BattleSkillGaugeMax; }
        }

        public uint LuckMin
        {
            get { return character.LuckMin; }
        }

        public uint LuckMax
        {
            get { return character.LuckMax; }
        }

        public bool CanMature
        {
            get { return character.CanMature; }
        }

        public CharacterAttributeModel Attribute
        {
            get { return character.Attribute; }
        }

        public CurveBase EnhancementCurve
        {
            get { return character.EnhancementCurve; }
        }

        public CharacterLevelModel CharacterLevelModel
        {
            get { return character.CharacterLevelModel; }
        }

        public ClanModel ClanModel
        {
            get { return character.ClanModel; }
        }

        public TraitModel TraitModel
        {
            get { return character.TraitModel; }
        }

        public IResistance ResistanceModel
        {
            get { return character.ResistanceModel; }
        }

        public BattleActiveSkillModel BattleActiveSkill
        {
            get { return character.BattleActiveSkill; }
        }

        public BattleActiveSkillModel BattleSuperSkill
        {
            get { return character.BattleSuperSkill; }
        }

        public CharacterParameterRankModel RankOfAttack
        {
            get { return character.RankOfAttack; }
        }

        public CharacterParameterRankModel RankOfDefense
        {
            get { return character.RankOfDefense; }
        }

        public CharacterParameterRankModel RankOfWisdom
        {
            get { return character.RankOfWisdom; }
        }

        public CharacterLineageModel LineageModel
        {
            get { return character.LineageModel; }
        }

        public CharacterTypeModel CharacterTypeModel
        {
            get { return character.CharacterTypeModel; }
        }

        /// <summary>
        /// Features of the current context only: whatever list the selected container exposes, or
        /// the default list itself when nothing is selected.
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
            // True when the current context holds at least one feature; with no context selected
            // the default list has Count 0, so this is false.
            get { return 1 <= this.SpecialFeatures.Count; }
        }

        /// <summary>
        /// Ignores the current selection and returns true at the first container, in list order,
        /// that has at least one feature; false for an empty container list or when every container
        /// is empty.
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
        /// This helper and the level, exp, rank and lineage helpers below pass straight to the
        /// wrapped model and do not depend on the selected context.
        /// </summary>
        public uint GetAtkOfLevel(uint level)
        {
            return character.GetAtkOfLevel(level);
        }

        public uint GetDefenseOfLevel(uint level)
        {
            return character.GetDefenseOfLevel(level);
        }

        public uint GetWisdomOfLevel(uint level)
        {
            return character.GetWisdomOfLevel(level);
        }

        public uint GetLifeOfLevel(uint level)
        {
            return character.GetLifeOfLevel(level);
        }

        public uint GetLevelOfExp(uint exp)
        {
            return character.GetLevelOfExp(exp);
        }

        public uint GetRequiredExpOfLevel(uint level)
        {
            return character.GetRequiredExpOfLevel(level);
        }

        public uint GetRequiredExpDiffOfLevel(uint level)
        {
            return character.GetRequiredExpDiffOfLevel(level);
        }

        public CharacterParameterRankModel EnrankValue(uint value)
        {
            return character.EnrankValue(value);
        }

        public bool IsAttribute(CharacterAttributeModel.Types type)
        {
            return character.IsAttribute(type);
        }

        public uint GetLuckLifeBonusOfLuck(uint luck)
        {
            return character.GetLuckLifeBonusOfLuck(luck);
        }

        public bool IsOnSameLineage(ICharacter character)
        {
            return this.character.IsOnSameLineage(character);
        }

        /// <summary>
        /// Scans only the current context, in list order, and returns the first feature that passes
        /// `is T`; a feature whose type derives from T or implements T therefore also matches.
        /// Returns null when nothing matches or no context is selected.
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
        /// Built on GetSpecialFeature, so it has the same scope (the current context only) and the
        /// same first-match rule.
        /// </summary>
        public bool HasSpecialFeature<T>() where T : class,ISpecialFeature
        {
            return this.GetSpecialFeature<T>() != null;
        }

        /// <summary>
        /// Walks the containers in list order, and each container's features in order, and returns
        /// the first T found. Example: if the containers for events A and then B both hold a T, the
        /// one from A is returned, whichever context is selected.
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
        /// Replaces the current context with the selector's choice from the full container list;
        /// each call overwrites the previous pick, and the selector is not kept.
        /// </summary>
        public void SelectContext(ISpecialFeatureSelector selector)
        {
            this.currentSpecialFeatureContainer = selector.SelectContainer(this.specialFeatureContainers);
        }
    }
}
