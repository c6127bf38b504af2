/*
 * Holds the data for one friend list cell in a scrollable grid. The constructor stores the model,
 * click callback and timeline settings. Initialize then binds them to the FriendListCell on the
 * GameObject the grid passes in, and BeforeDetach clears that cell's button events. When a
 * timeline was given, the cell's switching label is resynced right after binding.
 */
using UnityEngine;
using System;
using Landetix.Model.Friend;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Animation;
using Landetix.GameComponent;

namespace Landetix.GameComponent.Friend
{
	public class FriendListGridContent : IScrollableGridContent
	{
		Landetix.Library.Resource.IResourceCache resourceCache;
		FriendListCell friendListCell;

		long currentTimeInSec;
		Action<IFriendCellModel> onClick;

		public Func<SwitchingTimingInfo> detailLabelTimer = null;
		private TimeLine timeLine = null;

		bool showSendFriendRequestButtonOnProfile;

		public FriendListGridContent(
			Landetix.Library.Resource.IResourceCache resourceCache,
			IFriendCellModel friendCellModel,
			long currentTimeInSec,
			Action<IFriendCellModel> onClick,
			bool showSendFriendRequestButtonOnProfile = true,
			TimeLine timeLine = null,
			Func<SwitchingTimingInfo> detailLabelTimer = null)
		{
			this.resourceCache = resourceCache;
			this.FriendCellModel = friendCellModel;
			this.currentTimeInSec = currentTimeInSec;
			this.onClick = onClick;
			this.timeLine = timeLine;
			this.detailLabelTimer = detailLabelTimer;
			
			this.showSendFriendRequestButtonOnProfile = showSendFriendRequestButtonOnProfile;
		}

		public IFriendCellModel FriendCellModel {
			get;
			private set;
		}

		public bool HasOriginalContent { get { return false; } }

		public GameObject OriginalContent { get { return null; } }

		public void Initialize(GameObject gameObject)
		{
            // Keeps the last bound cell so SyncDetailLabelTiming can reach it.
            friendListCell = gameObject.GetComponent<FriendListCell>();
			friendListCell.Initialize(resourceCache, FriendCellModel, currentTimeInSec, onClick, showSendFriendRequestButtonOnProfile, timeLine, detailLabelTimer);

			// Without a timeline there is no switching label to align, so the sync is skipped.
			if (timeLine != null)
			{
				SyncDetailLabelTiming();
			}
		}

		void SyncDetailLabelTiming()
		{
			if (friendListCell != null)
			{
				friendListCell.SyncDetailLabelTiming();
			}
		}

		public void BeforeDetach(GameObject gameObject)
		{
			// Reads the cell from the object being detached rather than the stored field, so the
			// object leaving the grid is the one cleared.
			var cell = gameObject.GetComponent<FriendListCell>();
			cell.ClearCurrentButtonEvent();
		}
	}
}
