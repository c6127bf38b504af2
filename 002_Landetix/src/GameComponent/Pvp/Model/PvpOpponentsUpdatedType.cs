/*
 * Names the two reasons the opponent list can change. It starts at 1, so a default of 0 is
 * neither.
 */
namespace Landetix.GameComponent.Pvp.Model
{
    public enum PvpOpponentsUpdatedType
    {
        Expired = 1,
        GradeChanged = 2,
    }
}
