/*
 * Shows the friend requests the player has received, one page at a time, using data held by
 * friendAgent. Initialize wires the navigation buttons to friendWindow and the paging and refuse
 * buttons to agent requests, and it asks for page 1 if nothing has been requested yet. Every page
 * change or refusal asks the agent for data and then calls Refresh. Refresh starts a coroutine
 * that waits until the agent leaves the Initialized and Waiting states before rebuilding the grid,
 * so the grid is never filled from a request still in flight. The paging and refuse buttons stay
 * disabled during that wait.
 */
namespace Landetix.GameComponent.Friend
{
    using Landetix.GameComponent.Common.UI;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The list of the friend requests the player has received, a page at a time. Tapping a
    /// request opens its approval view; the refuse button refuses every request of the page.
    /// </summary>
    public class FriendReceivedRequestsView : FriendViewBase
    {
        [SerializeField]
        private UIScrollableGrid uiScrollableGrid;

        [SerializeField]
        private UILabel noRequestMessageLabel;

        [SerializeField]
        private FriendButtonAnimRoot goBackButtonAnimRoot;

        [SerializeField]
        private FriendButtonAnimRoot goToSentRequestsButtonAnimRoot;

        [SerializeField]
        private UIButton refuseAllButton;

        [SerializeField]
        private UIButton prevPageButton;

        [SerializeField]
        private UIButton nextPageButton;

        [SerializeField]
        private UILabel pageLabel;

        public override void Initialize(FriendWindow friendWindow)
        {
            base.Initialize(friendWindow);
            this.goToSentRequestsButtonAnimRoot.Button.onClick.Add(new EventDelegate(() => { this.friendWindow.GoToSentRequests(); }));
            this.goBackButtonAnimRoot.Button.onClick.Add(new EventDelegate(() => { this.friendWindow.GoBack(); }));
            this.refuseAllButton.onClick.Add(new EventDelegate(() => { this.StartCoroutine(this.RefuseAllInPage()); }));
            // Both paging buttons go through ShowPage, which ignores pages outside 1 to
            // MaxPageOfReceivedRequests, so a click past either end does nothing.
            this.prevPageButton.onClick.Add(new EventDelegate(() => { this.ShowPage(this.friendAgent.CurrentPageOfReceivedRequests - 1); }));
            this.nextPageButton.onClick.Add(new EventDelegate(() => { this.ShowPage(this.friendAgent.CurrentPageOfReceivedRequests + 1); }));
            // Only a window whose agent has never been asked for received requests fetches page 1
            // here; otherwise the agent's current page is kept.
            if (this.friendAgent.ReceivedRequestModelCondition == FriendRequestModelCondition.Initialized)
            {
                this.friendAgent.GetReceivedRequests(1);
            }
        }

        protected override void PrepareOpen()
        {
            base.PrepareOpen();
            this.goToSentRequestsButtonAnimRoot.Show(string.Empty, null);
            this.goBackButtonAnimRoot.Show(string.Empty, null);
            // Refresh runs on every open, so the list is rebuilt from whatever page the agent
            // holds at that moment.
            this.Refresh();
        }

        protected override void PrepareClose()
        {
            base.PrepareClose();
            this.goToSentRequestsButtonAnimRoot.Hide(string.Empty, null);
            this.goBackButtonAnimRoot.Hide(string.Empty, null);
        }

        public override void Refresh()
        {
            base.Refresh();
            this.StartCoroutine(this.RefreshList());
        }

        private void ShowPage(int page)
        {
            // With MaxPageOfReceivedRequests at 3, page 0 and page 4 both return here without a
            // request or a refresh.
            if (page < 1 || page > this.friendAgent.MaxPageOfReceivedRequests)
            {
                return;
            }
            this.friendAgent.GetReceivedRequests(page);
            this.Refresh();
        }

        private IEnumerator RefuseAllInPage()
        {
            // The button stays disabled until RefreshList sets it again, so a second tap cannot
            // start a second refusal while the first is still waiting.
            this.refuseAllButton.isEnabled = false;
            this.friendAgent.RefuseFriendRequestsInPage();
            while (this.friendAgent.RefuseFriendRequestsInPageCondition == RefuseFriendRequestsInPageCondition.Waiting)
            {
                yield return null;
            }
            // After a refusal the list restarts from page 1 rather than staying on the page that
            // was refused.
            this.friendAgent.GetReceivedRequests(1);
            this.Refresh();
        }

        private IEnumerator RefreshList()
        {
            this.nextPageButton.isEnabled = false;
            this.prevPageButton.isEnabled = false;
            this.refuseAllButton.isEnabled = false;
            // The empty-list message is hidden while waiting, so it cannot flash before the data
            // arrives.
            this.noRequestMessageLabel.alpha = 0f;
            // Initialized counts as not ready, so a Refresh before any request is made keeps
            // waiting until one is made and answered.
            while (this.friendAgent.ReceivedRequestModelCondition == FriendRequestModelCondition.Initialized
                   || this.friendAgent.ReceivedRequestModelCondition == FriendRequestModelCondition.Waiting)
            {
                yield return null;
            }

            var contents = new List<IScrollableGridContent>();
            // Any condition other than Available leaves contents empty, so the grid is cleared and
            // the no-request message is shown.
            if (this.friendAgent.ReceivedRequestModelCondition == FriendRequestModelCondition.Available)
            {
                // One now value is taken for the whole page, so every cell measures against the
                // same instant.
                long now = DateUtil.UnixTime() / 1000;
                foreach (var friendRequestModel in this.friendAgent.ReceivedRequestModels)
                {
                    // Tapping a cell passes that cell's own request model to GoToRequestApproval.
                    contents.Add(new FriendListGridContent(
                        this.friendAgent.ResourceCache,
                        friendRequestModel,
                        now,
                        (friendRequestModelOfThisCell) => { this.friendWindow.GoToRequestApproval(friendRequestModelOfThisCell); },
                        false, null, null));
                }
            }
            this.uiScrollableGrid.Contents = contents;
            this.uiScrollableGrid.UpdateContentsImmediately();

            this.noRequestMessageLabel.alpha = contents.Count == 0 ? 1f : 0f;
            // Refuse-all acts on the shown page, so it is enabled only when the page has at least
            // one request.
            this.refuseAllButton.isEnabled = contents.Count > 0;
            this.prevPageButton.isEnabled = this.friendAgent.CurrentPageOfReceivedRequests > 1;
            this.nextPageButton.isEnabled = this.friendAgent.CurrentPageOfReceivedRequests < this.friendAgent.MaxPageOfReceivedRequests;
            // The Max calls keep the label at 1 or above: an empty result with current page 0 and
            // max page 0 shows "1/1", not "0/0".
            this.pageLabel.text = string.Format("{0}/{1}",
                Mathf.Max(1, this.friendAgent.CurrentPageOfReceivedRequests),
                Mathf.Max(1, this.friendAgent.MaxPageOfReceivedRequests));
        }
    }
}
