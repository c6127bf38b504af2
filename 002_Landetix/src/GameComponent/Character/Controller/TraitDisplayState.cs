namespace Landetix.GameComponent.Character.Controller
{
    /// <summary>
    /// Which list the trait field of a character status shows; a tap goes innate, inherited, resistance.
    /// </summary>
    public enum TraitDisplayState
    {
        InnateTrait,
        InheritedTrait,
        Resistance,
        Original,
    }
}
