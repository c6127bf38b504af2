/*
 * Lists players found by the agent's automatic search in a scrolling grid, together with a
 * friend-count label and a remaining-capacity label. Initialize starts a search only if none has
 * been made yet. Opening the view, Refresh and the update button all run the RefreshListInternal
 * coroutine. That coroutine polls the agent's search condition, builds one grid content per
 * player, restores a saved scroll offset and animates the cells in. The scroll offset is kept in
 * friendAgent.AutoSearchListScrollPosition across closes, and float.MaxValue there means no saved
 * offset.
 */
using TeldaRel.Localize;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Animation;
using Landetix.Model.Friend;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Friend
{
	public class FriendSearchAutoView : FriendViewBase
	{
		private const bool useSwitchingLabelIsTrue = true;

		[SerializeField]
		private UIScrollableGrid uiScrollableGrid;

		[SerializeField]
		private UIScrollView scrollView;

		[SerializeField]
		private UIScrollBar scrollBar;

		[SerializeField]
		private UIButton updateButton;

		[SerializeField]
		private UILabel friendNumberLabel;

		[SerializeField]
		private UILabel remainingCapacityLabel;

		[SerializeField]
		private UILabel noCandidatesLabel;

		[SerializeField]
		private FriendButtonAnimRoot goToSearchByIDViewButtonAnimRoot;

		[SerializeField]
		private FriendButtonAnimRoot goBackButtonAnimRoot;

		/// <summary>
		/// Rebuilt on each refresh and keyed by player ID; a repeated ID overwrites the map entry,
		/// but both contents are still added to the grid.
		/// </summary>
		private IDictionary<uint, FriendListGridContent> listedContentMap;

		private UIPanel scrollViewPanel;

		/// <summary>
		/// Reset on Initialize and set once an empty result triggers the second search; the update
		/// button passes it on, so later searches keep the mode the view ended up in.
		/// </summary>
		private bool hasSearchedWithoutRarityCriteria;

		[SerializeField]
		private FriendCharacterIcon switchTimingfriendCharacterIcon;

		[SerializeField]
		private UISwitchingLabel switchTimingLabel;

		/// <summary>
		/// A single instance is given to the header icon and to every grid content built from this
		/// view.
		/// </summary>
		private TimeLine timeLine;

		public override void Initialize(FriendWindow friendWindow)
		{
			base.Initialize(friendWindow);
			this.InitializeButtons();
			this.scrollViewPanel = this.scrollView.GetComponent<UIPanel>();
			// Stays hidden until RefreshViewParts fills it in and fades it up.
			this.friendNumberLabel.alpha = 0f;
			// Searches only when the agent has not started yet, so reopening the window reuses
			// results the agent already holds.
			if (this.friendAgent.AutoSearchForPlayerCondition == AutoSearchForPlayerCondition.Initialized)
			{
				this.friendAgent.AutoSearchForPlayer(false);
			}
			this.hasSearchedWithoutRarityCriteria = false;
			this.timeLine = new TimeLine();
		}

		private void InitializeButtons()
		{
			this.updateButton.onClick.Add(new EventDelegate(delegate
			{
				this.friendAgent.AutoSearchForPlayer(this.hasSearchedWithoutRarityCriteria);
				// Clears the saved offset so that fresh results are not scrolled to the position
				// used for the old list.
				this.friendAgent.AutoSearchListScrollPosition = float.MaxValue;
				this.RefreshAutoSearchedPlayerList();
			}));
			this.goToSearchByIDViewButtonAnimRoot.Button.onClick.Add(new EventDelegate(delegate
			{
				this.friendWindow.GoToSearchByID();
			}));
			this.goBackButtonAnimRoot.Button.onClick.Add(new EventDelegate(delegate
			{
				this.friendWindow.GoBack();
			}));
		}

		protected override void PrepareOpen()
		{
			base.PrepareOpen();
			// Fades the buttons when arriving from or leaving to the search-by-ID view, and shows
			// or hides them instantly otherwise.
			if (this.friendWindow.IsPrevState(FriendWindowState.SearchByID))
			{
				this.goToSearchByIDViewButtonAnimRoot.Show("ShowButtonFade", null);
				this.goBackButtonAnimRoot.Show("ShowButtonFade", null);
			}
			else
			{
				this.goToSearchByIDViewButtonAnimRoot.Show(string.Empty, null);
				this.goBackButtonAnimRoot.Show(string.Empty, null);
			}
			this.RefreshAutoSearchedPlayerList();
		}

		protected override void PrepareClose()
		{
			base.PrepareClose();
			if (this.friendWindow.IsCurrentState(FriendWindowState.SearchByID))
			{
				this.goToSearchByIDViewButtonAnimRoot.Hide("HideButtonFade", null);
				this.goBackButtonAnimRoot.Hide("HideButtonFade", null);
			}
			else
			{
				this.goToSearchByIDViewButtonAnimRoot.Hide(string.Empty, null);
				this.goBackButtonAnimRoot.Hide(string.Empty, null);
			}
			// Saves the offset only when a result list has been built, so a pending or swallowed
			// search leaves the saved value unchanged.
			if (this.friendAgent.AutoSearchForPlayerCondition == AutoSearchForPlayerCondition.Available)
			{
				this.SaveScrollPosition();
			}
		}

		public override void Refresh()
		{
			base.Refresh();
			this.RefreshAutoSearchedPlayerList();
		}

		private void RefreshAutoSearchedPlayerList()
		{
			base.StartCoroutine(this.RefreshListInternal());
		}

		private IEnumerator RefreshListInternal()
		{
			// The scrollbar is hidden and detached during the rebuild; RefreshViewParts attaches
			// and shows it again.
			this.scrollBar.alpha = 0f;
			this.scrollView.verticalScrollBar = null;
			this.updateButton.isEnabled = false;
			this.noCandidatesLabel.alpha = 0f;
			this.remainingCapacityLabel.alpha = 0f;
			float loadingTime = 0f;
			LoadingIndicator loadingIndicator = null;
			bool isDone = false;
			while (!isDone)
			{
				switch (this.friendAgent.AutoSearchForPlayerCondition)
				{
				case AutoSearchForPlayerCondition.Initialized:
				case AutoSearchForPlayerCondition.Waiting:
					// The indicator opens on the first waiting frame with a positive deltaTime,
					// and only once.
					loadingTime += Time.deltaTime;
					if (loadingTime > 0f && loadingIndicator == null)
					{
						loadingIndicator = LoadingIndicator.OpenCenterCommunicatingDialog(base.transform, false, this.scrollView.gameObject);
					}
					yield return null;
					// This break leaves the switch, not the while, so polling goes on until isDone
					// is set or the coroutine ends.
					break;
				case AutoSearchForPlayerCondition.Available:
					isDone = true;
					if (loadingIndicator != null)
					{
						loadingIndicator.Close();
					}
					break;
				// A swallowed search ends the refresh early, turning the update button back on.
				case AutoSearchForPlayerCondition.Swallowed:
					if (loadingIndicator != null)
					{
						loadingIndicator.Close();
					}
					this.updateButton.isEnabled = true;
					this.RefreshViewParts();
					yield break;
				}
			}
			// An empty first result sets the flag, starts a second search with true and a new
			// refresh coroutine, then ends this one. If the second search is also empty, the check
			// fails because the flag is set, and the no-candidates label is shown instead.
			if (this.friendAgent.AutoSearchedPlayerModels.Count == 0 && !this.hasSearchedWithoutRarityCriteria)
			{
				this.hasSearchedWithoutRarityCriteria = true;
				this.friendAgent.AutoSearchForPlayer(true);
				this.RefreshAutoSearchedPlayerList();
				yield break;
			}
			yield return null;
			this.listedContentMap = new Dictionary<uint, FriendListGridContent>();
			List<IScrollableGridContent> contentList = new List<IScrollableGridContent>();
			long communicationUnixTime = DateUtil.UnixTime() / 1000L;
			bool firstTime = true;
			foreach (SearchedPlayerModel searchedPlayerModel in this.friendAgent.AutoSearchedPlayerModels)
			{
				// Only the first player's model is used to set up switchTimingfriendCharacterIcon.
				if (firstTime)
				{
					FriendCharacterModelBuilder builder = new FriendCharacterModelBuilder();
					FriendCharacterModel friendCharacterModel = builder.BuildByIFriendCellModel(searchedPlayerModel);
					this.switchTimingfriendCharacterIcon.Initialize(this.friendAgent.ResourceCache, friendCharacterModel, false, true, this.timeLine, null);
					firstTime = false;
				}
				// Tapping a cell opens the send-request view for the player on that cell.
				FriendListGridContent friendListGridContent = new FriendListGridContent(this.friendAgent.ResourceCache, searchedPlayerModel, communicationUnixTime, delegate(IFriendCellModel searchedPlayerModelOnThisCell)
				{
					this.friendWindow.GoToSendRequest(searchedPlayerModelOnThisCell);
				}, true, this.timeLine, new Func<SwitchingTimingInfo>(this.switchTimingLabel.GetTimingInfo));
				this.listedContentMap[searchedPlayerModel.ID] = friendListGridContent;
				contentList.Add(friendListGridContent);
			}
			this.uiScrollableGrid.Contents = contentList;
			this.uiScrollableGrid.UpdateContentsImmediately();
			// Restores the offset saved by SaveScrollPosition unless it was cleared to
			// float.MaxValue.
			if (this.friendAgent.AutoSearchListScrollPosition != float.MaxValue)
			{
				UIMisc.MoveVerticalScrollView(this.scrollView, this.friendAgent.AutoSearchListScrollPosition);
			}
			this.scrollView.RestrictWithinBounds(true);
			// Fades the whole panel from 0.01 to 1 over 0.3 seconds, while the cells below start
			// almost transparent so they can animate in one by one.
			UIMisc.BeginTweenAlpha(this.scrollViewPanel.gameObject, 0.01f, 1f, 0.3f, null);
			FriendListCell[] cells = this.uiScrollableGrid.GetComponentsInChildren<FriendListCell>();
			for (int i = 0; i < cells.Length; i++)
			{
				FriendListCell friendListCell = cells[i];
				friendListCell.MainSprite.alpha = 0.01f;
			}
			yield return null;
			// Orders cells by falling YPos, so higher cells come first. Scaling by 1000 keeps
			// small gaps from rounding to zero: with a.YPos -10.5 and b.YPos -10.2, the result is
			// 300, which puts b first. Gaps under 0.001 compare as equal.
			Array.Sort<FriendListCell>(cells, (FriendListCell a, FriendListCell b) => (int)((b.YPos - a.YPos) * 1000f));
			foreach (FriendListCell friendListCell in cells)
			{
				friendListCell.PlayAnimation(FriendListCell.AnimType.ShowInList, null);
				// Staggers the show animations by 0.02 seconds each, so 10 cells take about 0.2
				// seconds to start.
				yield return new WaitForSeconds(0.02f);
			}
			if (this.friendAgent.AutoSearchedPlayerModels.Count <= 0)
			{
				UIMisc.BeginTweenAlpha(this.noCandidatesLabel.gameObject, 0.01f, 1f, 0.3f, null);
			}
			this.updateButton.isEnabled = true;
			this.RefreshViewParts();
		}

		private void RefreshViewParts()
		{
			this.scrollView.verticalScrollBar = this.scrollBar;
			this.scrollView.UpdateScrollbars();
			if (this.scrollView.shouldMoveVertically)
			{
				// The scrollbar fades in only when the content is taller than the view and can
				// scroll vertically.
				UIMisc.BeginTweenAlpha(this.scrollBar.gameObject, this.scrollBar.alpha, 1f, 0.3f, null);
			}
			// Shows the count as count/limit, e.g. "12/30".
			this.friendNumberLabel.text = this.friendAgent.FriendCount + "/" + this.friendAgent.FriendsLimitBasedOnRank;
			// Skips the fade if the label is already visible, so repeated refreshes do not flash
			// it.
			if (this.friendNumberLabel.alpha < 0.99f)
			{
				UIMisc.BeginTweenAlpha(this.friendNumberLabel.gameObject, 0.01f, 1f, 0.3f, null);
			}
			base.StartCoroutine(this.RefreshRemainingCapacity());
		}

		private IEnumerator RefreshRemainingCapacity()
		{
			// Waits until SentRequestCount is non-negative and the friend model condition has left
			// both Initialized and Waiting.
			while (this.friendAgent.SentRequestCount < 0 || this.friendAgent.FriendModelCondition == FriendModelCondition.Initialized || this.friendAgent.FriendModelCondition == FriendModelCondition.Waiting)
			{
				yield return null;
			}
			// Remaining capacity is the limit minus the current count, e.g. 30 - 12 = 18; this is
			// passed to the localized text together with the sent-request count.
			int remainingCapacity = this.friendAgent.FriendsLimitBasedOnRank - this.friendAgent.FriendCount;
			int sentRequestCount = this.friendAgent.SentRequestCount;
			this.remainingCapacityLabel.text = Text.Get("friend.can_add_x_friends", new object[]
			{
				remainingCapacity,
				sentRequestCount
			});
			if (this.remainingCapacityLabel.alpha < 0.99f)
			{
				UIMisc.BeginTweenAlpha(this.remainingCapacityLabel.gameObject, 0.01f, 1f, 0.3f, null);
			}
			yield break;
		}

		private void SaveScrollPosition()
		{
			// Stores the panel's clip-region y, which the next list build passes to
			// UIMisc.MoveVerticalScrollView.
			this.friendAgent.AutoSearchListScrollPosition = this.scrollViewPanel.finalClipRegion.y;
		}
	}
}
