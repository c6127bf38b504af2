/*
 * Three skip stages: initial, skipping and end.
 */
namespace Landetix.GameComponent.WarFieldResult
{
    public enum SkipState
    {
        INIT,
        SKIPPING,
        END
    }
}
