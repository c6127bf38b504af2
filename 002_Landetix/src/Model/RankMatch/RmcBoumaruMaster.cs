/*
 * Defines the section names of the rank-match master data; each string is both a key requested
 * from the server and the key that RmcTransactionAPI.DeserializeBoumaruMaster looks up in the
 * response.
 */
using TeldaRel;
using MiniJSON;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MasterData;

namespace Landetix.Model.RankMatch
{
	#region RmcBoumaruMaster

	public class RmcBoumaruMaster
	{
		public const string EventPeriod = "EventPeriod";
		public const string FevertimePeriod = "FevertimePeriod";
		public const string MatchMakingParam = "MatchMakingParam";
		public const string MatchMakingBasicRate = "MatchMakingBasicRate";
		public const string LeagueMakingParam = "LeagueMakingParam";
		public const string DeterminationRivalSpotParam = "DeterminationRivalSpotParam";
		public const string TermReward = "TermReward";
		public const string RewardSets = "RewardSet";
		public const string Misc = "Misc";

		/// <summary>
		/// Lists every section, so RmcTransactionAPI.GetAllBoumaruMaster requests all nine in one
		/// transaction. RewardSets sends and matches "RewardSet", the string value, not the field
		/// name.
		/// </summary>
		public static readonly string[] All = { EventPeriod, FevertimePeriod, MatchMakingParam
			, MatchMakingBasicRate, LeagueMakingParam, DeterminationRivalSpotParam
				, TermReward, RewardSets, Misc
		};
	}

	#endregion
}
