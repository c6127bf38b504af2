/*
 * Shows the player's sent friend requests as a paged, scrollable list inside the friend window.
 * Opening or refreshing the view, or changing page, starts a coroutine that waits on the friend
 * agent's sent-request condition, showing a loading indicator meanwhile. Once data arrives it
 * builds one grid cell per request, restores the saved scroll offset and fades the cells in one by
 * one. The summary labels, scroll bar and paging buttons are then updated. The scroll offset is
 * kept on the agent between openings, with float.MaxValue meaning that no offset should be
 * restored.
 */
namespace Landetix.GameComponent.Friend
{
    using TeldaRel.Localize;
    using Landetix.GameComponent.Common.UI;
    using Landetix.Model.Animation;
    using Landetix.Model.Friend;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class FriendSentRequestsView : FriendViewBase
    {
        private const bool useSwitchingLabelIsTrue = true;

        [SerializeField]
        private UIScrollableGrid uiScrollableGrid;

        [SerializeField]
        private UIScrollView scrollView;

        [SerializeField]
        private UIScrollBar scrollBar;

        [SerializeField]
        private UILabel friendNumberLabel;

        [SerializeField]
        private UILabel remainingCapacityLabel;

        [SerializeField]
        private UISprite descriptionSprite;

        [SerializeField]
        private UILabel noRequestMessageLabel;

        [SerializeField]
        private FriendButtonAnimRoot goBackButtonAnimRoot;

        [SerializeField]
        private FriendButtonAnimRoot goToReceivedRequestsButtonAnimRoot;

        [SerializeField]
        private UIButton prevPageButton;

        [SerializeField]
        private UIButton nextPageButton;

        [SerializeField]
        private UILabel pageLabel;

        /// <summary>
        /// Maps each listed request's ID to its grid cell content; it is rebuilt on every list
        /// refresh, and a repeated ID overwrites the earlier entry while both cells stay in the
        /// grid.
        /// </summary>
        private IDictionary<uint, FriendListGridContent> listedFriendRequestMap;

        private UIPanel scrollViewPanel;

        [SerializeField]
        private FriendCharacterIcon switchTimingfriendCharacterIcon;

        [SerializeField]
        private UISwitchingLabel switchTimingLabel;

        /// <summary>
        /// One timeline, shared by the switching-timing character icon and every cell built in a
        /// refresh.
        /// </summary>
        private TimeLine timeLine;

        /// <summary>
        /// Sets the description, count, capacity and page labels to alpha 0, so each fades in only
        /// the first time RefreshViewParts or RefreshRemainingCapacity runs. Page 1 is requested
        /// only while the sent-request model is still in its Initialized condition.
        /// </summary>
        public override void Initialize(FriendWindow friendWindow)
        {
            base.Initialize(friendWindow);
            this.InitializeButtons();
            this.scrollViewPanel = this.scrollView.GetComponent<UIPanel>();
            this.descriptionSprite.alpha = 0.0f;
            this.friendNumberLabel.alpha = 0.0f;
            this.remainingCapacityLabel.alpha = 0.0f;
            this.pageLabel.alpha = 0.0f;
            if (this.friendAgent.SentRequestModelCondition == FriendRequestModelCondition.Initialized)
            {
                this.friendAgent.GetSentRequests(1);
            }

            this.timeLine = new TimeLine();
        }

        private void InitializeButtons()
        {
            this.goToReceivedRequestsButtonAnimRoot.Button.onClick.Add(
                new EventDelegate(
                    () => { this.friendWindow.GoToReceivedRequests(); }));
            this.goBackButtonAnimRoot.Button.onClick.Add(
                new EventDelegate(
                    () => { this.friendWindow.GoBack(); }));
            this.prevPageButton.onClick.Add(
                new EventDelegate(() => { this.OnClickPreviousPage(); }));
            this.nextPageButton.onClick.Add(
                new EventDelegate(() => { this.OnClickNextPage(); }));
        }

        /// <summary>
        /// A fade animation is used only when returning from the delete-request state; otherwise
        /// the empty animation name is passed to the buttons.
        /// </summary>
        protected override void PrepareOpen()
        {
            base.PrepareOpen();

            if (this.friendWindow.IsPrevState(FriendWindowState.DeleteRequest))
            {
                this.goToReceivedRequestsButtonAnimRoot.Show("ShowButtonFade", null);
                this.goBackButtonAnimRoot.Show("ShowButtonFade", null);
            }
            else
            {
                this.goToReceivedRequestsButtonAnimRoot.Show(string.Empty, null);
                this.goBackButtonAnimRoot.Show(string.Empty, null);
            }

            this.RefreshSentRequestList();
        }

        /// <summary>
        /// The scroll offset is saved only when the list data is Available, so an empty or unloaded
        /// list leaves the stored offset unchanged.
        /// </summary>
        protected override void PrepareClose()
        {
            base.PrepareClose();
            if (this.friendWindow.IsCurrentState(FriendWindowState.DeleteRequest))
            {
                this.goToReceivedRequestsButtonAnimRoot.Hide("HideButtonFade", null);
                this.goBackButtonAnimRoot.Hide("HideButtonFade", null);
            }
            else
            {
                this.goToReceivedRequestsButtonAnimRoot.Hide(string.Empty, null);
                this.goBackButtonAnimRoot.Hide(string.Empty, null);
            }

            if (this.friendAgent.SentRequestModelCondition == FriendRequestModelCondition.Available)
            {
                this.SaveScrollPosition();
            }
        }

        /// <summary>
        /// Requests the following page and clears the saved offset, so the new page opens without
        /// restoring the old position. On the last page it only logs an error.
        /// </summary>
        public void OnClickNextPage()
        {
            if (this.friendAgent.CurrentPageOfSentRequests < this.friendAgent.MaxPageOfSentRequests)
            {
                this.friendAgent.GetSentRequests(this.friendAgent.CurrentPageOfSentRequests + 1);
                this.friendAgent.SentRequestsScrollPosition = float.MaxValue;
                this.RefreshSentRequestList();
            }
            else
            {
                global::Debug.LogError("Cannot increment currentPageOfSentRequest!");
            }
        }

        /// <summary>
        /// Mirrors OnClickNextPage; page 1 is the lowest page, so going back from it only logs an
        /// error.
        /// </summary>
        public void OnClickPreviousPage()
        {
            if (this.friendAgent.CurrentPageOfSentRequests > 1)
            {
                this.friendAgent.GetSentRequests(this.friendAgent.CurrentPageOfSentRequests - 1);
                this.friendAgent.SentRequestsScrollPosition = float.MaxValue;
                this.RefreshSentRequestList();
            }
            else
            {
                global::Debug.LogError("Cannot decrement currentPageOfSentRequest!");
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            this.RefreshSentRequestList();
        }

        public void RefreshSentRequestList()
        {
            this.StartCoroutine(this.RefreshListInternal());
        }

        /// <summary>
        /// While loading, the scroll bar is hidden and detached and both paging buttons are
        /// disabled; RefreshViewParts re-attaches and re-enables them later. In the Swallowed
        /// condition the coroutine ends before that step, so they stay disabled.
        /// </summary>
        private IEnumerator RefreshListInternal()
        {
            this.scrollBar.alpha = 0.0f;
            this.scrollView.verticalScrollBar = null;
            this.nextPageButton.isEnabled = false;
            this.prevPageButton.isEnabled = false;
            this.noRequestMessageLabel.alpha = 0.0f;
            float elapsedTime = 0f;
            LoadingIndicator loadingIndicator = null;
            bool dataIsAvailable = false;
            while (true)
            {
                switch (this.friendAgent.SentRequestModelCondition)
                {
                    case FriendRequestModelCondition.Initialized:
                    case FriendRequestModelCondition.Waiting:
                        elapsedTime += Time.deltaTime;
                        // The null check makes the indicator open at most once per refresh, on the
                        // first waiting frame in which any time has passed.
                        if (elapsedTime > 0f && (loadingIndicator == null))
                        {
                            loadingIndicator =
                                LoadingIndicator.OpenCenterCommunicatingDialog(
                                    this.transform, false, this.scrollView.gameObject);
                        }

                        break;
                    // With no requests, the grid is emptied and hidden, and only the message and
                    // the summary labels are shown.
                    case FriendRequestModelCondition.NoRequests:
                        this.uiScrollableGrid.Contents = new List<IScrollableGridContent>();
                        this.uiScrollableGrid.UpdateContentsImmediately();
                        this.scrollViewPanel.alpha = 0.0f;
                        UIMisc.BeginTweenAlpha(this.noRequestMessageLabel.gameObject, 0.01f, 1f, 0.3f);
                        this.RefreshViewParts();
                        if (loadingIndicator != null)
                        {
                            loadingIndicator.Close();
                        }

                        yield break;
                    // Available only sets a flag and closes the indicator, so the loop exits and
                    // the list is built below.
                    case FriendRequestModelCondition.Available:
                        dataIsAvailable = true;
                        if (loadingIndicator != null)
                        {
                            loadingIndicator.Close();
                        }

                        break;
                    case FriendRequestModelCondition.Swallowed:
                        if (loadingIndicator != null)
                        {
                            loadingIndicator.Close();
                        }

                        yield break;
                }

                if (dataIsAvailable)
                {
                    break;
                }

                yield return null;
            }

            yield return null;

            this.listedFriendRequestMap = new Dictionary<uint, FriendListGridContent>();
            var contents = new List<IScrollableGridContent>();
            long now = DateUtil.UnixTime() / 1000;
            bool firstCharacter = true;

            // Each request model becomes one cell, and the cell's delete callback opens the
            // delete-request state for that model.
            foreach (var friendRequestModel in this.friendAgent.SentRequestModels)
            {
                // Only the first request model is used to set up the switching-timing character
                // icon.
                if (firstCharacter)
                {
                    var builder = new FriendCharacterModelBuilder();
                    var friendCharacterModel = builder.BuildByIFriendCellModel(friendRequestModel);
                    this.switchTimingfriendCharacterIcon.Initialize(
                        this.friendAgent.ResourceCache, friendCharacterModel, false, true, this.timeLine, null);
                    firstCharacter = false;
                }

                FriendListGridContent content =
                    new FriendListGridContent(
                        this.friendAgent.ResourceCache,
                        friendRequestModel,
                        now,
                        (friendRequestModelOfThisCell) =>
                        {
                            this.friendWindow.GoToDeleteRequest(friendRequestModelOfThisCell);
                        }, false, this.timeLine,
                        ()=> this.switchTimingLabel.GetTimingInfo());

                this.listedFriendRequestMap[friendRequestModel.ID] = content;
                contents.Add(content);
            }

            this.uiScrollableGrid.Contents = contents;
            this.uiScrollableGrid.UpdateContentsImmediately();

            // float.MaxValue marks "no offset to restore", set by a page change. Any other value
            // is the clip-region y saved when the view last closed.
            if (this.friendAgent.SentRequestsScrollPosition != float.MaxValue)
            {
                UIMisc.MoveVerticalScrollView(this.scrollView, this.friendAgent.SentRequestsScrollPosition);
            }

            // Clamps a restored offset that falls outside the content, for example one saved on a
            // longer list.
            this.scrollView.RestrictWithinBounds(true);
            UIMisc.BeginTweenAlpha(this.scrollViewPanel.gameObject, 0.01f, 1f, 0.3f);

            // 初期化時に cell を invisible にして、リスト表示時に個別アニメで visible にする
            var cells = this.uiScrollableGrid.GetComponentsInChildren<FriendListCell>();
            foreach (var cell in cells)
            {
                cell.MainSprite.alpha = 0.01f;
            }

            yield return null;
            // Sorts by YPos from highest to lowest. With a.YPos 10 and b.YPos -50 the result is
            // (-50 - 10) * 1000 = -60000, so a comes first. Differences under 0.001 become 0 and
            // count as equal.
            Array.Sort(cells, (a, b) => (int) ((b.YPos - a.YPos) * 1000f));
            foreach (var cell in cells)
            {
                // Starting each cell's animation 0.02 seconds after the previous one makes the
                // list appear in sorted order.
                cell.PlayAnimation(FriendListCell.AnimType.ShowInList, null);
                yield return new WaitForSeconds(0.02f);
            }

            this.RefreshViewParts();
        }

        /// <summary>
        /// Called at the end of the Available path and of the NoRequests path. Alpha checks below
        /// 0.99 make each label fade in only while it is still hidden, so a refresh does not
        /// restart a finished fade.
        /// </summary>
        private void RefreshViewParts()
        {
            if (this.descriptionSprite.alpha < 0.99f)
            {
                UIMisc.BeginTweenAlpha(this.descriptionSprite.gameObject, 0.01f, 1f, 0.3f);
            }

            // 説明文を表示してから、 ScrollBar を表示ス
            this.scrollView.verticalScrollBar = this.scrollBar;
            this.scrollView.UpdateScrollbars();

            // The scroll bar fades in only when the content is tall enough to scroll vertically,
            // starting from its current alpha.
            if (this.scrollView.shouldMoveVertically)
            {
                UIMisc.BeginTweenAlpha(this.scrollBar.gameObject, this.scrollBar.alpha, 1f, 0.3f);
            }

            // Shows the friend count over the rank-based limit, for example "30/50".
            this.friendNumberLabel.text = this.friendAgent.FriendCount + "/" +
                                          this.friendAgent.FriendsLimitBasedOnRank;
            if (this.friendNumberLabel.alpha < 0.99f)
            {
                UIMisc.BeginTweenAlpha(this.friendNumberLabel.gameObject, 0.01f, 1f, 0.3f);
            }

            // The capacity text depends on friend data that may still be loading, so it is filled
            // in by a separate coroutine instead of here.
            this.StartCoroutine(this.RefreshRemainingCapacity());

            // Both buttons follow the same bounds as the click handlers: back only above page 1,
            // forward only below the maximum page.
            this.prevPageButton.isEnabled = this.friendAgent.CurrentPageOfSentRequests > 1;
            this.nextPageButton.isEnabled = this.friendAgent.CurrentPageOfSentRequests <
                                            this.friendAgent.MaxPageOfSentRequests;

            // Both numbers have a floor of 1, so an empty result with page 0 of 0 reads "1/1".
            this.pageLabel.text =
                string.Format(
                    "{0}/{1}", Mathf.Max(1, this.friendAgent.CurrentPageOfSentRequests),
                    Mathf.Max(1, this.friendAgent.MaxPageOfSentRequests));

            if (this.pageLabel.alpha < 0.99f)
            {
                UIMisc.BeginTweenAlpha(this.pageLabel.gameObject, 0.01f, 1f, 0.3f);
            }
        }

        /// <summary>
        /// Waits frame by frame until the sent-request count is non-negative and the friend model
        /// is no longer Initialized or Waiting. After that, the remaining slots and the sent count
        /// fill the localized template. For example, with a limit of 50 and 30 friends, 20 is
        /// passed along with the sent count.
        /// </summary>
        private IEnumerator RefreshRemainingCapacity()
        {
            while (this.friendAgent.SentRequestCount < 0
                   || this.friendAgent.FriendModelCondition == FriendModelCondition.Initialized
                   || this.friendAgent.FriendModelCondition == FriendModelCondition.Waiting)
            {
                yield return null;
            }

            int remainingCapacity = this.friendAgent.FriendsLimitBasedOnRank - this.friendAgent.FriendCount;
            int sentRequestCount = this.friendAgent.SentRequestCount;
            this.remainingCapacityLabel.text =
                Text.Get(
                    "friend.can_add_x_friends", new object[]
                    {
                        remainingCapacity,
                        sentRequestCount
                    });

            if (this.remainingCapacityLabel.alpha < 0.99f)
            {
                UIMisc.BeginTweenAlpha(this.remainingCapacityLabel.gameObject, 0.01f, 1f, 0.3f);
            }
        }

        /// <summary>
        // 未保存のままウィンドウを閉じたり次のウィンドウが閉じられた時に次回のためにスクロール保持する高さを保存する
        /// </summary>
        private void SaveScrollPosition()
        {
            this.friendAgent.SentRequestsScrollPosition = this.scrollViewPanel.finalClipRegion.y;
        }
    }
}
