/*
 * Mutable holder for one ranking row's profile, rank and score;
 * ChallengeWarFieldRankingItemContent.ChangeRank overwrites Rank in place.
 */
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    public class ChallengeWarFieldRankingItemData : IChallengeWarFieldRankingItemData
    {
        public IChallengeWarFieldProfileData Profile
        {
            get;
            set;
        }

        public int Rank
        {
            get;
            set;
        }

        public int Score
        {
            get;
            set;
        }
    }
}
