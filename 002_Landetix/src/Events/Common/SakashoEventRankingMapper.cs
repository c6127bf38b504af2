/*
 * Adapts the ranking master entry for one event ID to ISakashoRankingMapper. The entry is looked
 * up from the heap manager on first use and cached. Each property reads from that entry and yields
 * null, or RankingModeType.None for Mode, when no entry exists.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.Ranking;

namespace Landetix.Events.Common
{
    public class SakashoEventRankingMapper : ISakashoRankingMapper
    {
        private int eventID;
        private RankingMasterEntry _rankingMaster;

        public SakashoEventRankingMapper(int eventID)
        {
            this.eventID = eventID;
            _rankingMaster = null;
        }

        private RankingMasterEntry rankingMaster
        {
            get
            {
                // A null lookup result is never kept, so each later access repeats the lookup.
                if (null == _rankingMaster)
                {
                    RankingMaster rankingMasterRoot = (RankingMaster)TeldaRel.Transaction.HeapManager.Get(typeof(RankingMaster).ToString());
                    _rankingMaster = rankingMasterRoot.FindByEventID(eventID);
                }
                return _rankingMaster;
            }
        }

        public string RankingKey
        {
            get
            {
                return rankingMaster?.Key;
            }
        }

        public long? OpenedAt
        {
            get
            {
                return rankingMaster?.OpenedAt;
            }
        }

        public RankingModeType Mode
        {
            get
            {
                return rankingMaster == null ? RankingModeType.None : rankingMaster.Mode;
            }
        }
    }
}
