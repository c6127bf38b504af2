/*
 * Creates the rarity warning with a fixed message, one new instance per call.
 */
namespace Landetix.Model.Character.Enhancement
{
  public class RarityWarningBuilder
  {
    public RarityWarningBuilder()
    {
    }

    public RarityWarning Build()
    {
      return new RarityWarning("rarity is more than 2");
    }
  }
}
