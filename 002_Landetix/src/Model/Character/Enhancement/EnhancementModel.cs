namespace Landetix.Model.Character.Enhancement
{
  using System.Collections.Generic;

  /// <summary>
  /// Enhancement model.
  /// </summary>
  public class EnhancementModel
  {
    public EnhancementModel()
    {
    }

    /// <summary>
    /// Gets or sets the base to be enhanced.
    /// </summary>
    /// <value>The base to be enhanced.</value>
    public UserCharacterModel BaseCharacter { get; set; }

    /// <summary>
    /// Gets or sets the materials to be consumed.
    /// </summary>
    /// <value>The materials to be consumed.</value>
    public IList<IEnhancementMaterial> Materials { get; set; }

    /// <summary>
    /// Gets the required money.
    /// </summary>
    /// <value>The required money.</value>
    public uint RequiredMoney
    {
      get
      {
        if (this.BaseCharacter == null || this.Materials == null)
        {
          return 0;
        }

        if (this.BaseCharacter.IsCharacterOnMaturePhase)
        {
          return this.GetRequiredMoneyForMaturityEnhancement(this.Materials.Count);
        }
        else
        {
          return this.GetRequiredMoneyForRegularEnhancement(this.Materials.Count);
        }
      }
    }

    /// <summary>
    /// Gets the enhancement exp.
    /// </summary>
    /// <value>The enhancement exp.</value>
    public uint EnhancementExp
    {
      get
      {
        if (this.Materials == null)
        {
          return 0;
        }

        uint enhancementExp = 0;

        foreach (IEnhancementMaterial material in this.Materials)
        {
          enhancementExp += material.EnhancementExp;
        }

        // In the limit break phase, materials give no exp, but the loop above still reads each
        // one.
        if (this.BaseCharacter.IsCharacterOnLimitBreakPhase)
        {
          enhancementExp = 0;
        }

        return enhancementExp;
      }
    }

    /// <summary>
    /// Gets the enhancement luck.
    /// </summary>
    /// <value>The enhancement luck.</value>
    public uint EnhancementLuck
    {
      get
      {
        if (this.Materials == null)
        {
          return 0;
        }

        uint enhancementLuck = 0;

        foreach (IEnhancementMaterial material in this.Materials)
        {
          enhancementLuck += material.GetLuckEffect(this.BaseCharacter);
        }

        return enhancementLuck;
      }
    }

    public uint EnhancementCharacterTypeMaturity
    {
      get
      {
        // Maturity is gained only when the base can mature and is at the enhancement level cap.
        // BaseCharacter must not be null here.
        if (this.Materials == null || !this.BaseCharacter.CanMature || !this.BaseCharacter.IsCharacterAtEnhancementLevelMax)
        {
          return 0;
        }

        uint enhancementCharacterTypeMaturity = 0;

        foreach (IEnhancementMaterial material in this.Materials)
        {
          enhancementCharacterTypeMaturity += material.GetCharacterTypeMaturityEffect(this.BaseCharacter);
        }

        return enhancementCharacterTypeMaturity;
      }
    }

    /// <summary>
    /// Gets the expected exp.
    /// </summary>
    /// <value>The expected exp.</value>
    public uint ExpectedExp
    {
      get
      {
        if (this.BaseCharacter == null || this.Materials == null)
        {
          return 0;
        }

        // In the limit break phase the exp does not change.
        if (this.BaseCharacter.IsCharacterOnLimitBreakPhase)
        {
          return this.BaseCharacter.CharacterExp;
        }

        // Clamped to the exp that starts the enhancement max level. For example, if that is 5000
        // and the current 4800 plus material 400 gives 5200, the result is 5000.
        return System.Math.Min(
          this.BaseCharacter.GetRequiredExpOfLevel(this.BaseCharacter.EnhancementLevelMax),
          this.BaseCharacter.CharacterExp + this.EnhancementExp);
      }
    }


    /// <summary>
    /// Gets the expected level.
    /// </summary>
    /// <value>The expected level.</value>
    public uint ExpectedLevel
    {
      get
      {
        if (this.BaseCharacter == null || this.Materials == null)
        {
          return 0;
        }

        return this.BaseCharacter.CharacterModel.GetLevelOfExp(this.ExpectedExp);
      }
    }

    /// <summary>
    /// Gets the expected life.
    /// </summary>
    /// <value>The expected life.</value>
    public uint ExpectedLife
    {
      get
      {
        if (this.BaseCharacter == null || this.Materials == null)
        {
          return 0;
        }

        // Previews use the plain level curve and leave out luck and type effects, unlike
        // DummyEnhancedCharacterModel.
        return this.BaseCharacter.CharacterModel.GetLifeOfLevel(this.ExpectedLevel);
      }
    }

    /// <summary>
    /// Gets the expected attack.
    /// </summary>
    /// <value>The expected attack.</value>
    public uint ExpectedAttack
    {
      get
      {
        if (this.BaseCharacter == null || this.Materials == null)
        {
          return 0;
        }

        return this.BaseCharacter.CharacterModel.GetAtkOfLevel(this.ExpectedLevel);
      }
    }

    /// <summary>
    /// Gets the expected defense.
    /// </summary>
    /// <value>The expected defense.</value>
    public uint ExpectedDefense
    {
      get
      {
        if (this.BaseCharacter == null || this.Materials == null)
        {
          return 0;
        }

        return this.BaseCharacter.CharacterModel.GetDefenseOfLevel(this.ExpectedLevel);
      }
    }


    /// <summary>
    /// Gets the expected wisdom.
    /// </summary>
    /// <value>The expected wisdom.</value>
    public uint ExpectedWisdom
    {
      get
      {
        if (this.BaseCharacter == null || this.Materials == null)
        {
          return 0;
        }

        return this.BaseCharacter.CharacterModel.GetWisdomOfLevel(this.ExpectedLevel);
      }
    }

    /// <summary>
    /// Gets the required money if added.
    /// </summary>
    /// <returns>The required money if added.</returns>
    /// <param name="enhancementMaterial">Enhancement material.</param>
    public uint RequiredMoneyIfAdded(IEnhancementMaterial enhancementMaterial)
    {
      if (this.BaseCharacter == null)
      {
        return 0;
      }

      if (this.BaseCharacter.IsCharacterOnMaturePhase)
      {
        // A null material adds nothing to the count, so it gives the current cost.
        return this.GetRequiredMoneyForMaturityEnhancement((this.Materials != null ? this.Materials.Count : 0) + (enhancementMaterial != null ? 1 : 0));
      }
      else
      {
        return this.GetRequiredMoneyForRegularEnhancement((this.Materials != null ? this.Materials.Count : 0) + (enhancementMaterial != null ? 1 : 0));
      }
    }

    /// <summary>
    /// Gets the required money for regular enhancement.
    /// </summary>
    /// <returns>The required money for regular enhancement.</returns>
    /// <param name="materialCount">Material count.</param>
    private uint GetRequiredMoneyForRegularEnhancement(int materialCount)
    {
      // 100 times the material count times the current level. For example, 3 materials at level 10
      // cost 3000.
      return (uint)(100 * materialCount * this.BaseCharacter.CharacterLevel);
    }

    /// <summary>
    /// Gets the required money for maturity enhancement.
    /// </summary>
    /// <returns>The required money for maturity enhancement.</returns>
    /// <param name="materialCount">Material count.</param>
    private uint GetRequiredMoneyForMaturityEnhancement(int materialCount)
    {
      // 100 times rarity times the material count. For example, rarity 4 with 2 materials costs
      // 800.
      return (uint)(100 * this.BaseCharacter.Rarity * materialCount);
    }
  }
}
