namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    /// <summary>
    /// Which list the ranking view shows: the player's friends or the top ranks of everyone.
    /// </summary>
    public enum ChallengeWarFieldRankingUIMode
    {
        Friends,
        TopRanks,
    }
}
