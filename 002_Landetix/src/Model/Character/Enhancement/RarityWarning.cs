/*
 * Holds a fixed message; its type marks a material of rarity 3 or higher.
 */
namespace Landetix.Model.Character.Enhancement
{
  public class RarityWarning : IEnhancementMaterialWarning
  {
    public RarityWarning(string message)
    {
      this.Message = message;
    }

    public string Message { get; private set; }
  }
}
