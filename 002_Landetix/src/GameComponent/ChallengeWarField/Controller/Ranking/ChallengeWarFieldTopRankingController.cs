/*
 * Drives the top ranking screen. The first ShowRanking adds a ChallengeWarFieldRankingWithCache
 * component, starts loading both rankings, and wires the child ChallengeWarFieldTopRankingView to
 * that cache. Every ShowRanking then shows the friends list and waits for it to finish. It passes
 * the player's own entry saved by the previous call so the view can animate a rank change, then
 * saves the new entry in HeapManager for the next call. Initialize must run before ShowRanking,
 * and ShowRanking before HideRanking, because each uses state the earlier one sets.
 */
using System.Collections;

using TeldaRel.Transaction;

using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
using Landetix.GameComponent.Common.Ranking;
using Landetix.Model.Ranking;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
	public class ChallengeWarFieldTopRankingController
	: GameBehaviour
	{
		private ISakashoRankingMapper sakashoRankingMapper;
		private ChallengeWarFieldRankingWithCache rankingWithCache;
		private int rankingCacheExpirationInSec;

		private ChallengeWarFieldTopRankingView topRankingView;

		private ChallengeWarFieldTopProfileController profileController;

		/// <summary>
		/// HeapManager key under which the player's own friends-ranking entry survives between
		/// ShowRanking calls, even across instances.
		/// </summary>
		private static string selfFriendItemDataKey = "ChallengeWarFieldTopRankingController.SelfFriendItemData";

		public void Initialize(UnityEngine.GameObject uiRootGO, ISakashoRankingMapper rankingMapper, int rankingCacheExpirationInSec, ChallengeWarFieldTopProfileController profileController = null)
		{
			this.sakashoRankingMapper = rankingMapper;
			this.rankingCacheExpirationInSec = rankingCacheExpirationInSec;
			this.profileController = profileController;
		}

		public void ShowRanking(System.Action callback, bool enableRankChangeAnimation = false)
		{
			this.StartCoroutine(ShowRankingRoutine(callback, enableRankChangeAnimation));
		}

		private IEnumerator ShowRankingRoutine(System.Action callback, bool enableRankChangeAnimation)
		{
			if (this.rankingWithCache == null)
			{
				this.rankingWithCache = this.gameObject.AddComponent<ChallengeWarFieldRankingWithCache>();
				this.rankingWithCache.Initialize(this.sakashoRankingMapper, this.rankingCacheExpirationInSec);
				// The callbacks are empty: these calls only start fetching both rankings early, so
				// later mode switches can draw on the cache.
				this.rankingWithCache.GetTopRanks((topRanksResult, ranksAroundSelfResult) => { });
				this.rankingWithCache.GetFriends(friendModels => { });

				this.topRankingView = this.GetComponentInChildren<ChallengeWarFieldTopRankingView>();
				this.topRankingView.Initialize(this.sakashoRankingMapper, this.rankingWithCache, this.profileController);
			}

			IChallengeWarFieldRankingItemData lastSelfFriendItemData = null;
			// The cached entry is removed on every call, even with animation off. It is handed to
			// the view only when enableRankChangeAnimation is true, so one saved entry is never
			// replayed twice.
			var lastSelfFriendItemDataCache = HeapManager.Get(selfFriendItemDataKey);
			HeapManager.Remove(selfFriendItemDataKey);
			if (enableRankChangeAnimation && lastSelfFriendItemDataCache != null)
			{
				lastSelfFriendItemData = lastSelfFriendItemDataCache as IChallengeWarFieldRankingItemData;
			}

			bool waiting = true;
			// The view is told to show friends only after the cache has delivered the list. The
			// list argument is unused because the view fetches it again through the same cache.
			this.rankingWithCache.GetFriends(friendModelList =>
			{
				this.topRankingView.ShowFriends(lastSelfFriendItemData, () => { waiting = false; });
			});

			while (waiting)
			{
				yield return null;
			}

			var selfFriendItemData = this.topRankingView.SelfFriendItemData;
			// Saved only when the view has a self entry; otherwise the key stays removed and the
			// next animated call passes null.
			if (selfFriendItemData != null)
			{
				HeapManager.Add(selfFriendItemDataKey, selfFriendItemData);
			}

			if (callback != null)
			{
				callback();
			}
		}

		public void HideRanking(System.Action callback)
		{
			this.topRankingView.Hide(callback);
		}

		private void OnDestroy()
		{
			// Removes the cache component and the view's GameObject that this controller set up in
			// ShowRankingRoutine.
			if (this.rankingWithCache != null)
			{
				Destroy(this.rankingWithCache);
				this.rankingWithCache = null;
			}

			if (this.topRankingView != null)
			{
				Destroy(this.topRankingView.gameObject);
				this.topRankingView = null;
			}
		}
	}
}
