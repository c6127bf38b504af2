/*
 * Confirmation dialog shown before a web view is opened through WebViewManager, with a toggle the
 * player can tick to skip it for a while. Its open and close animations are handed to
 * OtherInterchangeTransition. Opening waits for OpenInterchange; closing waits for whichever
 * transition was chosen, CloseInterchange for a plain close or ConfirmInterchange after the link
 * button. The tick is stored as a timestamp in the user setting entry.
 */
using System;
using System.Collections;
using TeldaRel;
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;
using Landetix.Library;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.UserSetting;
using Landetix.GameComponent.Common.Sound;
using UnityEngine;

namespace Landetix.GameComponent.Other.OtherView
{
	public class InterchangeConfirmationSettingView : FullScreenDialogBase
	{
		[SerializeField]
		UIToggle settingToggle;

		[SerializeField]
		public OtherInterchangeTransition otherInterhangeTransition;

		private Action<Action> closeTransition;
		private Action onDialogClosed;
		UserSettingDataEntry _userSetting;

		/// <summary>
		/// Fetched or created on first access, then cached for the dialog's lifetime.
		/// </summary>
		UserSettingDataEntry userSetting
		{
			get
			{
				if (this._userSetting == null)
				{
					this._userSetting = UserSetting.GetOrCreateUserSettingDaoEntry();
				}
				return this._userSetting;
			}
		}

		public void Initialize()
		{
			var panel = this.GetComponent<UIPanel>();
			panel.ResetAnchors();
			panel.UpdateAnchors();
			// Resets to a plain close with no after-close action, since an earlier link press may
			// have left the confirm transition and web-view action set.
			this.closeTransition = this.otherInterhangeTransition.CloseInterchange;
			this.onDialogClosed = null;
			// The toggle shows on when the last skip timestamp plus 14 days in milliseconds
			// (1,209,600,000) is still later than DateUtil.UnixTime(). A null or older timestamp
			// shows it off.
			if(this.userSetting.SkipInterchangeConfirmationUpdatedAt != null &&
			   this.userSetting.SkipInterchangeConfirmationUpdatedAt.Value + (long)new TimeSpan(14,0,0,0).TotalMilliseconds > DateUtil.UnixTime())
			{
				settingToggle.value = true;
			}
			else
			{
				settingToggle.value = false;
			}
		}

		public override void Back ()
		{
			this.OnClickCloseButton();
		}

		public void OnClickCloseButton()
		{
			this.settingToggle.enabled = false;
			this.Close();
		}

		public void OnClickLinkButton()
		{
			this.settingToggle.enabled = false;
			// Only a ticked toggle records a new timestamp; an unticked one leaves any earlier
			// timestamp in place.
			if(this.settingToggle.value == true)
			{
				this.userSetting.SkipInterchangeConfirmationUpdatedAt = DateUtil.UnixTime();
				HeapManager.UpdateDirtyDao();
			}
			this.closeTransition = this.otherInterhangeTransition.ConfirmInterchange;
			this.onDialogClosed = () => Singleton<WebViewManager>.Instance.OpenLobi();
			this.Close();
		}

		public void OnChangeSettingValue()
		{
			Singleton<DeALAudio>.Instance.Play("CommonUISE", "Select_Normal");
		}

		override protected void RestoreInitialState()
		{
		}

		override protected void OnClose()
		{
			// The after-close action, such as opening the web view after a link press, runs before
			// base.OnClose.
			if(this.onDialogClosed != null)
			{
				this.onDialogClosed.Invoke();
			}
			base.OnClose();
		}

		protected override IEnumerator PlayOpenAnimation()
		{
			// Turns the base animation flag off, then waits for the transition's callback before
			// handing control to the base coroutine.
			this.DontPlayOpenAnimation = true;
			var playing = true;
			this.otherInterhangeTransition.OpenInterchange(() => playing = false);
			while(playing)
			{
				yield return null;
			}
			yield return StartCoroutine(base.PlayOpenAnimation());
		}

		protected override IEnumerator PlayCloseAnimation()
		{
			this.DontPlayCloseAnimation = true;
			// Falls back to CloseInterchange when no transition has been set.
			var closeTransition = this.closeTransition ?? this.otherInterhangeTransition.CloseInterchange;

			var playing = true;
			closeTransition(() => playing = false);
			while(playing)
			{
				yield return null;
			}
			yield return StartCoroutine(base.PlayCloseAnimation());
		}
	}
}
