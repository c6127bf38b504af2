/*
 * Decides and grants a one-time score reward: Process checks the reward schedule, reads the
 * player's score and claim record through abstract hooks, finds the score range in the reward
 * group, and gives that range's gifts. Subclasses choose the data types and supply the four
 * lookups. The outcome is left in CurrentState and GiftList, both set before the callback runs.
 */
using System;
using System.Collections.Generic;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Ranking;
using Landetix.Model.Item;

namespace Landetix.GameComponent.Common.Ranking
{
	/// <summary>
	/// Grants the gifts of the score range that holds the player's score, once per ranking key,
	/// in the same steps as RankingRewardClaimHandler grants those of a rank range.
	/// </summary>
	public abstract class ScoreRewardClaimHandler<TEvaluationRangeToRewardSetMappingData, TEvaluationRewardData> : GameBehaviour
		where TEvaluationRangeToRewardSetMappingData : IEvaluationRangeToRewardSetMappingData
		where TEvaluationRewardData : IEvaluationRewardData
	{
		/// <summary>
		/// Init holds until Process starts and Processing only during it; every later value is a
		/// final result.
		/// </summary>
		public enum State {
			Init,
			Processing,
			BeforeTerm,
			Expired,
			AlreadyClaimed,
			OutOfRange,
			Success
		}

		private GiftBundleListModel giftBundleListModel;

		private State _currentState = State.Init;
		public State CurrentState {
			get{ return _currentState; }
			protected set { _currentState = value; }
		}

		/// <summary>
		/// The hooks a subclass fills in: a group's score ranges, a range's rewards, the player's
		/// score, and the claim record.
		/// </summary>
		protected abstract List<TEvaluationRangeToRewardSetMappingData> GetEvaluationRangeToRewardSetMappingDataList(uint rewardGroupID);
		protected abstract List<TEvaluationRewardData> GetEvaluationRewardDataList(TEvaluationRangeToRewardSetMappingData rankingRankRangeToRewardSetMapping);
		protected abstract int GetUserScore(ISakashoRankingMapper rankingMapper);
		protected abstract IUserScoreClaim GetUserScoreClaim(ISakashoRankingMapper rankingMapper);

		/// <summary> The score the claim was judged on (0 before it is read). </summary>
		public int UserScore { get; private set; }

		public List<AbstractGiftModel> GiftList {
			get {
				// An empty list until a Success builds the bundle.
				if (this.giftBundleListModel == null) return new List<AbstractGiftModel>();
				return this.giftBundleListModel.GetGiftList();
			}
		}

		public void Process(ISakashoRankingMapper rankingMapper, IRewardSchedule rewardSchedule, uint rewardGroupID, long time, Action callback)
		{
			// One handler serves one claim; a second Process throws.
			if (CurrentState != State.Init) throw new Exception("Cant process twice.");
			CurrentState = State.Processing;
			CurrentState = Claim(rankingMapper, rewardSchedule, rewardGroupID, time);
			Debug.Log("ScoreRewardClaimHandler.Finish CurrentState: " + CurrentState);
			if (callback != null) {
				callback();
			}
		}

		private State Claim(ISakashoRankingMapper rankingMapper, IRewardSchedule rewardSchedule, uint rewardGroupID, long time)
		{
			// The schedule is checked before the score is read, so UserScore stays 0 for Expired
			// and BeforeTerm.
			if (rewardSchedule.IsAfterClose(time)) return State.Expired;
			if (rewardSchedule.IsBeforeOpen(time)) return State.BeforeTerm;

			int score = GetUserScore(rankingMapper);
			this.UserScore = score;
			IUserScoreClaim claim = GetUserScoreClaim(rankingMapper);
			// A record already claimed stops here, before any range lookup, so its gifts are never
			// given again.
			if (claim.IsClaimed) return State.AlreadyClaimed;

			// A score outside every range, or a range without gifts, is claimed so that it is not
			// evaluated again.
			TEvaluationRangeToRewardSetMappingData mapping = GetEvaluationRangeToRewardSetMappingDataList(rewardGroupID).Find(delegate(TEvaluationRangeToRewardSetMappingData range) {
				// Both bounds are inclusive: with ranges 0-99 and 100-199, a score of 100 falls in
				// the second. Find keeps the first match, so with overlapping ranges the earlier
				// one wins.
				return range.MinEvaluation <= score && score <= range.MaxEvaluation;
			});
			List<TEvaluationRewardData> rewardDataList = mapping == null ? new List<TEvaluationRewardData>() : GetEvaluationRewardDataList(mapping);
			if (rewardDataList.Count == 0) {
				claim.IsClaimed = true;
				return State.OutOfRange;
			}

			List<uint> giftIDs = rewardDataList.ConvertAll(rewardData => rewardData.GiftID);
			this.giftBundleListModel = new GiftBundleListModelBuilder().BuildByGiftIDs(giftIDs);
			// The gifts are given before the record is marked claimed.
			this.giftBundleListModel.Give();
			claim.IsClaimed = true;
			return State.Success;
		}
	}
}
