namespace Landetix.GameComponent.FeaturedContent
{
    /// <summary>
    /// The layer an effect is spawned in; its value indexes the fxParent array.
    /// </summary>
    public enum FxParentPos
    {
        Front,
        Back,
    }
}
