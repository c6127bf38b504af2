/*
 * Wraps a user character as enhancement material and derives what feeding it to a base character
 * yields: experience, luck through the injected strategy, and type maturity. It also lists
 * warnings about the material against a given base character. Each Has method rebuilds that whole
 * list and tests it for one warning type.
 */
namespace Landetix.Model.Character.Enhancement
{
  using System.Collections.Generic;

  public class EnhancementMaterialCharacterModel : IEnhancementMaterial
  {
    private IEnhancementMaterialCharacterLuckStrategy materialLuckStrategy;

    public EnhancementMaterialCharacterModel(UserCharacterModel userCharacter, IEnhancementMaterialCharacterLuckStrategy materialLuckStrategy)
    {
      this.UserCharacter = userCharacter;
      this.materialLuckStrategy = materialLuckStrategy;
    }

    public UserCharacterModel UserCharacter { get; private set; }

    public uint EnhancementExp
    {
      get
      {
        return this.GetEnhancementExp();
      }
    }

    public string Name
    {
      get
      {
        return this.UserCharacter.Name;
      }
    }

    public uint UserCharacterID
    {
      get
      {
        return this.UserCharacter.InstanceID;
      }
    }

    public uint CharacterID
    {
      get
      {
        return this.UserCharacter.CharacterID;
      }
    }

    public IList<IEnhancementMaterialWarning> GetEnhancementMaterialWarnings(IUserCharacter baseCharacter)
    {
      IList<IEnhancementMaterialWarning> enhancementMaterialWarnings = new List<IEnhancementMaterialWarning>();

      // Rarity 3 or higher warns and rarity 2 does not, matching the message "more than 2".
      if (this.UserCharacter.Rarity >= 3)
      {
        enhancementMaterialWarnings.Add(new RarityWarningBuilder().Build());
      }

      // Any owned experience, even 1, counts as already enhanced.
      if (this.UserCharacter.CharacterExp >= 1)
      {
        enhancementMaterialWarnings.Add(new EnhancedWarningBuilder().Build());
      }

      // Warns only when the jobs match but the lineages differ; a material of another job never
      // gets this warning.
      if (this.UserCharacter.JobID == baseCharacter.JobID && !this.UserCharacter.IsOnSameLineage(baseCharacter))
      {
        enhancementMaterialWarnings.Add(new NotOnSameLineageWarningBuilder().Build());
      }

      return enhancementMaterialWarnings;
    }

    /// <summary>
    /// The warning list is rebuilt on every call, so checking all three warnings builds it three
    /// times.
    /// </summary>
    public bool HasRarityWarning(IUserCharacter baseCharacter)
    {
      foreach (IEnhancementMaterialWarning warning in this.GetEnhancementMaterialWarnings(baseCharacter))
      {
        if (warning is RarityWarning)
        {
          return true;
        }
      }

      return false;
    }

    public bool HasEnhancedWarning(IUserCharacter baseCharacter)
    {
      foreach (IEnhancementMaterialWarning warning in this.GetEnhancementMaterialWarnings(baseCharacter))
      {
        if (warning is EnhancedWarning)
        {
          return true;
        }
      }

      return false;
    }

    public bool HasNotOnSameLineageWarning(IUserCharacter baseCharacter)
    {
      foreach (IEnhancementMaterialWarning warning in this.GetEnhancementMaterialWarnings(baseCharacter))
      {
        if (warning is NotOnSameLineageWarning)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Gets the luck effect.
    /// </summary>
    /// <param name="userCharacter">userCharacter</param>
    /// <returns>GetLuckEffect</returns>
    public uint GetLuckEffect(IUserCharacter userCharacter)
    {
      // The result depends on the base character too, so the strategy receives both the base and
      // this material.
      return this.materialLuckStrategy.GetMaterialLuck(userCharacter, this.UserCharacter);
    }

    public uint GetCharacterTypeMaturityEffect(IUserCharacter userCharacter)
    {
      // Material- and money-attribute characters give no maturity; every other character gives its
      // own EnhancementMaturity.
      if (this.UserCharacter.IsAttribute(CharacterAttributeModel.Types.Material) || this.UserCharacter.IsAttribute(CharacterAttributeModel.Types.Money))
      {
        return 0;
      }

      return this.UserCharacter.EnhancementMaturity;
    }

    /// <summary>
    /// Gets the enhancement exp.
    /// </summary>
    /// <returns>GetEnhancementExp</returns>
    private uint GetEnhancementExp()
    {
      uint characterExpBase = this.UserCharacter.CharacterModel.EnhancementExpBase;
      uint characterExpOwned = this.UserCharacter.CharacterExp;

      // Integer division truncates the third: base 200 with 1000 owned gives 200 + 333 = 533.
      return characterExpBase + (characterExpOwned / 3);
    }
  }
}
