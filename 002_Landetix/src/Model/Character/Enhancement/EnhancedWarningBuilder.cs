/*
 * Creates the already-enhanced warning with a fixed message, one new instance per call.
 */
namespace Landetix.Model.Character.Enhancement
{
  public class EnhancedWarningBuilder
  {
    public EnhancedWarningBuilder()
    {
    }

    public EnhancedWarning Build()
    {
      return new EnhancedWarning("character is enhanced");
    }
  }
}
