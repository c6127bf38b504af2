/*
 * Builds the analytics record sent when a challenge war field run ends. Create reads the current
 * session entry, sums the remaining life of the run's characters, and maps the run's outcome to
 * one of the ResultType codes through ConvertResultType. Each property setter stores its value and
 * mirrors it into LogEntry under the key that LogFields lists, so the outgoing entry matches the
 * declared fields. LogFields is built once per process into a static list that puts the base
 * fields ahead of this log's seven names.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using System.Linq;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.Model.City;

namespace Landetix.HadoopLogs
{
    public class ChallengeWarFieldResultLog : ChallengeWarFieldLogBase
    {
        /// <summary>
        /// Shared by every instance of this log; it stays null until the first LogFields read
        /// builds it.
        /// </summary>
        private static List<string> logFields = null;

        private int result;
        private uint resultScore;
        private int isHighestScore;
        private int totalBattleCount;
        private uint endedStageCount;
        private uint endedLife;
        private int playTime;
        
        /// <summary>
        /// Numeric codes written to the result field; ConvertResultType is the only code here that
        /// picks one.
        /// </summary>
        public enum ResultType
        {
            Win = 1001,
            LoseRoundLimit = 2002,
            LoseDefeatAll = 2003,
            Retire = 2004,
            TimeOver = 2005,
        }
        
        public ChallengeWarFieldResultLog(UserChallengeWarFieldSessionDataEntry userChallengeWarFieldSessionDataEntry) : base(userChallengeWarFieldSessionDataEntry)
        {
        }

        public static ChallengeWarFieldResultLog Create(UserWarFieldChainDataEntry userWarFieldChainDataEntry, uint score, bool isHighestScore)
        {
            // Takes the first session entry flagged Current; its EnteredAt is also the start point
            // for PlayTime below.
            UserChallengeWarFieldSessionDataEntry data = TeldaRel.Transaction.Dao.GetInstance<UserChallengeWarFieldSessionData>().GetFirstMatchedEntry<UserChallengeWarFieldSessionDataEntry>(e => e.Current);
            
            ChallengeWarFieldResultLog log = new ChallengeWarFieldResultLog(data);
            
            // Seeding Aggregate with 0u keeps the sum a uint and gives 0 for an empty character
            // list; lives 120, 0 and 35 give 155. The same total feeds both ConvertResultType and
            // EndedLife.
            var totalLife = userWarFieldChainDataEntry.Characters.Select(c => c.Life).Aggregate(0u, (acc, life) => acc + life);
            
            log.Result = ConvertResultType(userWarFieldChainDataEntry.Result, totalLife);
            log.ResultScore = score;
            log.IsHighestScore = isHighestScore ? 1 : 0;
            log.TotalBattleCount = (int)userWarFieldChainDataEntry.BattleCount;
            // A win counts ChainCount stages as finished, while any other outcome also counts the
            // stage the run stopped in: ChainCount 3 logs 3 on a win and 4 on a loss.
            if (userWarFieldChainDataEntry.Result == UserWarFieldChainDataEntry.ResultType.Win)
            {
                log.EndedStageCount = userWarFieldChainDataEntry.ChainCount;
            }
            else
            {
                log.EndedStageCount = userWarFieldChainDataEntry.ChainCount + 1;
            }

            log.EndedLife = totalLife;
            // Divides the elapsed time by 1000 with integer division, so with millisecond
            // timestamps a 95,400 ms gap logs 95.
            log.PlayTime = (int)((DateUtil.UnixTime() - data.EnteredAt) / 1000L);

            return log;
        }

        /// <summary>
        /// Win, TimeUp and Lose map directly to Win, TimeOver and Retire. Defeat is split by
        /// remaining life: a total of 0 gives LoseDefeatAll, and a total such as 40 gives
        /// LoseRoundLimit. Any other outcome keeps the starting value Win.
        /// </summary>
        public static int ConvertResultType(UserWarFieldChainDataEntry.ResultType chainResult, uint totalLife)
        {
            int result = (int)ResultType.Win;
            if(chainResult == UserWarFieldChainDataEntry.ResultType.Win)
            {
                result = (int)ResultType.Win;
            }
            else if(chainResult == UserWarFieldChainDataEntry.ResultType.TimeUp)
            {
                result = (int)ResultType.TimeOver;
            }
            else if(chainResult == UserWarFieldChainDataEntry.ResultType.Lose)
            {
                result = (int)ResultType.Retire;
            }
            else if(chainResult == UserWarFieldChainDataEntry.ResultType.Defeat)
            {
                if(totalLife == 0)
                {
                    result = (int)ResultType.LoseDefeatAll;
                }
                else
                {
                    result = (int)ResultType.LoseRoundLimit;
                }
            }

            return result;
        }

        public override string LogId
        {
            get { return "050106"; }
        }

        public override string SakashoLogLabel
        {
            get { return "CHALLENGE_WAR_FIELD_RESULT"; }
        }

        /// <summary>
        /// Copies BaseLogFields on the first read and appends this log's names. Later reads return
        /// the same cached list, so a caller that modifies it modifies it for all instances.
        /// </summary>
        public override List<string> LogFields
        {
            get 
            {
                if (logFields == null)
                {
                    logFields = new List<string>(BaseLogFields);
                    logFields.AddRange(new List<string>
                    {
                        "result",
                        "result_score",
                        "is_highest_score",
                        "total_battle_count",
                        "ended_stage_count",
                        "ended_life",
                        "play_time",
                    });
                }

                return logFields;
            }
        }

        /// <summary>
        /// Each setter below writes both the backing field and the matching LogEntry key. Assigning
        /// only the field would leave the entry that gets sent out of date.
        /// </summary>
        public int Result
        {
            get
            {
                return result;
            }

            set
            {
                result = value;
                LogEntry["result"] = result;
            }
        }

        public uint ResultScore
        {
            get
            {
                return resultScore;
            }
            
            set
            {
                resultScore = value;
                LogEntry["result_score"] = resultScore;
            }
        }

        /// <summary>
        /// Stored as 1 or 0 rather than bool; Create converts the flag.
        /// </summary>
        public int IsHighestScore
        {
            get
            {
                return isHighestScore;
            }

            set
            {
                isHighestScore = value;
                LogEntry["is_highest_score"] = isHighestScore;
            }
        }

        public int TotalBattleCount
        {
            get
            {
                return totalBattleCount;
            }

            set
            {
                totalBattleCount = value;
                LogEntry["total_battle_count"] = totalBattleCount;
            }
        }

        public uint EndedStageCount
        {
            get
            {
                return endedStageCount;
            }

            set
            {
                endedStageCount = value;
                LogEntry["ended_stage_count"] = endedStageCount;
            }
        }

        public uint EndedLife
        {
            get
            {
                return endedLife;
            }

            set
            {
                endedLife = value;
                LogEntry["ended_life"] = endedLife;
            }
        }

        /// <summary>
        /// Holds the whole seconds computed in Create, cast down from the long difference.
        /// </summary>
        public int PlayTime
        {
            get
            {
                return playTime;
            }

            set
            {
                playTime = value;
                LogEntry["play_time"] = playTime;
            }
        }
    }
}
