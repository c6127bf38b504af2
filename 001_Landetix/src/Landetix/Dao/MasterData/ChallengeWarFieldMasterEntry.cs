/*
 * Reads one challenge war field row into the properties that back IChallengeWarFieldData. These
 * cover time bounds for the event and its rewards, a counting time, and group IDs for rankings,
 * score rewards and nav comments. They also cover condition, enemy trend, special effect, chain
 * config and score limit settings. All times are long, read with Convert.ToInt64. All IDs and
 * settings are uint, so a negative value throws an OverflowException during Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldMasterEntry : TeldaRel.Transaction.DaoEntry, IChallengeWarFieldData
	{
		public ChallengeWarFieldMasterEntry() {}

		public ChallengeWarFieldMasterEntry(IDictionary dict) : base(dict) {}

		public string BankName { get; private set; }

		public uint ChainConfigID { get; private set; }

		/// <summary>
		/// ClosedAt is what ChallengeWarFieldMaster.FindUnendedByTimestamp compares against;
		/// RewardClosedAt plays no part in that search.
		/// </summary>
		public long ClosedAt { get; private set; }

		public uint Condition { get; private set; }

		public long CountedAt { get; private set; }

		public uint EnemyTrend { get; private set; }

		public string EventName { get; private set; }

		/// <summary>
		/// The only nullable column: a null initial_cut_scene_id stays null rather than becoming 0,
		/// so callers can tell a row without a cut scene from one whose ID is 0.
		/// </summary>
		public uint? InitialCutSceneID { get; private set; }

		public long OpenedAt { get; private set; }

		public uint ScoreUpperLimit { get; private set; }

		public uint RankingRewardGroupID { get; private set; }

		public uint ScoreRewardGroupID { get; private set; }

		public uint NavCommentGroup { get; private set; }

		public uint SpecialEffect { get; private set; }

		public long RewardClosedAt { get; private set; }

		public long RewardOpenedAt { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			RewardClosedAt = Convert.ToInt64(dict["reward_closed_at"]);
			RewardOpenedAt = Convert.ToInt64(dict["reward_opened_at"]);
			BankName = Convert.ToString(dict["bank_name"]);
			ChainConfigID = Convert.ToUInt32(dict["chain_config_id"]);
			ClosedAt = Convert.ToInt64(dict["closed_at"]);
			Condition = Convert.ToUInt32(dict["condition"]);
			CountedAt = Convert.ToInt64(dict["counted_at"]);
			EnemyTrend = Convert.ToUInt32(dict["enemy_trend"]);
			EventName = Convert.ToString(dict["event_name"]);
			InitialCutSceneID = dict["initial_cut_scene_id"] == null ? (uint?)null : Convert.ToUInt32(dict["initial_cut_scene_id"]);
			OpenedAt = Convert.ToInt64(dict["opened_at"]);
			ScoreUpperLimit = Convert.ToUInt32(dict["score_upper_limit"]);
			RankingRewardGroupID = Convert.ToUInt32(dict["ranking_reward_group_id"]);
			ScoreRewardGroupID = Convert.ToUInt32(dict["score_reward_group_id"]);
			NavCommentGroup = Convert.ToUInt32(dict["nav_comment_group"]);
			SpecialEffect = Convert.ToUInt32(dict["special_effect"]);
		}
	}
}
