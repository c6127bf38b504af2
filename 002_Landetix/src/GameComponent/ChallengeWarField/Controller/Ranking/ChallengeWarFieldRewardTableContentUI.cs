/*
 * Renders one row of the reward table: a rank or score heading chosen by the mode, plus up to
 * itemRootGameObjects.Count reward entries. InitRewardItems builds the entries once, one per root;
 * Start and both Setup overloads call it, so setup works even before Start runs. One Setup takes a
 * range gift from a reward list, and the other takes a plain gift list with one evaluation value.
 * Both fill the heading, then SetupRewardItems fills the entries in order, hides the spare ones,
 * centres the grid and sends one item log per gift shown. Show reveals the row.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using Landetix.GameComponent.Common.Ranking;
using Landetix.HadoopLogs;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    public class ChallengeWarFieldRewardTableContentUI : GameBehaviour
    {
        [SerializeField] private UIWidget rankRangeWidget;
        [SerializeField] private UILabel rankRangeLabel;
        [SerializeField] private string rankRangeFormat;
        [SerializeField] private string singleRankFormat;

        [SerializeField] private UIWidget scoreRangeWidget;
        [SerializeField] private UILabel scoreRangeLabel;
        [SerializeField] private string scoreRangeFormat;
		[SerializeField] private string outOfRangeScoreStr;

        [SerializeField] private UIGrid itemGrid;
        [SerializeField] private List<GameObject> itemRootGameObjects;
        [SerializeField] private GameObject rewardItemPrefab;

		[SerializeField] private AnimatedAlpha contentAnimatedAlpha;
		[SerializeField] private Animation selfAnimation;

        /// <summary>
        /// Holds one entry per item root. It is null until InitRewardItems first runs.
        /// </summary>
        private List<ChallengeWarFieldRewardItemUI> rewardItems;

		/// <summary>
		/// Holds the last gift list given to Setup. SetupRewardItems reads its gifts by position,
		/// one per entry.
		/// </summary>
		private List<AbstractGiftModel> gifts;

        protected void Start()
        {
            InitRewardItems();
        }

		public void Setup(IEvaluationRangeGift rangeGift, ChallengeWarFieldRewardUIMode mode)
        {
			// A null range gift hides the whole row and leaves the entries untouched.
			if (rangeGift == null)
            {
                gameObject.SetActive(false);
                return;
            }

			gifts = rangeGift.Gifts;

			gameObject.SetActive(true);
			InitRewardItems();

            if (mode == ChallengeWarFieldRewardUIMode.Rank)
            {
                if (rankRangeWidget != null)
                {
                    rankRangeWidget.gameObject.SetActive(true);
                }

                if (scoreRangeWidget != null)
                {
                    scoreRangeWidget.gameObject.SetActive(false);
                }

                if (rankRangeLabel != null)
                {
                    // Equal bounds mean a single rank. For example, min 3 and max 3 use
                    // singleRankFormat with 3, while min 4 and max 10 use rankRangeFormat with 4
                    // and 10.
                    if (rangeGift.MinEvaluation == rangeGift.MaxEvaluation)
                    {
                        rankRangeLabel.text = string.Format(singleRankFormat, rangeGift.MinEvaluation);
                    }
                    else
                    {
                        rankRangeLabel.text = string.Format(rankRangeFormat, rangeGift.MinEvaluation, rangeGift.MaxEvaluation);
                    }
                }
            }
            else
            {
                if (rankRangeWidget != null)
                {
                    rankRangeWidget.gameObject.SetActive(false);
                }

                if (scoreRangeWidget != null)
                {
                    scoreRangeWidget.gameObject.SetActive(true);
                }

                if (scoreRangeLabel != null)
                {
                    // Score mode shows only the lower bound, MinEvaluation.
                    scoreRangeLabel.text = string.Format(scoreRangeFormat, rangeGift.MinEvaluation);
                }
            }

			SetupRewardItems (gifts);

			// Only this overload resets the row to transparent, so the row stays invisible until
			// Show runs.
			contentAnimatedAlpha.alpha = 0.0f;
        }

        /// <summary>
        /// Shows the gifts for a single evaluation value rather than for a min–max range.
        /// </summary>
        public void Setup(List<AbstractGiftModel> gifts, int evaluation, ChallengeWarFieldRewardUIMode mode)
        {
			if (gifts == null)
            {
                gameObject.SetActive(false);
                return;
            }

			this.gifts = gifts;

			gameObject.SetActive(true);
            InitRewardItems();

            if (mode == ChallengeWarFieldRewardUIMode.Rank)
            {
                if (rankRangeWidget != null)
                {
                    rankRangeWidget.gameObject.SetActive(true);
                }

                if (scoreRangeWidget != null)
                {
                    scoreRangeWidget.gameObject.SetActive(false);
                }

                if (rankRangeLabel != null)
                {
                    // In rank mode this overload always uses singleRankFormat, because it has no
                    // range.
                    rankRangeLabel.text = string.Format(singleRankFormat, evaluation);
                }
            }
            else
            {
                if (rankRangeWidget != null)
                {
                    rankRangeWidget.gameObject.SetActive(false);
                }

                if (scoreRangeWidget != null)
                {
                    scoreRangeWidget.gameObject.SetActive(true);
                }

                if (scoreRangeLabel != null)
                {
					// A zero or negative evaluation shows outOfRangeScoreStr instead of a number.
					if (evaluation > 0)
					{
						scoreRangeLabel.text = string.Format(scoreRangeFormat, evaluation);
					}
					else
					{
						scoreRangeLabel.text = this.outOfRangeScoreStr;
					}
                }
            }

			SetupRewardItems (this.gifts);
        }

		public void Show()
		{
			// Show prefers the RewardsFade clip on selfAnimation. The alpha is set straight to 1
			// only when no animation is assigned, and if neither is assigned nothing changes.
			if (this.selfAnimation != null) {
                this.selfAnimation.Play("RewardsFade");
			} else if (this.contentAnimatedAlpha != null) {
				this.contentAnimatedAlpha.alpha = 1.0f;
            }
		}

		private void SetupRewardItems(List<AbstractGiftModel> gifts)
        {
            int index = 0;
			// For an empty list lastIndex is -1, so every entry is hidden and the grid is not
			// moved.
			int lastIndex = gifts.Count - 1;

            foreach (var itemUI in rewardItems)
            {
				// Gifts are matched to entries by position. With 3 entries and 5 gifts, gifts 0–2
				// are shown and the other two are neither shown nor logged. With 3 entries and 2
				// gifts, the third entry is hidden through Setup(null, 0).
				if (index <= lastIndex) {
				AbstractGiftModel gift = gifts[index];
                    itemUI.Setup(gift.ItemModel, gift.Amount);
                    // A log is sent each time a gift is placed, so setting up the same row again
                    // sends it again.
                    SendHadoopGetItemLog(gift);
                } else {
                    itemUI.Setup(null, 0);
                }

                ++index;
            }

			if (gifts.Count > 0) {

				// Shifts the grid so the shown entries are centred. With cellWidth 100 and 3
				// entries shown, x = -(3 - 1) * 50 = -100. Gifts beyond the number of roots are
				// not counted.
				var itemCount = Mathf.Min(this.itemRootGameObjects.Count, gifts.Count);
				var x = -(float)(itemCount - 1) * (this.itemGrid.cellWidth * 0.5f);

				var pos = this.itemGrid.transform.localPosition;
				pos.x = x;
				this.itemGrid.transform.localPosition = pos;
            }
        }

        private void InitRewardItems()
        {
			// This guard means the entries are created only once, however often Start and Setup
			// call the method.
			if (rewardItems == null) {

				rewardItems = new List<ChallengeWarFieldRewardItemUI>();

				this.itemRootGameObjects.ForEach ((go) => {

					var itemGo = NGUITools.AddChild(go, rewardItemPrefab);
					var itemUI = itemGo.GetComponent<ChallengeWarFieldRewardItemUI>();
					// Initialize leaves each new entry inactive until its own Setup runs.
					itemUI.Initialize();
					rewardItems.Add(itemUI);					

				});

			}
        }

        private void SendHadoopGetItemLog(AbstractGiftModel gift)
        {
            if (gift == null)
                return;

			// The gift's type ID, element ID and amount are cast to int. The item name is read
			// through gift.ItemModel, so ItemModel must be non-null here.
			var itemLog = new GetItemLog(
				(int)gift.ItemType.TypeID,
				(int)gift.ElementID,
				GetItemLog.ItemFromType.CHALLENGE_WAR_FIELD,
				(int)gift.Amount,
				gift.ItemModel.ItemName);
            itemLog.Send();
        }
    }
}
