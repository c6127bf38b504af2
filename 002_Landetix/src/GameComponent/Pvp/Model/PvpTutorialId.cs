namespace Landetix.GameComponent.Pvp.Model
{
    /// <summary>
    /// The tutorial IDs that IPvpUserStatus records as completed.
    /// </summary>
    public static class PvpTutorialId
    {
        /// <summary>
        /// The first tutorial: the player opening the how-to-play page.
        /// </summary>
        public const int Pvp1 = (int)Landetix.Model.Pvp.PvpTutorialType.VisitHowToPlay;
    }
}
