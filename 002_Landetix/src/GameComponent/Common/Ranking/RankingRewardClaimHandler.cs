/*
 * Grants the reward for a player's ranking result once, recording the outcome in CurrentState.
 * Process runs a coroutine that checks the claim window, loads the rank ranges, reads the stored
 * result and, unless it is already valid, runs a temporary TRankingResultUpdater to refresh it. A
 * valid or no-record result whose rank falls in a range with rewards is turned into gifts, given,
 * and marked as claimed. Every exit goes through Finish, which calls the caller's callback at most
 * once; starting a second run on the same handler throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TeldaRel;
using TeldaRel.Transaction;

using Landetix;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Model;
using Landetix.Model.Ranking;
using Landetix.TransactionObject;
using Landetix.Model.Item;

namespace Landetix.GameComponent.Common.Ranking
{
	/// <summary>
	/// Subclasses supply the rank ranges of a reward group, the rewards of one range, and the
	/// stored, claimable result for a ranking key.
	/// </summary>
	public abstract class RankingRewardClaimHandler<TRankingResultUpdater, TEvaluationRangeToRewardSetMappingData, TEvaluationRewardData> : GameBehaviour
		where TRankingResultUpdater : GameBehaviour, IRankingResultUpdater
		where TEvaluationRangeToRewardSetMappingData : IEvaluationRangeToRewardSetMappingData
		where TEvaluationRewardData : IEvaluationRewardData
	{
		/// <summary>
		/// Init until the first run and Processing while it runs; each of the others is an end
		/// state set just before Finish.
		/// </summary>
		public enum State {
			Init,
			Processing,
			BeforeTerm,
			Expired,
			AlreadyClaimed,
			InvalidUserRank,
			OutOfRange,
			Success
		}

		private ISakashoRankingMapper rankingMapper;
		private IRewardSchedule rewardSchedule;
		private uint rewardGroupID;
		private Action callback;
		private List<TEvaluationRangeToRewardSetMappingData> evaluationRangeToRewardSetMappingDataList;
		/// <summary>
		/// The latest known result: first the stored entry, then whatever the updater hands back.
		/// </summary>
		private IUserRankingRank userRankingRank;
		private GiftBundleListModel giftBundleListModel;

		private State _currentState = State.Init;
		public State CurrentState {
			get{ return _currentState; }
			protected set { _currentState = value; }
		}

		protected abstract List<TEvaluationRangeToRewardSetMappingData> GetEvaluationRangeToRewardSetMappingDataList(uint rewardGroupID);
		protected abstract List<TEvaluationRewardData> GetEvaluationRewardDataList(TEvaluationRangeToRewardSetMappingData rankingRankRangeToRewardSetMapping);
		protected abstract IUserRankingRankClaim GetUserRanking(string key);

		protected RankingRewardClaimHandler()
		{
		}

		/// <summary>
		/// Gives the rank of the updater's result or, without an update, of the stored entry; 0 if
		/// neither exists.
		/// </summary>
		public int UserRank {
			get {
				if (this.userRankingRank == null) return 0;
				return this.userRankingRank.Rank;
			}
		}

		public List<AbstractGiftModel> GiftList {
			get {
				// Empty until gifts are given, so it stays empty for every end state but Success.
				if (this.giftBundleListModel == null) return new List<AbstractGiftModel>();
				return this.giftBundleListModel.GetGiftList();
			}
		}

		public void Process(ISakashoRankingMapper rankingMapper, IRewardSchedule rewardSchedule, uint rewardGroupID, long time, Action callback)
		{
			StartCoroutine(ProcessRoutine(rankingMapper, rewardSchedule, rewardGroupID, time, callback));
		}

		private IEnumerator ProcessRoutine(ISakashoRankingMapper rankingMapper, IRewardSchedule rewardSchedule, uint rewardGroupID, long time, Action callback)
		{
			if (CurrentState != State.Init) throw new Exception("Cant process twice.");

			this.rankingMapper = rankingMapper;
			this.rewardSchedule = rewardSchedule;
			this.rewardGroupID = rewardGroupID;
			this.callback = callback;

			this.evaluationRangeToRewardSetMappingDataList = null;
			this.userRankingRank = null;
			this.giftBundleListModel = null;

			CurrentState = State.Processing;

			if (this.ValidateTerm(time) == false) {
				Finish();
				yield break;
			}

			// 順位に対する報酬リストを取得する
			this.evaluationRangeToRewardSetMappingDataList = GetEvaluationRangeToRewardSetMappingDataList(this.rewardGroupID);

			// 順位結果を取得する
			var userRankingResultData = GetUserRanking();
			this.userRankingRank = userRankingResultData;

			// 報酬受領済みならもらわない
			if (userRankingResultData != null && userRankingResultData.IsClaimed) {
				CurrentState = State.AlreadyClaimed;
				Finish();
				yield break;
			}

			// Anything not ValidConfirmed is refreshed; the entry is then read again, because the
			// updater may have inserted one.
			if (userRankingResultData == null || userRankingResultData.Status != UserRankingRankStatusType.ValidConfirmed) {
				yield return StartCoroutine(UpdateUserRankingResultRoutine(rankingMapper));
				userRankingResultData = GetUserRanking();
			}

			// If the re-read finds no stored entry, the updater's in-memory result supplies status
			// and rank; with neither, rank stays -1 and a null status counts as invalid.
			UserRankingRankStatusType? status = null;
			int rank = -1;
			if (userRankingResultData != null) {
				status = userRankingResultData.Status;
				rank = userRankingResultData.Rank;
			} else if (this.userRankingRank != null) {
				status = this.userRankingRank.Status;
				rank = this.userRankingRank.Rank;
			}

			// 不正な順位状態
			if (status == null || 
				(status.GetValueOrDefault() != UserRankingRankStatusType.ValidConfirmed && status.GetValueOrDefault() != UserRankingRankStatusType.NoRecordConfirmed)) {
				CurrentState = State.InvalidUserRank;
				Finish();
				yield break;
			}

			// 順位が報酬範囲外か
			TEvaluationRangeToRewardSetMappingData selectedEvaluationRangeToRewardSetMapping = this.evaluationRangeToRewardSetMappingDataList.Find(delegate(TEvaluationRangeToRewardSetMappingData evaluationRangeToRewardSetMapping) {
				// Ranges are inclusive at both ends and the first match in list order wins; for
				// example rank 3 falls in a range of 1 to 3.
				return evaluationRangeToRewardSetMapping.MinEvaluation <= rank && rank <= evaluationRangeToRewardSetMapping.MaxEvaluation;
			});
			if (selectedEvaluationRangeToRewardSetMapping == null) {
				CurrentState = State.OutOfRange;
				// Out of range still marks the entry claimed, so later runs stop at
				// AlreadyClaimed.
				if (userRankingResultData != null) {
					userRankingResultData.IsClaimed = true;
				}
				Finish();
				yield break;
			}

			List<TEvaluationRewardData> rewardDataList = GetEvaluationRewardDataList(selectedEvaluationRangeToRewardSetMapping);
			if (rewardDataList.Count == 0) {
				CurrentState = State.OutOfRange;
				if (userRankingResultData != null) {
					userRankingResultData.IsClaimed = true;
				}
				Finish();
				yield break;
			}

			// Gifts are given only for a stored entry, which carries the claimed flag; an
			// in-memory result from the updater ends here as InvalidUserRank.
			if (userRankingResultData == null) {
				CurrentState = State.InvalidUserRank;
				Finish();
				yield break;
			}

			List<uint> giftIDs = new List<uint>();
			rewardDataList.ForEach(delegate(TEvaluationRewardData rewardData) {
				giftIDs.Add(rewardData.GiftID);
			});
			this.giftBundleListModel = new GiftBundleListModelBuilder().BuildByGiftIDs(giftIDs);
			this.giftBundleListModel.Give();

			CurrentState = State.Success;

			userRankingResultData.IsClaimed = true;

			Finish();
		}

		/// <summary>
		/// Close is checked before open, so only a time inside the reward window passes.
		/// </summary>
		private bool ValidateTerm(long time)
		{
			// 報酬受け取りタイミングが有効期限切れか
			if (this.rewardSchedule.IsAfterClose(time)) {
				CurrentState = State.Expired;
				return false;
			}

			// 報酬受け取りタイミングが有効期限前か
			if (this.rewardSchedule.IsBeforeOpen(time)) {
				CurrentState = State.BeforeTerm;
				return false;
			}
			return true;
		}

		private IUserRankingRankClaim GetUserRanking()
		{
			return GetUserRanking(this.rankingMapper.RankingKey);
		}

		private IEnumerator UpdateUserRankingResultRoutine(ISakashoRankingMapper rankingMapper)
		{
			// The updater is added as a temporary component on the same GameObject, polled each
			// frame until its callback runs, then destroyed.
			TRankingResultUpdater userRankingResultUpdater = gameObject.AddComponent<TRankingResultUpdater> ();

			bool waiting = true;
			userRankingResultUpdater.Process(rankingMapper, delegate(IUserRankingRank resultRankingRank) {
				waiting = false;
				this.userRankingRank = resultRankingRank;
			});

			while (waiting) {
				yield return null;
			}

			UnityEngine.Object.Destroy(userRankingResultUpdater);
		}

		private void Finish()
		{
			Debug.Log("RankingRewardClaimHandler.Finish CurrentState: " + CurrentState);

			// Clearing the callback keeps it from running twice.
			if (callback != null) {
				callback();
				callback = null;
			}
		}
	}
}
