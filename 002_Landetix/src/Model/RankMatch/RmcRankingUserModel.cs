/*
 * Holds one row of ranked-match ranking data for a player as values that cannot change after
 * construction. It carries the player's identity, the character shown for them, their last win
 * times, and their point, position and grade change.
 */
namespace Landetix.Model.RankMatch
{
    public class RmcRankingUserModel
    {
        /// <summary>
        /// Values are stored as given, with no checks. The hidden-ranking builder passes 0 for
        /// position and diff grade.
        /// </summary>
        public RmcRankingUserModel (bool isMyself, uint playerID, string name, uint characterID, uint characterExp, uint characterLuck, long lastBattleWinTime, long lastRoundWinTime, uint point, uint position, int diffGrade)
        {
            IsMyself = isMyself;
            PlayerID = playerID;
            Name = name;
            CharacterID = characterID;
            CharacterExp = characterExp;
            CharacterLuck = characterLuck;
            LastBattleWinTime = lastBattleWinTime;
            LastRoundWinTime = lastRoundWinTime;
            Point = point;
            Position = position;
            DiffGrade = diffGrade;
        }
    
        public bool IsMyself {
            get;
            private set;
        }
        public uint PlayerID {
            get;
            private set;
        }
        public string Name {
            get;
            private set;
        }
        public uint CharacterID {
            get;
            private set;
        }
        public uint CharacterExp {
            get;
            private set;
        }
        public uint CharacterLuck {
            get;
            private set;
        }
        public long LastBattleWinTime {
            get;
            private set;
        }
        public long LastRoundWinTime {
            get;
            private set;
        }
        public uint Point {
            get;
            private set;
        }
        public uint Position {
            get;
            private set;
        }
        /// <summary>
        /// Signed, unlike the other numbers, so it can hold a change in either direction.
        /// </summary>
        public int DiffGrade {
            get;
            private set;
        }

        public override string ToString ()
        {
            // Leaves out IsMyself, Point, Position and DiffGrade.
            return string.Format ("[RmcRankingUserModel: PlayerID={0}, Name={1}, CharacterID={2}, CharacterExp={3}, CharacterLuck={4}, LastBattleWinTime={5}, LastRoundWinTime={6}]", PlayerID, Name, CharacterID, CharacterExp, CharacterLuck, LastBattleWinTime, LastRoundWinTime);
        }
    }
}
