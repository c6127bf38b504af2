/*
 * Declares a single step that builds the special feature for a given PvP unit.
 */
namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpSpecialFeatureBuilder
    {
        void BuildSpecialFeature(IPvpUnit unit);
    }
}
