/*
 * Builds RmcRankingUserModel rows from a player's user data and rank-match score data. A visible
 * list cell also takes its point, position and grade change from the league position info. A
 * hidden ranking has only a point, so it is always treated as the player themself with zeroed
 * position and grade change.
 */
using Landetix;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.RankMatch
{
    public class RmcRankingUserModelBuilder
    {
        public RmcRankingUserModelBuilder ()
        {
        }
    
        /// <summary>
        /// Copies name and character from userData, win times from scoreData, and point, position
        /// and diff grade from positionInfo. It reads all three without null checks.
        /// </summary>
        public RmcRankingUserModel BuildForRankingListCell(bool isMyself, uint playerID, UserDataEntry userData, UserRankMatchScoreDataEntry scoreData, RmcLeagueAPI.PositionInfo positionInfo)
        {
            RmcRankingUserModel model = new RmcRankingUserModel(
                                                                isMyself,
                                                                playerID,
                                                                userData.Name,
                                                                userData.CharacterID,
                                                                userData.CharacterExp,
                                                                userData.CharacterLuck,
                                                                scoreData.LastBattleWinTime,
                                                                scoreData.LastRoundWinTime,
                                                                positionInfo.Point,
                                                                positionInfo.Position,
                                                                positionInfo.DiffGrade
                                                                );
            return model;
        }
    
        /// <summary>
        /// Used when no position info exists. The point is passed in directly.
        /// </summary>
        public RmcRankingUserModel BuildForHiddenRanking (uint playerID, UserDataEntry userData, UserRankMatchScoreDataEntry scoreData, uint point)
        {
            // The fixed true marks the row as the player's own, and the trailing zeros fill
            // Position and DiffGrade.
            RmcRankingUserModel model = new RmcRankingUserModel(
                true,
                playerID,
                userData.Name,
                userData.CharacterID,
                userData.CharacterExp,
                userData.CharacterLuck,
                scoreData.LastBattleWinTime,
                scoreData.LastRoundWinTime,
                point,
                0,
                0
            );
            
            return model;
        }
    }
    
    
    
}
