/*
 * Holds one ranking entry for the scrollable grid and binds it to a pooled
 * ChallengeWarFieldRankingGridItem while that row is on screen. Initialize picks the row's
 * ModeType, hands the data and its own OnClicked to the grid item, and reapplies the stored button
 * state; BeforeDetach releases the row. Changes to data, rank, visibility and button state are
 * kept here and forwarded only while a grid item is attached. Clicks come back through onClicked
 * with this content as the argument.
 */
using System;
using UnityEngine;
using TeldaRel.Transaction;

using Landetix.GameComponent.Common.UI;
using Landetix.Library;

using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.ChallengeWarField.Controller;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    public class ChallengeWarFieldRankingItemContent : IScrollableGridContent
    {
        private Action<ChallengeWarFieldRankingItemContent> onClicked = default(Action<ChallengeWarFieldRankingItemContent>);

        /// <summary>
        /// Requested enable state, kept so it survives rebinding; UpdateButtonState can still force
        /// the button off.
        /// </summary>
        private bool isButtonEnabled = default(bool);

        /// <summary>
        /// Row currently showing this content, or null while detached; the forwarding methods skip
        /// it when it is null.
        /// </summary>
        private ChallengeWarFieldRankingGridItem currentGridItem = default(ChallengeWarFieldRankingGridItem);

        private IChallengeWarFieldRankingItemData itemData = default(IChallengeWarFieldRankingItemData);

        private ChallengeWarFieldRankingUIMode rankingMode = default(ChallengeWarFieldRankingUIMode);

        public ChallengeWarFieldRankingItemContent(
            IChallengeWarFieldRankingItemData itemData, 
            ChallengeWarFieldRankingUIMode rankingMode,
            Action<ChallengeWarFieldRankingItemContent> onClicked)
        {
            this.itemData = itemData;
            this.rankingMode = rankingMode;
            this.onClicked = onClicked;
        }

        public bool HasOriginalContent
        {
            get;
            private set;
        }

        public GameObject OriginalContent
        {
            get;
            private set;
        }

        public IChallengeWarFieldRankingItemData ItemData { get { return this.itemData; } }
        
        /// <summary>
        /// Self takes precedence over TopRanks, so the logged-in player's row uses the Self style
        /// even in the top ranks view.
        /// </summary>
        public void Initialize(GameObject gameObject)
        {
            var gridItem = gameObject.GetComponent<ChallengeWarFieldRankingGridItem>();
            
            var mode = ChallengeWarFieldRankingGridItem.ModeType.Friends;
            // UserID is a uint and is cast to int before it is compared with
            // SakashoLoginSetting.PlayerId.
            if ((int)this.itemData.Profile.UserID == SakashoLoginSetting.PlayerId)
            {
                mode = ChallengeWarFieldRankingGridItem.ModeType.Self;
            }
            else if (this.rankingMode == ChallengeWarFieldRankingUIMode.TopRanks)
            {
                mode = ChallengeWarFieldRankingGridItem.ModeType.TopRanks;
            }
 
            gridItem.Initialize(this.itemData, mode, this.OnClicked);
            this.currentGridItem = gridItem;

            this.UpdateButtonState();
        }

        public void ShowImmediately()
        {
            if (this.currentGridItem != null)
            {
                this.currentGridItem.ShowImmediately();
            }
        }

        public void HideImmediately()
        {
            if (this.currentGridItem != null)
            {
                this.currentGridItem.HideImmediately();
            }
        }

        /// <summary>
        /// The new data is stored even while detached, so the next Initialize shows it.
        /// </summary>
        public void ChangeItemData(IChallengeWarFieldRankingItemData itemData, float duration = 0)
        {
            this.itemData = itemData;
            if (this.currentGridItem != null)
            {
                this.currentGridItem.ChangeItemData(itemData, duration);
            }
        }

        /// <summary>
        /// Writes the rank into the data object that Initialize handed to the bound row, which
        /// UpdateRank then reads back as ItemData.Rank.
        /// </summary>
        public void ChangeRank(int rank, float duration = 0)
        {
            this.itemData.Rank = rank;
            if (this.currentGridItem != null)
            {
                this.currentGridItem.UpdateRank(duration);
            }
        }

        public void BeforeDetach(GameObject gameObject)
        {
            if (this.currentGridItem != null)
            {
                this.currentGridItem.BeforeDetach();
                this.currentGridItem = null;
            }
        }

        public void OnClicked()
        {
            this.onClicked(this);
        }

        public void EnableButton(bool enabled)
        {
            this.isButtonEnabled = enabled;
            this.UpdateButtonState();
        }

        /// <summary>
        /// The button stays off for the player's own row or when there is no data, whatever
        /// isButtonEnabled says; with no row attached nothing is applied until Initialize calls
        /// this again.
        /// </summary>
        private void UpdateButtonState()
        {
            bool enableButton = this.isButtonEnabled;

            if (this.currentGridItem != null)
            {
                var data = this.ItemData;
                    
                if (data == null || (int)data.Profile.UserID == SakashoLoginSetting.PlayerId) // Me
                {
                    enableButton = false;
                }

                this.currentGridItem.EnableButton(enableButton);
            }
        }
    }
}
