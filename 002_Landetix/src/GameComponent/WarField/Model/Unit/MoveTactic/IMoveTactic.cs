/*
 * A movement strategy that picks an area and exposes its target area.
 */
namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
    public interface IMoveTactic
    {
        IArea TargetArea { get; }

        IArea SelectArea();
    }
}
