/*
 * Holds a fixed message; its type alone marks a material that already has experience.
 */
namespace Landetix.Model.Character.Enhancement
{
  public class EnhancedWarning : IEnhancementMaterialWarning
  {
    public EnhancedWarning(string message)
    {
      this.Message = message;
    }

    public string Message { get; private set; }
  }
}
