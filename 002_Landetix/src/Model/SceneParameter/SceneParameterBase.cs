/*
 * Empty abstract base shared by every scene parameter type shown here.
 */
namespace Landetix.Model.SceneParameter
{
    public abstract class SceneParameterBase
    {
    }
}
