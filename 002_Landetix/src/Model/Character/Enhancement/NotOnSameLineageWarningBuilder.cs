/*
 * Creates the lineage warning with a fixed message, returning a new instance on every call.
 */
namespace Landetix.Model.Character.Enhancement
{
  public class NotOnSameLineageWarningBuilder
  {
    public NotOnSameLineageWarningBuilder()
    {
    }

    public NotOnSameLineageWarning Build()
    {
      return new NotOnSameLineageWarning("character is not on the same lineage");
    }
  }

}
