/*
 * Builds a read-only preview of a user character after enhancement from given exp, luck and type
 * maturity, counting the current type as matured once the maturity reaches its maximum.
 */
namespace Landetix.Model.Character.Enhancement
{
  using System.Collections.Generic;

  using Landetix.Model.Character.CharacterType;
  using Landetix.Model.Character.Trait;

  public class DummyEnhancedCharacterBuilder
  {
    public DummyEnhancedCharacterBuilder()
    {
    }

    public DummyEnhancedCharacterModel BuildByUserCharacter(UserCharacterModel userCharacter, uint exp, uint luck, uint characterTypeMaturity)
    {
      // The list constructor copies the IDs, so adding the current type leaves the user
      // character's own list unchanged.
      IList<uint> maturedCharacterTypeIDs = new List<uint>(userCharacter.MaturedCharacterTypeIDs);
      IList<CharacterTypeModel.MaturedEffectModel> maturedCharacterTypeEffects = null;

      // Example: maturity max 100 with given maturity 100 adds the current type, 99 does not, and
      // an already matured type is never added twice.
      if (!userCharacter.IsCharacterTypeMatured && userCharacter.CurrentCharacterTypeMaturityMax <= characterTypeMaturity)
      {
        maturedCharacterTypeIDs.Add(userCharacter.CurrentCharacterTypeID);
      }

      maturedCharacterTypeEffects = new CharacterTypeBuilder().BuildMaturedEffectByCharacterTypeIDs(maturedCharacterTypeIDs);

      return new DummyEnhancedCharacterModel(userCharacter, new InheritedTraitSlotStrategyBuilder().Build(), exp, luck, characterTypeMaturity, maturedCharacterTypeIDs, maturedCharacterTypeEffects);
    }
  }
}
