/*
 * Builds the analytics record sent when a stage of a challenge war field chain starts. Create
 * reads the current session entry, then fills the stage number, field, starting score, remaining
 * life and remaining rounds from the chain entry through an object initializer. The initializer's
 * setters also copy each value into LogEntry. LogFields is cached in a static list made of the
 * base fields followed by this log's five names.
 */
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.Model.Battle;
using Landetix.Model.City;
using TeldaRel.Transaction;
using System.Linq.Expressions;
using Landetix.Model;
using System.Linq;

namespace Landetix.HadoopLogs
{
    public class ChallengeWarFieldStartLog : ChallengeWarFieldLogBase
    {
        private static List<string> logFields = null;

        private uint stageCount;
        private uint fieldId;
        private uint resultScore;
        private uint remainingLife;
        private uint remainingTurn;

        public ChallengeWarFieldStartLog(UserChallengeWarFieldSessionDataEntry userChallengeWarFieldSessionDataEntry) : base(userChallengeWarFieldSessionDataEntry)
        {

        }
        
        public static ChallengeWarFieldStartLog Create(UserWarFieldChainDataEntry userWarFieldChainDataEntry)
        {
            // Uses the first session entry flagged Current as the base record for the log.
            UserChallengeWarFieldSessionDataEntry data = TeldaRel.Transaction.Dao.GetInstance<UserChallengeWarFieldSessionData>().GetFirstMatchedEntry<UserChallengeWarFieldSessionDataEntry>(e => e.Current);

            // Stage numbers count from 1 here, so ChainCount 0 logs stage 1 and ChainCount 2 logs
            // stage 3. When Characters is null, the chain's InitialTotalLife is logged instead of
            // a sum. Otherwise lives such as 80 and 20 give 100, and an empty list gives 0.
            return new ChallengeWarFieldStartLog(data)
            {
                StageCount = userWarFieldChainDataEntry.ChainCount + 1,
                FieldId = userWarFieldChainDataEntry.WarFieldID,
                ResultScore = userWarFieldChainDataEntry.InitialScore,
                RemainingLife = userWarFieldChainDataEntry.Characters == null ? userWarFieldChainDataEntry.InitialTotalLife : userWarFieldChainDataEntry.Characters.Select(c => c.Life).Aggregate(0u, (acc, life) => acc + life),
                RemainingTurn = userWarFieldChainDataEntry.RemainingRound,
            };
        }

        public override string LogId
        {
            get { return "050103"; }
        }
        
        public override string SakashoLogLabel
        {
            get { return "CHALLENGE_WAR_FIELD_START"; }
        }

        /// <summary>
        /// Built once on the first read and shared by every instance of this log type.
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
                        "stage_count",
                        "field_id",
                        "result_score",
                        "remaining_life",
                        "remaining_turn",
                    });
                }

                return logFields;
            }
        }

        /// <summary>
        /// Each setter keeps its field and LogEntry key in step; the key strings must match the
        /// names added to LogFields.
        /// </summary>
        public uint StageCount
        {
            get
            {
                return stageCount;
            }

            set
            {
                stageCount = value;
                LogEntry["stage_count"] = stageCount;
            }
        }

        public uint FieldId
        {
            get
            {
                return fieldId;
            }

            set
            {
                fieldId = value;
                LogEntry["field_id"] = fieldId;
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

        public uint RemainingLife
        {
            get
            {
                return remainingLife;
            }

            set
            {
                remainingLife = value;
                LogEntry["remaining_life"] = remainingLife;
            }
        }

        /// <summary>
        /// remaining_turn is filled from the chain's RemainingRound in Create.
        /// </summary>
        public uint RemainingTurn
        {
            get
            {
                return remainingTurn;
            }

            set
            {
                remainingTurn = value;
                LogEntry["remaining_turn"] = remainingTurn;
            }
        }
    }
}
