/*
 * Assembles an EnhancementFacade from the default efficiency schedule, a material luck strategy
 * and a character-type change strategy. Each BuildScheduled call creates new collaborators, and
 * the change strategy gets its own CharacterTypeBuilder.
 */
namespace Landetix.Model.Character.Enhancement
{
  using Landetix.Model.Character.CharacterType;

  public class EnhancementFacadeBuilder
  {
    public EnhancementFacadeBuilder()
    {
    }

    public EnhancementFacade BuildScheduled()
    {
      IEnhancementMaterialCharacterLuckStrategy materialLuckStrategy = new EnhancementMaterialCharacterLuckStrategy();

      CharacterTypeBuilder characterTypeBuilder =  new CharacterTypeBuilder();
      // The change strategy is handed the builder it uses to create character types.
      ICharacterTypeChangeStrategy characterTypeChangeStrategy = new CharacterTypeChangeStrategy(characterTypeBuilder);

      CharacterEnhancementEfficiencyScheduleBuilder characterEnhancementEfficiencyScheduleBuilder = new CharacterEnhancementEfficiencyScheduleBuilder();

      return new EnhancementFacade(characterEnhancementEfficiencyScheduleBuilder.BuildDefault(), materialLuckStrategy, characterTypeChangeStrategy);
    }
  }
}
