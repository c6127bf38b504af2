namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    /// <summary>
    /// One row of a challenge war field ranking: who, at which rank, with which score.
    /// </summary>
    public interface IChallengeWarFieldRankingItemData
    {
        IChallengeWarFieldProfileData Profile { get; }

        int Rank { get; set; }

        int Score { get; }
    }
}
