namespace Landetix.GameComponent.Character.Controller
{
    /// <summary>
    /// The colour set of a character status panel (CharacterStatusController's sprite map).
    /// </summary>
    public enum CharacterStatusViewType
    {
        Regular,
        Senryaku,
        Kairo,
        Fortress,
        Red,
        Yellow,
        Purple,
    }
}
