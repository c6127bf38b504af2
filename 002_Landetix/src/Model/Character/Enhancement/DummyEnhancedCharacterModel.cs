namespace Landetix.Model.Character.Enhancement
{
  using System.Collections.Generic;

  using Landetix.Model.Character.CharacterType;
  using Landetix.Model.Character.Trait;
  using Landetix.Model.Clan;
  using Landetix.Model.Curve;

  /// <summary>
  /// Preview of a character after enhancement: it holds its own exp, luck, type maturity and
  /// matured type lists, and forwards everything else to the wrapped user character. Level and
  /// stats are derived from the preview exp, not from the user character's stored exp.
  /// </summary>
  public class DummyEnhancedCharacterModel : ICharacter, ILeveledCharacter
  {
    /// <summary>
    /// The userCharacterModel
    /// </summary>
    private UserCharacterModel userCharacterModel;

    /// <summary>
    /// The inheritedTraitSlotStrategy
    /// </summary>
    private IInheritedTraitSlotStrategy inheritedTraitSlotStrategy;

    /// <summary>
    /// The exp
    /// </summary>
    private uint exp;

    /// <summary>
    /// The luck
    /// </summary>
    private uint luck;

    /// <summary>
    /// The characterTypeMaturity
    /// </summary>
    private uint characterTypeMaturity;

    /// <summary>
    /// The maturedCharacterTypeIDs
    /// </summary>
    private IList<uint> maturedCharacterTypeIDs;

    /// <summary>
    /// The maturedCharacterTypeEffects
    /// </summary>
    private IList<CharacterTypeModel.MaturedEffectModel> maturedCharacterTypeEffects;

    /// <summary>
    /// The inheritedTraitSlots
    /// </summary>
    private IInheritedTraitSlot[] inheritedTraitSlots;

    /// <summary>
    /// Initializes a new instance of the DummyEnhancedCharacterModel class.
    /// </summary>
    /// <param name="userCharacterModel">userCharacterModel</param>
    /// <param name="inheritedTraitSlotStrategy">inheritedTraitSlotStrategy</param>
    /// <param name="exp">exp</param>
    /// <param name="luck">luck</param>
    /// <param name="characterTypeMaturity">characterTypeMaturity</param>
    /// <param name="maturedCharacterTypeIDs">maturedCharacterTypeIDs</param>
    /// <param name="maturedCharacterTypeEffects">maturedCharacterTypeEffects</param>
    public DummyEnhancedCharacterModel(UserCharacterModel userCharacterModel, IInheritedTraitSlotStrategy inheritedTraitSlotStrategy, uint exp, uint luck, uint characterTypeMaturity, IList<uint> maturedCharacterTypeIDs, IList<CharacterTypeModel.MaturedEffectModel> maturedCharacterTypeEffects)
    {
      // The lists are stored as given, not copied, so later changes by the caller show through
      // this model.
      this.userCharacterModel = userCharacterModel;
      this.inheritedTraitSlotStrategy = inheritedTraitSlotStrategy;
      this.exp = exp;
      this.luck = luck;
      this.characterTypeMaturity = characterTypeMaturity;
      this.maturedCharacterTypeIDs = maturedCharacterTypeIDs;
      this.maturedCharacterTypeEffects = maturedCharacterTypeEffects;

      // Must run after the fields are set, because each slot is built with a reference to this
      // instance and to the slot strategy.
      this.InitializeInheritedTraitSlots();
    }

    /// <summary>
    /// Sums every matured effect whose parameter type matches the property, so two matured types
    /// that both add attack stack. For example, effects of 5 and 3 on attack give 8. If no effect
    /// matches, the result is 0.
    /// </summary>
    public uint GetCharacterTypeEffect(CharacterModel.Properties property)
    {
      uint characterTypeEffect = 0;

      // Throws if the builder passed a null effect list.
      foreach (CharacterTypeModel.MaturedEffectModel effect in this.MaturedCharacterTypeEffects)
      {
        if (effect.ParameterType == property)
        {
          characterTypeEffect += effect.Value;
        }
      }

      return characterTypeEffect;
    }

    /// <summary>
    /// Gets the characterModel
    /// </summary>
    public CharacterModel CharacterModel
    {
      get
      {
        return this.userCharacterModel.CharacterModel;
      }
    }

    /// <summary>
    /// Gets the activeSkillLevel
    /// </summary>
    public uint ActiveSkillLevel
    {
      get
      {
        return this.userCharacterModel.ActiveSkillLevel;
      }
    }

    /// <summary>
    /// Gets the attack
    /// </summary>
    public uint Attack
    {
      get
      {
        // The stat at the previewed level plus the bonus from matured types.
        return this.userCharacterModel.CharacterModel.GetAtkOfLevel(this.CharacterLevel) + this.GetCharacterTypeEffect(CharacterModel.Properties.Attack);
      }
    }

    /// <summary>
    /// Gets the defense
    /// </summary>
    public uint Defense
    {
      get
      {
        return this.userCharacterModel.CharacterModel.GetDefenseOfLevel(this.CharacterLevel) + this.GetCharacterTypeEffect(CharacterModel.Properties.Defence);
      }
    }

    /// <summary>
    /// Gets the wisdom
    /// </summary>
    public uint Wisdom
    {
      get
      {
        return this.userCharacterModel.CharacterModel.GetWisdomOfLevel(this.CharacterLevel) + this.GetCharacterTypeEffect(CharacterModel.Properties.Wisdom);
      }
    }

    /// <summary>
    /// Gets the life
    /// </summary>
    public uint Life
    {
      get
      {
        // Life alone also adds the luck bonus, worked out from the preview luck rather than the
        // user character's luck.
        return this.userCharacterModel.CharacterModel.GetLifeOfLevel(this.CharacterLevel) + this.LuckLifeBonus + this.GetCharacterTypeEffect(CharacterModel.Properties.Life);
      }
    }

    /// <summary>
    /// Gets the characterLevel
    /// </summary>
    public uint CharacterLevel
    {
      get
      {
        // The level is recomputed from the preview exp on every read, so every derived stat
        // follows the exp passed to the constructor.
        return this.userCharacterModel.CharacterModel.GetLevelOfExp(this.CharacterExp);
      }
    }

    /// <summary>
    /// Gets the characterMaxLevel
    /// </summary>
    public uint CharacterMaxLevel
    {
      get
      {
        return this.userCharacterModel.CharacterMaxLevel;
      }
    }

    /// <summary>
    /// Gets the activeSkillMaxLevel
    /// </summary>
    public uint ActiveSkillMaxLevel
    {
      get
      {
        return this.userCharacterModel.ActiveSkillMaxLevel;
      }
    }

    /// <summary>
    /// Gets the characterExp
    /// </summary>
    public uint CharacterExp
    {
      get
      {
        return this.exp;
      }
    }

    /// <summary>
    /// Gets the characterExpOfCurrentLevel
    /// </summary>
    public uint CharacterExpOfCurrentLevel
    {
      get
      {
        // The exp gained within the current level: total exp minus the exp that starts this level.
        // For example, with 1500 exp and level 5 starting at 1200, the result is 300.
        return this.CharacterExp - this.userCharacterModel.CharacterModel.GetRequiredExpOfLevel(this.CharacterLevel);
      }
    }

    /// <summary>
    /// Gets a value indicating whether IsCharacterAtMaxLevel
    /// </summary>
    public bool IsCharacterAtMaxLevel
    {
      get
      {
        // Uses exact equality. A level above the maximum reads as not at max.
        return this.CharacterLevel == this.CharacterMaxLevel;
      }
    }

    /// <summary>
    /// Gets a value indicating whether IsCharacterAtEnhancementLevelMax
    /// </summary>
    public bool IsCharacterAtEnhancementLevelMax
    {
      get
      {
        // Uses >=, so any level at or past the enhancement cap counts.
        return this.CharacterLevel >= this.EnhancementLevelMax;
      }
    }

    /// <summary>
    /// Gets a value indicating whether IsActiveSkillAtMaxLevel
    /// </summary>
    public bool IsActiveSkillAtMaxLevel
    {
      get
      {
        return this.userCharacterModel.IsActiveSkillAtMaxLevel;
      }
    }

    /// <summary>
    /// Gets the requiredCharacterExpOfCurrentLevel
    /// </summary>
    public uint RequiredCharacterExpOfCurrentLevel
    {
      get
      {
        // At max level there is no next level, so 0 is returned instead of asking for level max+1.
        if (this.CharacterLevel == this.CharacterMaxLevel)
        {
          return 0;
        }

        return this.userCharacterModel.CharacterModel.GetRequiredExpOfLevel(this.CharacterLevel + 1);
      }
    }

    /// <summary>
    /// Gets the requiredCharacterExpDiffOfCurrentLevel
    /// </summary>
    public uint RequiredCharacterExpDiffOfCurrentLevel
    {
      get
      {
        // At max level this returns 0, which avoids asking for the exp difference past the cap.
        if (this.CharacterLevel == this.CharacterMaxLevel)
        {
          return 0;
        }

        return this.userCharacterModel.CharacterModel.GetRequiredExpDiffOfLevel(this.CharacterLevel);
      }
    }

    /// <summary>
    /// Gets the requiredCharacterExpOfMaxLevel
    /// </summary>
    public uint RequiredCharacterExpOfMaxLevel
    {
      get
      {
        return this.userCharacterModel.RequiredCharacterExpOfMaxLevel;
      }
    }

    /// <summary>
    /// Gets the luck
    /// </summary>
    public uint Luck
    {
      get
      {
        return this.luck;
      }
      set
      {
        throw new System.NotSupportedException();
      }
    }

    /// <summary>
    /// Gets the inheritedTraitSlots
    /// </summary>
    public IInheritedTraitSlot[] InheritedTraitSlots
    {
      get
      {
        return this.inheritedTraitSlots;
      }
    }

    /// <summary>
    /// Gets the luckLifeBonus
    /// </summary>
    public uint LuckLifeBonus
    {
      get
      {
        return this.GetLuckLifeBonusOfLuck(this.Luck);
      }
    }

    /// <summary>
    /// Gets a value indicating whether IsCharacterOnMaturePhase
    /// </summary>
    public bool IsCharacterOnMaturePhase
    {
      get
      {
        // The mature phase needs both the ability to mature and the enhancement level cap. The
        // cost in EnhancementModel switches on this.
        return this.CanMature && this.IsCharacterAtEnhancementLevelMax;
      }
    }

    /// <summary>
    /// Gets the currentCharacterTypeID
    /// </summary>
    public uint CurrentCharacterTypeID
    {
      get
      {
        return this.userCharacterModel.CurrentCharacterTypeID;
      }
    }

    /// <summary>
    /// Gets the currentCharacterTypeMaturityMax
    /// </summary>
    public uint CurrentCharacterTypeMaturityMax
    {
      get
      {
        return this.userCharacterModel.CurrentCharacterTypeMaturityMax;
      }
    }

    /// <summary>
    /// Gets the characterTypeMaturity
    /// </summary>
    public uint CharacterTypeMaturity
    {
      get
      {
        return this.characterTypeMaturity;
      }
    }

    /// <summary>
    /// Gets the maturedCharacterTypeIDs
    /// </summary>
    public IList<uint> MaturedCharacterTypeIDs
    {
      get
      {
        return this.maturedCharacterTypeIDs;
      }
    }

    /// <summary>
    /// Gets the maturedCharacterTypeEffects
    /// </summary>
    public IList<CharacterTypeModel.MaturedEffectModel> MaturedCharacterTypeEffects
    {
      get
      {
        return this.maturedCharacterTypeEffects;
      }
    }

    /// <summary>
    /// Gets a value indicating whether IsCharacterTypeMatured
    /// </summary>
    public bool IsCharacterTypeMatured
    {
      get
      {
        // Matured once the preview maturity reaches the current type's maximum. A value above the
        // maximum also counts.
        return this.CurrentCharacterTypeMaturityMax <= this.CharacterTypeMaturity;
      }
    }

    /// <summary>
    /// Gets the currentCharacterTypeModel
    /// </summary>
    public CharacterTypeModel CurrentCharacterTypeModel
    {
      get
      {
        return this.userCharacterModel.CurrentCharacterTypeModel;
      }
    }

    /// <summary>
    /// Gets the characterLimitBreakLevel
    /// </summary>
    public uint CharacterLimitBreakLevel
    {
      get
      {
        return this.userCharacterModel.CharacterLimitBreakLevel;
      }
    }

    /// <summary>
    /// レベルから攻撃力を算出
    /// </summary>
    /// <param name="level">levelと</param>
    /// <returns>GetAtkOfLevel</returns>
    public uint GetAtkOfLevel(uint level)
    {
      return this.userCharacterModel.GetAtkOfLevel(level);
    }

    /// <summary>
    /// レベルから守備力を算出
    /// </summary>
    /// <param name="level">levelと</param>
    /// <returns>GetDefenseOfLevel</returns>
    public uint GetDefenseOfLevel(uint level)
    {
      return this.userCharacterModel.GetDefenseOfLevel(level);
    }

    /// <summary>
    /// レベルから知恵力を算出
    /// </summary>
    /// <param name="level">levelと</param>
    /// <returns>GetWisdomOfLevel</returns>
    public uint GetWisdomOfLevel(uint level)
    {
      return this.userCharacterModel.GetWisdomOfLevel(level);
    }

    /// <summary>
    /// レベルからＨＰを算出
    /// </summary>
    /// <param name="level">levelと</param>
    /// <returns>GetLifeOfLevel</returns>
    public uint GetLifeOfLevel(uint level)
    {
      return this.userCharacterModel.GetLifeOfLevel(level);
    }

    /// <summary>
    /// 経験値からレベルを算出
    /// </summary>
    /// <param name="exp">exp</param>
    /// <returns>GetLevelOfExp</returns>
    public uint GetLevelOfExp(uint exp)
    {
      return this.userCharacterModel.GetLevelOfExp(exp);
    }

    /// <summary>
    /// 指定レベルから次のレベルアップに必要な経験値を算出
    /// </summary>
    /// <param name="level">levelと</param>
    /// <returns>GetRequiredExpOfLevel</returns>
    public uint GetRequiredExpOfLevel(uint level)
    {
      return this.userCharacterModel.GetRequiredExpOfLevel(level);
    }

    /// <summary>
    /// 指定レベルから次のレベルアップに必要な経験値の差を算出
    /// </summary>
    /// <param name="level">levelと</param>
    /// <returns>GetRequiredExpDiffOfLevel</returns>
    public uint GetRequiredExpDiffOfLevel(uint level)
    {
      return this.userCharacterModel.GetRequiredExpDiffOfLevel(level);
    }

    /// <summary>
    /// Enrank the value.
    /// </summary>
    /// <param name="value">value</param>
    /// <returns>CharacterParameterRankModel</returns>
    public CharacterParameterRankModel EnrankValue(uint value)
    {
      return this.userCharacterModel.EnrankValue(value);
    }

    /// <summary>
    /// 属性タイプ
    /// </summary>
    /// <param name="type">type</param>
    /// <returns>bool</returns>
    public bool IsAttribute(CharacterAttributeModel.Types type)
    {
      return this.userCharacterModel.IsAttribute(type);
    }

    /// <summary>
    /// 運からHPへの効果
    /// </summary>
    /// <param name="luck">luck</param>
    /// <returns>uint</returns>
    public uint GetLuckLifeBonusOfLuck(uint luck)
    {
      return this.userCharacterModel.GetLuckLifeBonusOfLuck(luck);
    }

    /// <summary>
    /// Determines whether [is on same lineage] [the specified character].
    /// </summary>
    /// <param name="character">character</param>
    /// <returns>bool</returns>
    public bool IsOnSameLineage(ICharacter character)
    {
      return this.userCharacterModel.IsOnSameLineage(character);
    }

    /// <summary>
    /// Gets the characterID
    /// </summary>
    public uint CharacterID
    {
      get
      {
        return this.userCharacterModel.CharacterID;
      }
    }

    /// <summary>
    /// Gets the name
    /// </summary>
    public string Name
    {
      get
      {
        return this.userCharacterModel.Name;
      }
    }

    /// <summary>
    /// Gets the kana
    /// </summary>
    public string Kana
    {
      get
      {
        return this.userCharacterModel.Kana;
      }
    }

    /// <summary>
    /// Gets the nickname
    /// </summary>
    public string Nickname
    {
      get
      {
        return this.userCharacterModel.Nickname;
      }
    }

    /// <summary>
    /// Gets the description
    /// </summary>
    public string Description
    {
      get
      {
        return this.userCharacterModel.Description;
      }
    }

    /// <summary>
    /// Gets the attributeID
    /// </summary>
    public uint AttributeID
    {
      get
      {
        return this.userCharacterModel.AttributeID;
      }
    }

    /// <summary>
    /// Gets the attributeName
    /// </summary>
    public string AttributeName
    {
      get
      {
        return this.userCharacterModel.AttributeName;
      }
    }

    /// <summary>
    /// Gets a value indicating whether AllowedToBeInDeck
    /// </summary>
    public bool AllowedToBeInDeck
    {
      get
      {
        return this.userCharacterModel.AllowedToBeInDeck;
      }
    }

    /// <summary>
    /// Gets the belongingTo
    /// </summary>
    public uint BelongingTo
    {
      get
      {
        return this.userCharacterModel.BelongingTo;
      }
    }

    /// <summary>
    /// Gets the rarity
    /// </summary>
    public uint Rarity
    {
      get
      {
        return this.userCharacterModel.Rarity;
      }
    }

    /// <summary>
    /// Gets the cost
    /// </summary>
    public uint Cost
    {
      get
      {
        return this.userCharacterModel.Cost;
      }
    }

    /// <summary>
    /// Gets the characterTypeID
    /// </summary>
    public uint CharacterTypeID
    {
      get
      {
        return this.userCharacterModel.CharacterTypeID;
      }
    }

    /// <summary>
    /// Gets the characterTypeMaxMaturityCoefficient
    /// </summary>
    public float CharacterTypeMaxMaturityCoefficient
    {
      get
      {
        return this.userCharacterModel.CharacterTypeMaxMaturityCoefficient;
      }
    }

    /// <summary>
    /// Gets the characterTypeMaturityMax
    /// </summary>
    public uint CharacterTypeMaturityMax
    {
      get
      {
        return this.userCharacterModel.CharacterTypeMaturityMax;
      }
    }

    /// <summary>
    /// Gets the enhancementMaturity
    /// </summary>
    public uint EnhancementMaturity
    {
      get
      {
        return this.userCharacterModel.EnhancementMaturity;
      }
    }

    /// <summary>
    /// Gets the enhancementExpBase
    /// </summary>
    public uint EnhancementExpBase
    {
      get
      {
        return this.userCharacterModel.EnhancementExpBase;
      }
    }

    /// <summary>
    /// Gets the enhancementLevelMin
    /// </summary>
    public uint EnhancementLevelMin
    {
      get
      {
        return this.userCharacterModel.EnhancementLevelMin;
      }
    }

    /// <summary>
    /// Gets the enhancementLevelMax
    /// </summary>
    public uint EnhancementLevelMax
    {
      get
      {
        return this.userCharacterModel.EnhancementLevelMax;
      }
    }

    /// <summary>
    /// Gets the enhancementActiveSkillLevelMin
    /// </summary>
    public uint EnhancementActiveSkillLevelMin
    {
      get
      {
        return this.userCharacterModel.EnhancementActiveSkillLevelMin;
      }
    }

    /// <summary>
    /// Gets the enhancementActiveSkillLevelMax
    /// </summary>
    public uint EnhancementActiveSkillLevelMax
    {
      get
      {
        return this.userCharacterModel.EnhancementActiveSkillLevelMax;
      }
    }

    /// <summary>
    /// Gets the sellPriceMin
    /// </summary>
    public uint SellPriceMin
    {
      get
      {
        return this.userCharacterModel.SellPriceMin;
      }
    }

    /// <summary>
    /// Gets the sellPriceMax
    /// </summary>
    public uint SellPriceMax
    {
      get
      {
        return this.userCharacterModel.SellPriceMax;
      }
    }

    /// <summary>
    /// Gets the jobID
    /// </summary>
    public uint JobID
    {
      get
      {
        return this.userCharacterModel.JobID;
      }
    }

    /// <summary>
    /// Gets the messageNew
    /// </summary>
    public string MessageNew
    {
      get
      {
        return this.userCharacterModel.MessageNew;
      }
    }

    /// <summary>
    /// Gets the messageEvolution
    /// </summary>
    public string MessageEvolution
    {
      get
      {
        return this.userCharacterModel.MessageEvolution;
      }
    }

    /// <summary>
    /// Gets the clanName
    /// </summary>
    public string ClanName
    {
      get
      {
        return this.userCharacterModel.ClanName;
      }
    }

    /// <summary>
    /// Gets the battlePassiveSkillName
    /// </summary>
    public string BattlePassiveSkillName
    {
      get
      {
        return this.userCharacterModel.BattlePassiveSkillName;
      }
    }

    /// <summary>
    /// Gets the battlePassiveSkillDescription
    /// </summary>
    public string BattlePassiveSkillDescription
    {
      get
      {
        return this.userCharacterModel.BattlePassiveSkillDescription;
      }
    }

    /// <summary>
    /// Gets the battlePassiveSkillSummary
    /// </summary>
    public string BattlePassiveSkillSummary
    {
      get
      {
        return this.userCharacterModel.BattlePassiveSkillSummary;
      }
    }

    /// <summary>
    /// Gets the battleActiveSkillName
    /// </summary>
    public string BattleActiveSkillName
    {
      get
      {
        return this.userCharacterModel.BattleActiveSkillName;
      }
    }

    /// <summary>
    /// Gets the battleSuperSkillName
    /// </summary>
    public string BattleSuperSkillName
    {
      get
      {
        return this.userCharacterModel.BattleSuperSkillName;
      }
    }

    /// <summary>
    /// Gets the battleSkillGaugeMax
    /// </summary>
    public uint BattleSkillGaugeMax
    {
      get
      {
        return this.userCharacterModel.BattleSkillGaugeMax;
      }
    }

    /// <summary>
    /// Gets the luckMin
    /// </summary>
    public uint LuckMin
    {
      get
      {
        return this.userCharacterModel.LuckMin;
      }
    }

    /// <summary>
    /// Gets the luckMax
    /// </summary>
    public uint LuckMax
    {
      get
      {
        return this.userCharacterModel.LuckMax;
      }
    }

    /// <summary>
    /// Gets a value indicating whether CanMature
    /// </summary>
    public bool CanMature
    {
      get
      {
        return this.userCharacterModel.CanMature;
      }
    }

    /// <summary>
    /// Gets the attribute
    /// </summary>
    public CharacterAttributeModel Attribute
    {
      get
      {
        return this.userCharacterModel.Attribute;
      }
    }

    /// <summary>
    /// Gets the enhancementCurve
    /// </summary>
    public CurveBase EnhancementCurve
    {
      get
      {
        return this.userCharacterModel.EnhancementCurve;
      }
    }

    /// <summary>
    /// Gets the characterLevelModel
    /// </summary>
    public CharacterLevelModel CharacterLevelModel
    {
      get
      {
        return this.userCharacterModel.CharacterLevelModel;
      }
    }

    /// <summary>
    /// Gets the clanModel
    /// </summary>
    public ClanModel ClanModel
    {
      get
      {
        return this.userCharacterModel.ClanModel;
      }
    }

    /// <summary>
    /// Gets the traitModel
    /// </summary>
    public TraitModel TraitModel
    {
      get
      {
        return this.userCharacterModel.TraitModel;
      }
    }

    /// <summary>
    /// Gets the resistanceModel
    /// </summary>
    public IResistance ResistanceModel
    {
      get
      {
        return this.userCharacterModel.ResistanceModel;
      }
    }

    /// <summary>
    /// Gets the battleActiveSkill
    /// </summary>
    public BattleActiveSkillModel BattleActiveSkill
    {
      get
      {
        return this.userCharacterModel.BattleActiveSkill;
      }
    }

    /// <summary>
    /// Gets the battleSuperSkill
    /// </summary>
    public BattleActiveSkillModel BattleSuperSkill
    {
      get
      {
        return this.userCharacterModel.BattleSuperSkill;
      }
    }

    /// <summary>
    /// Gets the rankOfAttack
    /// </summary>
    public CharacterParameterRankModel RankOfAttack
    {
      get
      {
        // The rank is taken from the previewed stat, which includes the type effects, not from the
        // base character's stat.
        return this.userCharacterModel.CharacterModel.EnrankValue(this.Attack);
      }
    }

    /// <summary>
    /// Gets the rankOfDefense
    /// </summary>
    public CharacterParameterRankModel RankOfDefense
    {
      get
      {
        return this.userCharacterModel.CharacterModel.EnrankValue(this.Defense);
      }
    }

    /// <summary>
    /// Gets the rankOfWisdom
    /// </summary>
    public CharacterParameterRankModel RankOfWisdom
    {
      get
      {
        return this.userCharacterModel.CharacterModel.EnrankValue(this.Wisdom);
      }
    }

    /// <summary>
    /// Gets the lineageModel
    /// </summary>
    public CharacterLineageModel LineageModel
    {
      get
      {
        return this.userCharacterModel.LineageModel;
      }
    }

    /// <summary>
    /// Gets the characterTypeModel
    /// </summary>
    public CharacterTypeModel CharacterTypeModel
    {
      get
      {
        return this.CharacterModel.CharacterTypeModel;
      }
    }

    /// <summary>
    /// The wrapped user character's instance ID.
    /// </summary>
    public uint InstanceID
    {
      get
      {
        return this.userCharacterModel.InstanceID;
      }
    }

    /// <summary>
    /// The preview is read-only, like its slots: the growth methods throw NotSupportedException.
    /// </summary>
    public uint AddExp(uint exp)
    {
      throw new System.NotSupportedException();
    }

    public uint AddActiveSkillLevel(uint level)
    {
      throw new System.NotSupportedException();
    }

    public uint AddLuck(uint luck)
    {
      throw new System.NotSupportedException();
    }

    public uint AddCharacterTypeMaturity(uint maturity)
    {
      throw new System.NotSupportedException();
    }

    public IDictionary<uint, uint> GetInheritedTraits()
    {
      return this.userCharacterModel.GetInheritedTraits();
    }

    /// <summary>
    /// The preview slot with the ID, or null.
    /// </summary>
    public IInheritedTraitSlot GetInheritedTraitSlotByID(uint id)
    {
      foreach (IInheritedTraitSlot slot in this.inheritedTraitSlots)
      {
        if (slot.SlotID == id)
        {
          return slot;
        }
      }

      return null;
    }

    /// <summary>
    /// Initializes the inherited trait slots.
    /// </summary>
    private void InitializeInheritedTraitSlots()
    {
      // Array size comes from SlotsNum, but the filling loop runs over SlotIds. If SlotIds held
      // more entries than SlotsNum, the write would throw IndexOutOfRangeException.
      this.inheritedTraitSlots = new IInheritedTraitSlot[this.inheritedTraitSlotStrategy.SlotsNum];

      uint index = 0;

      foreach (uint slotId in this.inheritedTraitSlotStrategy.SlotIds)
      {
        // Each preview slot is immutable and made with the second argument 0.
        ImmutableInheritedTraitSlot inheritedTraitSlot = new ImmutableInheritedTraitSlot(slotId, 0, this, this.inheritedTraitSlotStrategy);
        this.inheritedTraitSlots[index++] = inheritedTraitSlot;
      }
    }
  }
}
