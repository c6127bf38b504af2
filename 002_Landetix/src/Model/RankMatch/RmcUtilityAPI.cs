/*
 * Builds short debug strings for rank-match units, opponents and battle results, and works out
 * which of the player's decks is currently attacking in a rank match. FindAttackingDeckIDs reads
 * the current Unix time once and passes it through a chain of gates: an open event, the player's
 * rank-match record and participation in that event, a live session not in the NotInRound state,
 * and the time falling inside a listed event period. The first gate that fails returns an empty
 * list. IsAttackingNow is a membership test on that result.
 */
using System.Collections.Generic;

using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.Model.Battle;

namespace Landetix.Model.RankMatch
{
    public static class RmcUtilityAPI
    {
        /// <summary>
        /// Produces "Unit:{id}, Main:{name} Members:" followed by "name(life), " for each
        /// character, so the string always ends with a trailing comma and space, e.g. "Unit:2,
        /// Main:A Members:A(120), B(80), ".
        /// </summary>
        public static string ToShortString(IRmcUnitModel unit)
        {
            if (unit == null)
            {
                return "NULL";
            }

            string shortString = string.Format("Unit:{0}, Main:{1} ", unit.UnitID, unit.MainCharacter.Name);

            shortString += "Members:";
            foreach (var character in unit.Characters.Values)
            {
                shortString += string.Format("{0}({1}), ",
                   character.Name, character.CurrentLife);
            }

            return shortString;
        }


        /// <summary>
        /// The spot name comes from RmcParams for spotID. The rival marker and the nested unit
        /// summary become empty strings when they do not apply, so the format's spacing stays
        /// fixed.
        /// </summary>
        public static string ToShortString(RmcOpponentModel opponent, uint spotID, bool bShowUnitData = false)
        {
            if (opponent == null)
            {
                return "NULL";
            }

            string shortString =
                string.Format("{0} Name:{1}(ID:{2}) Main:{3} {4} {5}",
                    RmcParams.SpotNameBySpotID(spotID),
                    opponent.Name, opponent.PlayerID,
                    opponent.UnitModel.MainCharacter.Name, opponent.IsRival ? "RIVAL" : string.Empty,
                    bShowUnitData ? "Unit: " + ToShortString(opponent.UnitModel) : string.Empty);


      return shortString;
        }


        public static string ToShortString(BattleResult result)
        {
            // Side 1 winning selects the first label; any other value from GetWonSide selects the
            // second.
            string shortString = string.Format("{0} ", (result.GetWonSide() == 1) ? "勝利" : "敗北");

            shortString += "キャラクター状態\n";
            // Lists only the attacking side's characters, one line each with HP and battle-skill
            // gauge.
            foreach (var attackingChara in result.AttackingUnitCharacters)
            {
                shortString += string.Format("{0} HP:{1} BP:{2}\n",
                  attackingChara.Name, attackingChara.CurrentLife,
                  attackingChara.CurrentBtlSklGauge);
            }

            return shortString;
        }


        public static string ConvertHalfSizeNumericToFullSize(string str)
        {
            return StringUtility.ConvertHalfSizeNumericToFullSize(str);
        }


        public static List<byte> FindAttackingDeckIDs()
        {
            // One timestamp serves both the event lookup and the period check below, so both
            // decisions see the same moment.
            long unix = global::DateUtil.UnixTimeAsSecs();

            List<byte> attackingDeckIDs = new List<byte>();

            //ランク戦期間かどうか
            var eventID = RmcSystemAPI.AvailableEventID(unix);

            // -1 from AvailableEventID means no rank-match event covers this time.
            if (eventID == -1)
            {
                return attackingDeckIDs;
            }

            UserRankMatchDataEntry rmcEntry = null;

            var rmcDao = TeldaRel.Transaction.Dao.GetInstance<UserRankMatchData>();
            if (rmcDao != null)
            {
                var entries = rmcDao.Entries<UserRankMatchDataEntry>();

                if (entries.Count > 0)
                {
                    // Only the first entry is consulted; any further entries are ignored.
                    rmcEntry = entries[0];
                }
            }

            // UserRankMatchDataが無い場合はランク戦に参加していない
            if (rmcEntry == null)
            {
                return attackingDeckIDs;
            }

            // ランク戦に参加していない場合
            if (!rmcEntry.ParticipateEventHistory.Contains(eventID))
            {
                return attackingDeckIDs;
            }

            UserRankMatchSessionDataEntry sessionEntry = null;

            var rmcCurrentSessionDao = TeldaRel.Transaction.Dao.GetInstance<UserRankMatchSessionData>();

            if (rmcCurrentSessionDao != null)
            {
                var entries = rmcCurrentSessionDao.Entries<UserRankMatchSessionDataEntry>();

                if (entries.Count > 0)
                {
                    sessionEntry = entries[0];
                }
            }

            // ランク戦に参加していない場合
            if (sessionEntry == null)
            {
                return attackingDeckIDs;
            }

            if (sessionEntry.BattleState == (int)RmcBattleState.NotInRound)
            {
                return attackingDeckIDs;
            }

            // 予備日程では対戦相手を探さない
            bool isSeasonFinalDay = true;

            // The flag starts true and is cleared only when now falls inside some period entry,
            // with both ends inclusive; e.g. Start 100, End 200 and now 200 counts as inside. A
            // missing period table leaves it true, so no deck is reported.
            var eventPeriod = TeldaRel.Transaction.Dao.GetInstance<RmcEventPeriodData>();

            if (eventPeriod != null)
            {
                var entries = eventPeriod.Entries<RmcEventPeriodDataEntry>();
                foreach (var entry in entries)
                {
                    if (unix >= entry.Start && unix <= entry.End)
                    {
                        isSeasonFinalDay = false;
                        break;
                    }
                }
            }

            if (isSeasonFinalDay)
            {
                return attackingDeckIDs;
            }

            // シーズン途中(対戦相手選ばれている状態)で決闘中のデータがある場合
            attackingDeckIDs.Add(sessionEntry.DeckID);

            // The list holds at most one deck ID, the session's DeckID.
            return attackingDeckIDs;
        }


        public static bool IsAttackingNow(byte deckID)
        {
            // Re-runs every DAO lookup on each call; no result is cached.
            List<byte> attackingDeckIDs = FindAttackingDeckIDs();

            return attackingDeckIDs.Contains(deckID);
        }
    }
}
