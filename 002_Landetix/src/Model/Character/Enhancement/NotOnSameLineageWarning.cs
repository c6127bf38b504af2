/*
 * Holds a fixed message; its type marks a material with the base's job but another lineage.
 */
namespace Landetix.Model.Character.Enhancement
{
  public class NotOnSameLineageWarning : IEnhancementMaterialWarning
  {
    public NotOnSameLineageWarning(string message)
    {
      this.Message = message;
    }

    public string Message { get; private set; }
  }
}
