/*
 * Lets the player pick a friend sort type and an order in a dialog. Choices are staged in
 * tmpSortType and tmpOrder, starting from the values passed to Initialize. They reach the caller
 * only through onSubmit when submit is pressed; cancel closes without calling it. The two order
 * buttons form a pair, and so do the rank and last-play buttons: clicking one turns it on and its
 * partner off.
 */
using UnityEngine;
using System;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent;
using Landetix.Model.Character;

namespace Landetix.GameComponent.Friend
{
	public class FriendSortDialog : GameDialogBase
	{
		[SerializeField] UIToggleButtonController ascendingButton;
		[SerializeField] UIToggleButtonController descendingButton;
		[SerializeField] UIToggleButtonController rankButton;
		[SerializeField] UIToggleButtonController lastPlayButton;

		[SerializeField] UIButton cancelButton;
		[SerializeField] UIButton submitButton;

		private FriendSortType tmpSortType;
		private Order tmpOrder;

		private Action<FriendSortType, Order> onSubmit;

		public void Initialize(FriendSortType sortType, Order order, Action<FriendSortType, Order> onSubmit)
		{
			tmpSortType = sortType;
			tmpOrder = order;
			this.onSubmit = onSubmit;

			ascendingButton.Clicked += delegate {
				tmpOrder = Order.Asc;
				ascendingButton.Initialize(string.Empty, true);
				descendingButton.Initialize(string.Empty, false);
			};
			// The initial toggle state mirrors the incoming order; an order that is neither Asc
			// nor Desc leaves both buttons off.
			bool isAscButtonOn = tmpOrder == Order.Asc;
			ascendingButton.Initialize(string.Empty, isAscButtonOn);

			descendingButton.Clicked += delegate {
				tmpOrder = Order.Desc;
				ascendingButton.Initialize(string.Empty, false);
				descendingButton.Initialize(string.Empty, true);
			};
			bool isDescButtonOn = tmpOrder == Order.Desc;
			descendingButton.Initialize(string.Empty, isDescButtonOn);

			cancelButton.onClick.Add(new EventDelegate(delegate {
				Close();
			}));

			submitButton.onClick.Add(new EventDelegate(delegate {
				OnSubmit();
			}));

			// The incoming sort type sets which sort button starts on; a type other than Rank or
			// LastPlay leaves both off.
			InitializeAllButtons(tmpSortType);
			GetComponent<UIRect>().SetAnchor(transform.parent);
		}

		public void OnSubmit()
		{
			onSubmit(tmpSortType, tmpOrder);
			Close();
		}

		void InitializeAllButtons(FriendSortType sortType)
		{
			InitializeButton(rankButton, FriendSortType.Rank, sortType == FriendSortType.Rank);
			InitializeButton(lastPlayButton, FriendSortType.LastPlay, sortType == FriendSortType.LastPlay);
		}

		void InitializeButton(UIToggleButtonController toggleButtonController, FriendSortType sortType, bool isOn)
		{
			// Each closure captures its own sortType argument, so the rank button always selects
			// Rank and the last-play button always selects LastPlay.
			toggleButtonController.Clicked += delegate {
				tmpSortType = sortType;
				RefreshAllButtons(tmpSortType);
			};
			toggleButtonController.Initialize(string.Empty, isOn);
		}

		/// <summary>
		/// Re-initializes both buttons from the staged type, so exactly the matching one shows as
		/// on.
		/// </summary>
		void RefreshAllButtons(FriendSortType sortType)
		{
			rankButton.Initialize(string.Empty, sortType == FriendSortType.Rank);
			lastPlayButton.Initialize(string.Empty, sortType == FriendSortType.LastPlay);
		}
	}
}
