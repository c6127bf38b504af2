/*
 * Builds the analytics record sent when the challenge war field top page is shown. It is
 * constructed from the master entry and adds no fields beyond the base set.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.City;

namespace Landetix.HadoopLogs
{
    public class ChallengeWarFieldTopPageViewLog : ChallengeWarFieldLogBase
    {
        private static List<string> logFields = null;

        public ChallengeWarFieldTopPageViewLog(ChallengeWarFieldMasterEntry challengeWarFieldMaster) : base (challengeWarFieldMaster)
        {

        }

        /// <summary>
        /// Only wraps the constructor, giving this log the same Create entry point as the start and
        /// result logs.
        /// </summary>
        public static ChallengeWarFieldTopPageViewLog Create(ChallengeWarFieldMasterEntry challengeWarFieldMaster)
        {
            ChallengeWarFieldTopPageViewLog log = new ChallengeWarFieldTopPageViewLog(challengeWarFieldMaster);

            return log;
        }

        public override string LogId
        {
            get { return "050101"; }
        }

        public override string SakashoLogLabel
        {
            get { return "CHALLENGE_WAR_FIELD_TOP_PAGE_VIEW"; }
        }

        /// <summary>
        /// Copies BaseLogFields once into a static list without adding names, so this log declares
        /// exactly the base set.
        /// </summary>
        public override List<string> LogFields
        {
            get 
            {
                if (logFields == null)
                {
                    logFields = new List<string>(BaseLogFields);
                }

                return logFields;
            }
        }
    }
}
