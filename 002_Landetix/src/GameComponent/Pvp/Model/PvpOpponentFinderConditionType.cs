/*
 * Lists finder states numbered 0 to 3. Initialized is 0, so it is also the enum's default value.
 */
namespace Landetix.GameComponent.Pvp.Model
{
    public enum PvpOpponentFinderConditionType
    {
        Initialized = 0,
        Waiting = 1,
        NotFound = 2,
        Available = 3,
    }
}
