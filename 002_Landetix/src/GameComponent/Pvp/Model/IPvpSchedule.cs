/*
 * Exposes open and closed as two separate flags rather than a single state.
 */
namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpSchedule
    {
        bool IsOpen { get; }
        bool IsClosed { get; }
    }
}
