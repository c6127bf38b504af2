/*
 * Presents a special-feature user character as an ICharacterStatusViewModel for status display.
 * Most properties read straight through to the wrapped character. Level, life, attack, wisdom and
 * defense instead go through a LevelMaxModel feature when the character has one in any context.
 * The attack, defense and wisdom rank IDs are derived from those adjusted values. The trait and
 * resistance lists are fixed at construction, and the gain-related members are constant.
 */
using System;


using System.Collections.Generic;














using Landetix.Model.Character.CharacterType;








using Landetix.Model.Character.Trait;








using Landetix.Model.SpecialFeature.Character;







using UnityEngine;

namespace Landetix.Model.Character
{
public class SpecialFeatureUserCharacterStatusViewModel : ICharacterStatusViewModel
{
    #region Current properties
    public byte? UnitID{ get; set; }
    /// <summary>
    /// The setter replaces the wrapped character, so every read-through property reports the new
    /// character's values from then on.
    /// </summary>
    public ISpecialFeatureUserCharacter SpecialFeatureUserCharacter{
        get{ return specialFeatureUserCharacter; }
        set{ 
            specialFeatureUserCharacter = value;
        }

    }

    #endregion

    #region Former properties
    /// <summary>
    /// Plain settable values; nothing in this class reads them.
    /// </summary>
    public uint? FormerLife{ get; set; }
    public uint? FormerAttack{ get; set; }
    public uint? FormerWisdom{ get; set; }
    public uint? FormerDefense{ get; set; }
    public uint? FormerLuck{ get; set; }

    #endregion
    
    private ISpecialFeatureUserCharacter specialFeatureUserCharacter;
    #region implemented abstract members of CharacterStatusViewModel
    public uint CharacterID {
        get {
            return specialFeatureUserCharacter.CharacterID;
        }
    }
    public uint CharacterAttributeID {
        get {
            return specialFeatureUserCharacter.AttributeID;
        }
    }
    public uint CharacterBelongingTo {
        get {
            return specialFeatureUserCharacter.BelongingTo;
        }
    }
    public uint CharacterRarity {
        get {
            return specialFeatureUserCharacter.Rarity;
        }
    }
    public string CharacterName {
        get {
            return specialFeatureUserCharacter.Name;
        }
    }
    public string CharacterNickname {
        get {
            return specialFeatureUserCharacter.Nickname;
        }
    }
    /// <summary>
    /// When a LevelMaxModel feature is present in any of the character's feature contexts, the
    /// level shown is the one that feature computes for this character. Otherwise it is the stored
    /// character level.
    /// </summary>
    public uint CharacterCurrentLevel {
        get {
            if( specialFeatureUserCharacter.HasSpecialFeatureAcrossContexts
                <LevelMaxModel>()
                )
            {
                return specialFeatureUserCharacter
                    .GetSpecialFeatureAcrossContexts<LevelMaxModel>()
                    .AffectedCharacterLevel(specialFeatureUserCharacter);
            }
            
            return specialFeatureUserCharacter.CharacterLevel;
        }
    }
    public uint CharacterMaxLevel {
        get {
            return specialFeatureUserCharacter.CharacterMaxLevel;
        }
    }
    public uint CharacterTypeMaturityMax {
        get {
            return specialFeatureUserCharacter.CurrentCharacterTypeMaturityMax;
        }
    }
    public uint CharacterTypeMaturity {
        get {
            return specialFeatureUserCharacter.CharacterTypeMaturity;
        }
    }
    public bool IsCharacterOnMaturePhase {
        get {
            return specialFeatureUserCharacter.IsCharacterOnMaturePhase;
        }
    }
    public uint CharacterLife {
        get {
            if( specialFeatureUserCharacter.HasSpecialFeatureAcrossContexts
                <LevelMaxModel>()
                )
            {
                // Same LevelMaxModel override as the level, called with a null second argument.
                // The attack, wisdom and defense getters below follow the same pattern.
                return specialFeatureUserCharacter
                    .GetSpecialFeatureAcrossContexts<LevelMaxModel>()
                    .AffectedCharacterLife
                        (specialFeatureUserCharacter, null);
            }
            
            return specialFeatureUserCharacter.Life;
        }
    }

    public uint CharacterAttack {
        get {
            if( specialFeatureUserCharacter.HasSpecialFeatureAcrossContexts
                <LevelMaxModel>()
                )
            {
                return specialFeatureUserCharacter
                    .GetSpecialFeatureAcrossContexts<LevelMaxModel>()
                    .AffectedCharacterAttack(specialFeatureUserCharacter, null);
            }
            
            return specialFeatureUserCharacter.Attack;
        }
    }
    public uint CharacterWisdom {
        get {
            if( specialFeatureUserCharacter.HasSpecialFeatureAcrossContexts
                <LevelMaxModel>()
                )
            {
                return specialFeatureUserCharacter
                    .GetSpecialFeatureAcrossContexts<LevelMaxModel>()
                    .AffectedCharacterWisdom(specialFeatureUserCharacter, null);
            }
            
            return specialFeatureUserCharacter.Wisdom;
        }
    }
    public uint CharacterDefense {
        get {
            if( specialFeatureUserCharacter.HasSpecialFeatureAcrossContexts
                <LevelMaxModel>()
                )
            {
                return specialFeatureUserCharacter
                    .GetSpecialFeatureAcrossContexts<LevelMaxModel>()
                    .AffectedCharacterDefense(specialFeatureUserCharacter, null);
            }
            
            return specialFeatureUserCharacter.Defense;
        }
    }
    public uint CharacterMaxLuck {
        get {
            return specialFeatureUserCharacter.LuckMax;
        }
    }
    public uint CharacterLuck {
        get {
            return specialFeatureUserCharacter.Luck;
        }
    }
    public CharacterTypeModel CharacterTypeModel{
        get{
            return specialFeatureUserCharacter.CurrentCharacterTypeModel;
        }
    }
    /// <summary>
    /// The rank is computed from CharacterAttack, so a LevelMaxModel override changes the rank as
    /// well as the shown value. The defense and wisdom ranks below work the same way.
    /// </summary>
    public uint CharacterAttackRankID {
        get {
            return SpecialFeatureUserCharacter.EnrankValue(CharacterAttack).ID;
        }
    }
    public uint CharacterDefenseRankID {
        get {
            return SpecialFeatureUserCharacter.EnrankValue(CharacterDefense).ID;
        }
    }
    public uint CharacterWisdomRankID {
        get {
            return SpecialFeatureUserCharacter.EnrankValue(CharacterWisdom).ID;
        }
    }
    public uint CharacterExpDiffForCurrentLevel {
        get {
            return specialFeatureUserCharacter.RequiredCharacterExpDiffOfCurrentLevel;
        }
    }
    public uint CharacterExpForCurrentLevel {
        get {
            return specialFeatureUserCharacter.CharacterExpOfCurrentLevel;
        }
    }
    public string BattleSkillName {
        get {
            return SpecialFeatureUserCharacter.BattleActiveSkillName;
        }
    }
    public IList<Landetix.Model.Character.Trait.ITraitViewModel> InnateTraitViewModels {
        get; 
        private set;
    }
    public IList<Landetix.Model.Character.Trait.ITraitViewModel> InheritedTraitViewModels {
        get; 
        private set;
    }
    public IList<Landetix.Model.Character.Trait.IResistanceViewModel> ResistanceViewModels {
        get; 
        private set;
    }

    /// <summary>
    /// These four members are constant. No experience, maturity or max level is reported as added,
    /// and no inherited trait slot as newly opened.
    /// </summary>
    public uint ExpAdded {
        get { return 0; }
    }

    public uint MaturityAdded {
        get { return 0; }
    }
    
    public uint MaxLevelAdded {
        get { return 0; }
    }
    
    public bool IsInheritedTraitSlotOpened {
        get { return false; }
    }

    public BaseCharacterCharacterTypeViewType BaseCharacterCharacterTypeViewType {
        get; 
        private set;
    }

    #endregion

    #region Events
    /// <summary>
    /// Starts with an empty handler, so OnCharacterTypeTapped can raise the event without a null
    /// check even when nothing has subscribed.
    /// </summary>
    public event Action<ICharacterTypeViewModel> CharacterTypeTapped =
            (_)=>{};
    
    public void OnCharacterTypeTapped(ICharacterTypeViewModel characterTypeViewModel)
    {
        CharacterTypeTapped(characterTypeViewModel);
    }
    #endregion
    
    /// <summary>
    /// Stores the character and the three view-model lists as given, and fixes the character type
    /// view type to Simple; nothing else in the class sets it.
    /// </summary>
    public SpecialFeatureUserCharacterStatusViewModel(ISpecialFeatureUserCharacter userCharacter, 
                                           IList<ITraitViewModel> innateTraitViewModels, 
                                           IList<ITraitViewModel> inheritedTraitViewModels, 
                                           IList<IResistanceViewModel> resistanceViewModels)
    {
        specialFeatureUserCharacter = userCharacter;
        InnateTraitViewModels = innateTraitViewModels;
        InheritedTraitViewModels = inheritedTraitViewModels;
        ResistanceViewModels = resistanceViewModels;
        this.BaseCharacterCharacterTypeViewType
            = BaseCharacterCharacterTypeViewType.Simple;
    }
}
}
