using System;
using System.Collections;
using UnityEngine;
using Landetix.Model.Friend;
using Landetix.Model.Animation;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Friend
{
	/// <summary>
	/// Grid cell showing one player of the friend screens (friend, request or search result):
	/// name and rank, a button that hands the model to onClick, and the show/hide animations.
	/// </summary>
	public class FriendListCell : GameBehaviour
	{
		/// <summary>
		/// Each value plays the clip named "FriendCell" followed by the value's name.
		/// </summary>
		public enum AnimType
		{
			Show,
			Hide,
			ShowInList,
		}

		[SerializeField]
		UISprite mainSprite;
		public UISprite MainSprite
		{
			get { return mainSprite; }
		}

		[SerializeField]
		UIButton mainButton;

		[SerializeField]
		UILabel playerNameLabel, rankLabel;

		[SerializeField]
		UISwitchingLabel detailLabel;

		TimeLine timeLine;
		Func<SwitchingTimingInfo> detailLabelTimer;

		/// <summary>
		/// float.MaxValue marks "not cached yet"; the first read after Initialize captures the
		/// world y position.
		/// </summary>
		float yPos = float.MaxValue;
		public float YPos
		{
			get
			{
				if (yPos == float.MaxValue)
				{
					yPos = transform.position.y;
				}
				return yPos;
			}
		}

		/// <summary>
		/// Cells are reused by the grid, so every field is rewritten on each call. A null onClick
		/// disables the button.
		/// </summary>
		public void Initialize(
			IResourceCache resourceCache,
			IFriendCellModel friendCellModel,
			long currentTimeInSec,
			Action<IFriendCellModel> onClick,
			bool showSendFriendRequestButtonOnProfile = true,
			TimeLine timeLine = null,
			Func<SwitchingTimingInfo> detailLabelTimer = null)
		{
			if (mainButton != null)
			{
				if (onClick == null)
				{
					mainButton.isEnabled = false;
				}
				else
				{
					mainButton.isEnabled = true;
					mainButton.onClick.Add(new EventDelegate(() => onClick(friendCellModel)));
				}
			}

			if (playerNameLabel != null)
			{
				playerNameLabel.text = friendCellModel.Name;
			}
			if (rankLabel != null)
			{
				rankLabel.text = friendCellModel.Rank.ToString();
			}

			SetTimeLine(timeLine);
			this.detailLabelTimer = detailLabelTimer;
			yPos = float.MaxValue;
		}

		void SetTimeLine(TimeLine newTimeLine)
		{
			if (timeLine != null)
			{
				timeLine.Suspended -= OnSuspended;
				timeLine.Resumed -= OnResumed;
			}
			timeLine = newTimeLine;
			if (timeLine != null)
			{
				timeLine.Suspended += OnSuspended;
				timeLine.Resumed += OnResumed;
			}
		}

		void OnSuspended()
		{
			if (detailLabel != null) { detailLabel.Stopped = true; }
		}

		void OnResumed()
		{
			if (detailLabel != null) { detailLabel.Stopped = false; }
		}

		void OnDestroy()
		{
			SetTimeLine(null);
		}

		public void ClearCurrentButtonEvent()
		{
			if (mainButton != null)
			{
				mainButton.onClick.Clear();
			}
		}

		/// <summary>
		/// Waits a frame, then takes the shared timer's phase so this cell's label blinks in step.
		/// </summary>
		public void SyncDetailLabelTiming()
		{
			if (detailLabelTimer != null && detailLabel != null && gameObject.activeInHierarchy)
			{
				StartCoroutine(SyncDetailLabelTimingNextFrame());
			}
		}

		IEnumerator SyncDetailLabelTimingNextFrame()
		{
			yield return null;
			if (detailLabelTimer != null && detailLabel != null)
			{
				detailLabel.SetTimingInfo(detailLabelTimer());
			}
		}

		/// <summary>
		/// When the cell is inactive a coroutine cannot start, so onFinish runs at once.
		/// </summary>
		public void PlayAnimation(AnimType animType, Action onFinish = null)
		{
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(FriendUtil.PlayAnimWithCallback(GetComponent<Animation>(), "FriendCell" + animType, onFinish));
			}
			else if (onFinish != null)
			{
				onFinish();
			}
		}
	}
}
