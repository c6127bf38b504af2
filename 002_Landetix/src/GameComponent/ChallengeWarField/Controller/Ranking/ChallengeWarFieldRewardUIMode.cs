namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    /// <summary>
    /// Which reward table the reward view shows: rewards by score or by rank; Friends and World
    /// follow the ranking list that the top screen shows.
    /// </summary>
    public enum ChallengeWarFieldRewardUIMode
    {
        Score,
        Rank,
        Friends,
        World,
    }
}
