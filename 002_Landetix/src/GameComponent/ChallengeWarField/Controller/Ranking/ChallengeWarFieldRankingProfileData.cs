/*
 * Plain settable profile record behind a ranking row. The grid item shows Name, looks up Grade in
 * the grade master, passes LastPlayData to FriendUtil.IsShowGradeEstimate and uses CharacterID to
 * fetch the character icon. UserID is compared with the logged-in player's ID.
 */
using System.Collections.Generic;
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    public class ChallengeWarFieldRankingProfileData : IChallengeWarFieldProfileData
    {
        public uint UserID
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public int Rank
        {
            get;
            set;
        }

        public uint Grade
        {
            get;
            set;
        }

        /// <summary>
        /// 0 means no character, and the grid item then hides its icon.
        /// </summary>
        public uint CharacterID
        {
            get;
            set;
        }

        public uint CharacterExp
        {
            get;
            set;
        }

        public uint CharacterLuck
        {
            get;
            set;
        }

        public uint CharacterLimitBreakLevel
        {
            get;
            set;
        }

        public uint CharacterCurrentCharacterTypeID
        {
            get;
            set;
        }

        public IList<uint> CharacterMaturedCharacterTypeIDs
        {
            get;
            set;
        }

        public long LastPlayData
        {
            get;
            set;
        }
    }
}
