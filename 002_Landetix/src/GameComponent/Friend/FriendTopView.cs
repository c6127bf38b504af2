/*
 * Drives the friend list top screen. It holds buttons for the invite code, search, received
 * requests and back, a count label, a remaining-capacity label, and a scrollable, sortable grid of
 * friend cells. Opening or refreshing starts RefreshFriendListInternal, which polls the shared
 * FriendAgent each frame until its FriendModelCondition settles. It then builds one grid content
 * per friend model, applies the sort kept on the agent, restores the saved scroll offset and plays
 * a staggered show animation before RefreshViewParts fades in the labels and scroll bar.
 * Initialize must run first, since it wires the buttons, caches the scroll view's panel and
 * creates the shared TimeLine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Friend;
using TeldaRel.Transaction;
using TeldaRel.Localize;
using TeldaRel;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Hud;
using Landetix.Model.Animation;
using Landetix.Model.Character;


namespace Landetix.GameComponent.Friend
{
    public class FriendTopView : FriendViewBase
    {
        #region fields

        private const bool useSwitchingLabelIsTrue = true;

        [SerializeField]
        private UIScrollableGrid uiScrollableGrid;

        [SerializeField]
        private FriendSortDialog friendSortDialogPrefab;
        [SerializeField]
        private UIScrollView scrollView;
        [SerializeField]
        private UIScrollBar scrollBar;

        [SerializeField]
        private UILabel friendNumberLabel;
        [SerializeField]
        private UILabel remainingCapacityLabel;
        [SerializeField]
        private UILabel noFriendMessageLabel;

        [SerializeField]
        private UIButton sortDialogButton;
        [SerializeField]
        private FriendButtonAnimRoot goToInviteCodeButtonAnimRoot;
        [SerializeField]
        private FriendButtonAnimRoot goToSearchButtonAnimRoot;
        [SerializeField]
        private FriendButtonAnimRoot goToRequestsButtonAnimRoot;
        [SerializeField]
        private GlobalMenuBadge goToRequestsButtonBadge;
        [SerializeField]
        private FriendButtonAnimRoot goBackButtonAnimRoot;
        [SerializeField]
        private FriendCharacterIcon switchTimingfriendCharacterIcon;
        [SerializeField]
        private UISwitchingLabel switchTimingLabel;

        /// <summary>
        /// One TimeLine, created in Initialize, shared by the switching icon and by every grid
        /// content built in a refresh.
        /// </summary>
        private TimeLine timeLine;
        private FriendComparer friendComparer;
        private IDictionary<FriendSortType, System.Collections.Generic.IComparer<IScrollableGridContent>> sortingFunctions;
        /// <summary>
        /// Maps friend ID to grid content for the latest refresh. SetSortType skips sorting while
        /// this is null or empty. With duplicate IDs the later content overwrites the map entry,
        /// while both stay in the grid.
        /// </summary>
        private IDictionary<uint, FriendListGridContent> listedFriendMap;
        /// <summary>
        /// Panel of the scroll view, cached in Initialize. Its alpha is tweened on refresh, and the
        /// y of its clip region is the saved scroll position.
        /// </summary>
        private UIPanel scrollViewPanel;
        /// <summary>
        /// Holds the most recently opened sort dialog; each opening replaces it.
        /// </summary>
        private FriendSortDialog friendSortTypeDialog;

        #endregion

        #region properties

        /// <summary>
        /// Sort type and order are kept on the FriendAgent rather than on this view, so the choice
        /// survives closing and reopening the view.
        /// </summary>
        public FriendSortType CurrentFriendSortType
        {
            get
            {
                return friendAgent.CurrentFriendSortType;
            }

            private set
            {
                friendAgent.CurrentFriendSortType = value;
            }
        }

        public Order CurrentFriendSortOrder
        {
            get
            {
                return friendAgent.CurrentFriendSortOrder;
            }

            private set
            {
                friendAgent.CurrentFriendSortOrder = value;
            }
        }

        #endregion

        #region methods

        public override void Initialize(FriendWindow friendWindow)
        {
            base.Initialize(friendWindow);
            InitializeButtons();

            scrollViewPanel = scrollView.GetComponent<UIPanel>();

            // Both labels stay transparent until RefreshViewParts or RefreshRemainingCapacity
            // fades them in.
            friendNumberLabel.alpha = 0.0f;
            remainingCapacityLabel.alpha = 0.0f;

            friendComparer = new FriendComparer();
            // listedFriendMap is still null here, so this only writes the agent's current values
            // back and returns without sorting.
            SetSortType(CurrentFriendSortType, CurrentFriendSortOrder);

            timeLine = new TimeLine();
        }

        /// <summary>
        /// Each button forwards to FriendWindow navigation. The invite button is deactivated under
        /// inspection, CBT or the hide flag, and PrepareOpen and PrepareClose check its activeSelf
        /// before animating it.
        /// </summary>
        private void InitializeButtons()
        {
            sortDialogButton.onClick.Add(new EventDelegate(() =>
            {
                OpenSortDialog();
            }));

            goToInviteCodeButtonAnimRoot.Button.onClick.Add(new EventDelegate(() =>
            {
                friendWindow.GoToInviteCodePortal();
            }));

            goToSearchButtonAnimRoot.Button.onClick.Add(new EventDelegate(() =>
            {
                friendWindow.GoToSearchByID();
            }));

            goToRequestsButtonAnimRoot.Button.onClick.Add(new EventDelegate(() =>
            {
                friendWindow.GoToReceivedRequests();
            }));

            goBackButtonAnimRoot.Button.onClick.Add(new EventDelegate(() =>
            {
                friendWindow.GoBack();
            }));

            if (GlobalConfig.IsUnderInspection || GlobalConfig.IsCBT || GlobalConfig.HideInviteButton)
            {
                goToInviteCodeButtonAnimRoot.gameObject.SetActive(false);
            }
        }

        protected override void PrepareOpen()
        {
            base.PrepareOpen();

            if (goToInviteCodeButtonAnimRoot.gameObject.activeSelf)
            {
                goToInviteCodeButtonAnimRoot.Show(string.Empty, null);
            }
            goToSearchButtonAnimRoot.Show(string.Empty, null);
            goToRequestsButtonAnimRoot.Show(string.Empty, null);
            goBackButtonAnimRoot.Show(string.Empty, null);

            UpdateFriendButtonBadge();

            RefreshFriendList();
        }

        protected override void PrepareClose()
        {
            base.PrepareClose();

            if (goToInviteCodeButtonAnimRoot.gameObject.activeSelf)
            {
                goToInviteCodeButtonAnimRoot.Hide(string.Empty, null);
            }
            goToSearchButtonAnimRoot.Hide(string.Empty, null);
            goToRequestsButtonAnimRoot.Hide(string.Empty, null);
            goBackButtonAnimRoot.Hide(string.Empty, null);

            // Scroll position is saved only when a list was loaded; after NoFriends or Swallowed
            // the previously stored value is kept.
            if (friendAgent.FriendModelCondition == FriendModelCondition.Available)
            {
                SaveScrollPosition();
            }
        }

        private void UpdateFriendButtonBadge()
        {
            // The stored value is unboxed straight to int, so it must have been stored as a boxed
            // int; a null value shows a zero badge.
            object receivedRequestCount = HeapManager.Get("ReceivedFriendRequestCount");
            if (receivedRequestCount != null)
            {
                int count = (int)receivedRequestCount;
                goToRequestsButtonBadge.SetValue(count);
            }
            else
            {
                goToRequestsButtonBadge.SetValue(0);
            }
        }

        public override void Refresh()
        {
            base.Refresh();

            RefreshFriendList();
        }

        /// <summary>
        /// Each call starts an independent coroutine; an earlier one that is still running is not
        /// stopped.
        /// </summary>
        public void RefreshFriendList()
        {
            StartCoroutine(RefreshFriendListInternal());
        }

        private IEnumerator RefreshFriendListInternal()
        {
            // For the load, the scroll bar is hidden and detached and sorting is disabled.
            // RefreshViewParts reattaches the bar, but the sort button is re-enabled only at the
            // end of the Available path.
            scrollBar.alpha = 0.0f;
            scrollView.verticalScrollBar = null;
            sortDialogButton.isEnabled = false;

            noFriendMessageLabel.alpha = 0.0f;

            float accumulatedTime = 0;
            LoadingIndicator loadingIndicator = null;
            bool friendsDataAvailableFlag = false;
            // Polls once per frame. Initialized and Waiting keep waiting and open a centered
            // loading indicator on the first frame with positive deltaTime. NoFriends and
            // Swallowed finish the view parts and end the coroutine. Available closes the
            // indicator and leaves the loop to build the list.
            while (true)
            {
                switch (friendAgent.FriendModelCondition)
                {
                    case FriendModelCondition.Initialized:
                    case FriendModelCondition.Waiting:
                        accumulatedTime += Time.deltaTime;
                        if (accumulatedTime > 0 && loadingIndicator == null)
                        {
                            loadingIndicator = LoadingIndicator.OpenCenterCommunicatingDialog(transform, false, scrollView.gameObject);
                        }
                        break;

                    case FriendModelCondition.NoFriends:
                        UIMisc.BeginTweenAlpha(noFriendMessageLabel.gameObject, 0.001f, 1.0f, 0.2f, null);
                        RefreshViewParts();
                        if (loadingIndicator != null)
                        {
                            loadingIndicator.Close();
                        }
                        yield break;

                    case FriendModelCondition.Available:
                        friendsDataAvailableFlag = true;
                        if (loadingIndicator != null)
                        {
                            loadingIndicator.Close();
                        }
                        break;
                    case FriendModelCondition.Swallowed:
                        Debug.LogError("FriendModel is not available.");
                        RefreshViewParts();
                        if (loadingIndicator != null)
                        {
                            loadingIndicator.Close();
                        }
                        yield break;
                }
                if (friendsDataAvailableFlag)
                {
                    break;
                }
                yield return null;
            }
            yield return null;

            #region FlickAnimationBeforeLoad

            listedFriendMap = new Dictionary<uint, FriendListGridContent>();
            List<IScrollableGridContent> contents = new List<IScrollableGridContent>();
            // A single timestamp, taken before the loop, so every cell is built against the same
            // current time.
            long currentTime = DateUtil.UnixTime() / 1000;

            #region Creat Gridcontent and SetMap

            bool loadFlickAnimation = true;
            #region FlickAnimation
            foreach (IFriendCellModel friendModel in friendAgent.FriendModels)
            {
                // Only the first friend model initializes the switching icon, which shares
                // timeLine with the cells built below. An empty list leaves the icon untouched.
                if (loadFlickAnimation)
                {
                    FriendCharacterModelBuilder friendCharacterModelBuilder = new FriendCharacterModelBuilder();
                    FriendCharacterModel friendCharacterModel = friendCharacterModelBuilder.BuildByIFriendCellModel(friendModel);

                    switchTimingfriendCharacterIcon.Initialize(friendAgent.ResourceCache, friendCharacterModel, false, true, timeLine, null);
                    loadFlickAnimation = false;
                }
            #endregion

                // Each content gets a delete callback that passes its own model to
                // FriendWindow.GoToDelete, plus the shared TimeLine and the switching label's
                // timing delegate.
                var friendListGridContent = new FriendListGridContent(
                    friendAgent.ResourceCache,
                    friendModel,
                    currentTime,
                    (friendModelOfThisCell) => {friendWindow.GoToDelete(friendModelOfThisCell); },
                    false,
                    timeLine,
                    switchTimingLabel.GetTimingInfo);
                listedFriendMap[friendModel.ID] = friendListGridContent;
                contents.Add(friendListGridContent);
            }
            #endregion

            uiScrollableGrid.Contents = contents;
            // listedFriendMap now has entries, so this call installs the comparer and sorts. Its
            // ResetPosition runs before the restore below, so a saved offset wins over the reset.
            SetSortType(CurrentFriendSortType, CurrentFriendSortOrder);

            // A FriendListScrollPosition of float.MaxValue skips the restore and keeps the reset
            // position. RestrictWithinBounds then pulls a restored offset back inside the content
            // bounds.
            if (friendAgent.FriendListScrollPosition != float.MaxValue)
            {
                UIMisc.MoveVerticalScrollView(scrollView, friendAgent.FriendListScrollPosition);
            }
            scrollView.RestrictWithinBounds(true);
            UIMisc.BeginTweenAlpha(scrollViewPanel.gameObject, 0.01f, 1.0f, 0.3f, null);

            #region AlphaSetAndSort

            // GetComponentsInChildren returns only active cells by default, so only those are
            // faded and animated. Their main sprites drop to 0.01 alpha until the show animation
            // runs.
            var cells = uiScrollableGrid.GetComponentsInChildren<FriendListCell>();
            foreach (var cell in cells)
            {
                cell.MainSprite.alpha = 0.01f;
            }
            yield return null;

            // After one frame, cells are ordered by descending YPos. With a.YPos 0.2 and b.YPos
            // 0.5 the comparison gives (0.5-0.2)*1000 = 300, which is positive, so b comes first.
            // Differences under 0.001 truncate to 0 and count as equal.
            System.Array.Sort(cells, (a, b) => ((int)((b.YPos - a.YPos) * 1000.0f)));
            #endregion

            #endregion

            #region Flick Animation

            // Cells start their show animation 0.02 s apart in that top-to-bottom order, so ten
            // cells all begin within about 0.2 s.
            foreach (var cell in cells)
            {
                cell.PlayAnimation(FriendListCell.AnimType.ShowInList);
                yield return new WaitForSeconds(0.02f);
            }
            #endregion

            sortDialogButton.isEnabled = true;

            RefreshViewParts();
        }

        /// <summary>
        /// Reattaches the scroll bar detached at the start of the refresh and fades it in only when
        /// the content is taller than the view. The count label reads FriendCount over the rank
        /// limit, for example "12/30".
        /// </summary>
        private void RefreshViewParts()
        {
            #region ScrollBarVisibility
            scrollView.verticalScrollBar = scrollBar;
            scrollView.UpdateScrollbars();

            if (scrollView.shouldMoveVertically)
            {
                UIMisc.BeginTweenAlpha(scrollBar.gameObject, scrollBar.alpha, 1.0f, 0.3f, null);
            }
            #endregion

            friendNumberLabel.text = friendAgent.FriendCount.ToString() + "/" + friendAgent.FriendsLimitBasedOnRank.ToString();
            UIMisc.BeginTweenAlpha(friendNumberLabel.gameObject, 0.01f, 1.0f, 0.3f, null);
            StartCoroutine(RefreshRemainingCapacity());
        }

        /// <summary>
        /// Waits until the agent reports a non-negative SentRequestCount and the friend model has
        /// left Initialized and Waiting. With a limit of 30 and 12 friends, the format arguments
        /// are 18 and the sent count. The fade runs only while alpha is below 0.99, so a repeat
        /// refresh does not blink a label that is already visible.
        /// </summary>
        private IEnumerator RefreshRemainingCapacity()
        {
            while (friendAgent.SentRequestCount < 0 ||
                   friendAgent.FriendModelCondition == FriendModelCondition.Initialized ||
                   friendAgent.FriendModelCondition == FriendModelCondition.Waiting)
            {
                yield return null;
            }

            int remainingCapacity = friendAgent.FriendsLimitBasedOnRank - friendAgent.FriendCount;
            int sentRequestCount = friendAgent.SentRequestCount;
            remainingCapacityLabel.text = Text.Get("friend.can_add_x_friends", remainingCapacity, sentRequestCount);

            if (remainingCapacityLabel.alpha < 0.99f)
            {
                UIMisc.BeginTweenAlpha(remainingCapacityLabel.gameObject, 0.01f, 1.0f, 0.3f, null);
            }
        }

        /// <summary>
        /// Always records type and order on the agent, and stops there when no entries are listed.
        /// Otherwise it installs the comparer for the pair, re-sorts the grid, stores that comparer
        /// as friendComparer.LastComparer and resets the scroll view position.
        /// </summary>
        private void SetSortType(FriendSortType sortType, Order order)
        {
            CurrentFriendSortType = sortType;
            CurrentFriendSortOrder = order;

            // エントリーを持ってなかったら以下の処理を行わない
            if (listedFriendMap == null || listedFriendMap.Count == 0)
            {
                return;
            }

            uiScrollableGrid.Comparer = friendComparer.GetComparer(sortType, order);
            uiScrollableGrid.Sort();
            friendComparer.LastComparer = uiScrollableGrid.Comparer;

            scrollView.ResetPosition();
        }

        /// <summary>
        /// The dialog is parented to the FriendWindow, opened, then given the current type and
        /// order. Its selection callback goes through SetSortType, which re-sorts at once.
        /// </summary>
        private void OpenSortDialog()
        {
            friendSortTypeDialog = FriendUtil.InstantiateChildUI(friendWindow.transform, friendSortDialogPrefab);
            friendSortTypeDialog.Open();
            friendSortTypeDialog.Initialize(CurrentFriendSortType, CurrentFriendSortOrder, (sortType, order) =>
            {
                SetSortType(sortType, order);
            });
        }

        /// <summary>
        /// The clip region's y stored here is what the next refresh passes to
        /// UIMisc.MoveVerticalScrollView.
        /// </summary>
        private void SaveScrollPosition()
        {
            friendAgent.FriendListScrollPosition = scrollViewPanel.finalClipRegion.y;
        }

        #endregion
    }
}
