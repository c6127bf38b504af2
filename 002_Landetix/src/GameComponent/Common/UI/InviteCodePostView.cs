/*
 * Shows the player's invite code in a dialog with a close button and up to four share buttons
 * (Twitter, LINE, Facebook, mail). Initialize must run first. It stores the code retriever and
 * close callback, hides the view, wires and disables every button, places the visible share
 * buttons and starts fetching the code. PrepareOpen then shows the view and runs
 * RefreshInviteCodeInternal, which waits for the code, fills the labels and enables the buttons.
 */
using System;
using System.Collections;
using TeldaRel;
using TeldaRel.Localize;
using Landetix.Model.Friend;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	public class InviteCodePostView : GameDialogBase
	{
		[SerializeField]
		private UIButton closeButton;
		[SerializeField]
		private UILabel zeroUsedCountLabel;
		[SerializeField]
		private UIWidget usedCountLabelWidget;
		[SerializeField]
		private UILabel usedCountLabel;
		[SerializeField]
		private UILabel inviteCodeLabel;
		[SerializeField]
		private UIButton twitterInvitationButton;
		[SerializeField]
		private UIButton lineInvitationButton;
		[SerializeField]
		private UIButton facebookInvitationButton;
		[SerializeField]
		private UIButton mailInvitationButton;
		
		private IInviteCodeRetriever inviteCodeRetriever;
        private System.Action onTapCloseButton;

		/// <summary>
		/// Sends the back action to the same callback as the close button; before Initialize sets
		/// that callback, nothing happens.
		/// </summary>
		public override void Back()
        {
            if (this.onTapCloseButton != null)
            {
                this.onTapCloseButton();
            }
		}

		/// <summary>
		/// A null onTapCloseButton throws here, so the close delegate can call it later without a
		/// check. A fetch starts only if the retriever has no code yet, so a code fetched earlier
		/// is reused.
		/// </summary>
		public void Initialize(IInviteCodeRetriever inviteCodeRetriever, System.Action onTapCloseButton)
		{
			this.inviteCodeRetriever = inviteCodeRetriever;
			this.onTapCloseButton = onTapCloseButton;

            if (this.onTapCloseButton == null)
            {
                throw new System.Exception("onTapCloseButton cannot be null!");
            }

			this.InitializeAnchors();
			this.gameObject.SetActive(false);

			this.InitializeButtons();

            if (!this.inviteCodeRetriever.HasRetrievedInviteCode)
            {
                this.inviteCodeRetriever.GetInviteCode();
            }
		}

		/// <summary>
		/// Anchors this view's UIRect to whatever transform is its parent when Initialize runs,
		/// then resets the parent's own anchors.
		/// </summary>
		private void InitializeAnchors()
		{
			// 初期親のAnchorクリア
			Transform initialParentTransform = this.transform.parent;
			GetComponent<UIRect> ().SetAnchor (initialParentTransform);

			// 再設定
			initialParentTransform.GetComponent<UIRect> ().ResetAnchors ();
		}

		private void InitializeButtons()
		{
			this.closeButton.onClick.Add (new EventDelegate (delegate() {
				this.onTapCloseButton();
			}));

			FriendInviter friendInviter = new FriendInviter ();

			// Each share delegate reads InviteCode when it is tapped, not when it is wired, so it
			// posts a code that arrived after Initialize.
			this.twitterInvitationButton.onClick.Add (new EventDelegate (delegate() {
				StartCoroutine (CallActionAfterMemoryRelease (delegate() {
					friendInviter.PostInvitation2Twitter (this.inviteCodeRetriever.InviteCode);
				}));
			}));
			this.lineInvitationButton.onClick.Add (new EventDelegate (delegate() {
				StartCoroutine (CallActionAfterMemoryRelease (delegate() {
					friendInviter.PostInvitation2LINE (this.inviteCodeRetriever.InviteCode);
				}));
			}));
			this.facebookInvitationButton.onClick.Add (new EventDelegate (delegate() {
				StartCoroutine (CallActionAfterMemoryRelease (delegate() {
					friendInviter.PostInvitation2Facebook (this.inviteCodeRetriever.InviteCode);
				}));
			}));
			// Mail posts at once, without the touch guard and memory release that the other three
			// go through.
			this.mailInvitationButton.onClick.Add (new EventDelegate (delegate() {
				friendInviter.PostInvitation2Mail (this.inviteCodeRetriever.InviteCode);
			}));

			// All buttons stay disabled until RefreshInviteCodeInternal has a result.
			this.closeButton.isEnabled = false;
			this.twitterInvitationButton.isEnabled = false;
			this.lineInvitationButton.isEnabled = false;
			this.facebookInvitationButton.isEnabled = false;
			this.mailInvitationButton.isEnabled = false;

			// SNSボタンの表示制御
			this.zeroUsedCountLabel.alpha = 0.01f;
			this.usedCountLabelWidget.alpha = 0.01f;

			int activeButtonNum = 0;
			UIButton[] snsButtons = new UIButton[4];

			// Hides a button whose config flag is set; otherwise it appends the button to
			// snsButtons, so the array holds the visible buttons in Twitter, LINE, Facebook, mail
			// order.
			Action<UIButton, bool> setDisplayStatus = delegate(UIButton button, bool hideFlag) {

				if (hideFlag)
				{
					button.gameObject.SetActive(false);
				}	
				else
				{
					snsButtons[activeButtonNum] = button;
					activeButtonNum++;
				}
			};

			setDisplayStatus (this.twitterInvitationButton, GlobalConfig.HideTwitterInviteButton);
			setDisplayStatus (this.lineInvitationButton, GlobalConfig.HideLineInviteButton);
			setDisplayStatus (this.facebookInvitationButton, GlobalConfig.HideFacebookInviteButton);
			setDisplayStatus (this.mailInvitationButton, GlobalConfig.HideMailInviteButton);

			// リサイズ
			float cellWidth = 600f / (2*activeButtonNum);
			for(int buttonIndex = 0; buttonIndex < activeButtonNum; buttonIndex++) 
			{
				float xPosition = -300f + cellWidth*(2*buttonIndex + 1);
				UnityEngine.Transform t = snsButtons[buttonIndex].transform;
				UnityEngine.Vector3 localPos = t.localPosition;
				t.localPosition = new UnityEngine.Vector3 (xPosition, localPos.y, localPos.z);
			}
		}

		protected override void PrepareOpen ()
		{
			base.PrepareOpen ();
			// The object must be active before StartCoroutine, because Unity does not start
			// coroutines on an inactive GameObject.
			this.gameObject.SetActive (true);
			this.StartCoroutine (this.RefreshInviteCodeInternal ());
		}

		/// <summary>
		/// Runs on every open and clears the code label first, so an old code is not shown while it
		/// waits.
		/// </summary>
		private IEnumerator RefreshInviteCodeInternal()
        {
            this.inviteCodeLabel.text = string.Empty;

            if (!this.inviteCodeRetriever.HasRetrievedInviteCode)
            {
                // Blocks touches and shows a loading indicator while it polls once per frame for a
                // result. Guard and Unguard use the same key, so they pair.
                TouchGuardManager.Guard("InviteCodePostView.RefreshInviteCode");

                LoadingIndicator loadingIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);

                while (!this.inviteCodeRetriever.HasRetrievedInviteCode)
                {
                    yield return null;
                }

                loadingIndicator.Close();

                TouchGuardManager.Unguard("InviteCodePostView.RefreshInviteCode");

                // This empty-code check runs only on the waiting branch; a code the retriever
                // already holds when the dialog opens goes straight to the label.
                if (string.IsNullOrEmpty(this.inviteCodeRetriever.InviteCode))
                {
                    Debug.LogError("InviteCode is not valid!");
                    // On an empty code only the close button is enabled, so the dialog can still
                    // be closed from its buttons.
                    this.closeButton.isEnabled = true;
                    yield break;
                }
            }

            // A used count of zero or less fades in the zero label; a positive count is written
            // into usedCountLabel and its widget fades in over 0.3 s.
            this.inviteCodeLabel.text = this.inviteCodeRetriever.InviteCode;

			// 紹介済み人数.
			if (this.inviteCodeRetriever.InviteCodeUsedCount <= 0) {
				// 人数 = 0
				TweenAlpha.Begin (this.zeroUsedCountLabel.gameObject, 0.3f, 1);
			}
			else
			{	
				// 人数 != 0
				this.usedCountLabel.text = this.inviteCodeRetriever.InviteCodeUsedCount.ToString(); 

				TweenAlpha.Begin (this.usedCountLabelWidget.gameObject, 0.3f, 1);
			}

			this.closeButton.isEnabled = true;
			this.facebookInvitationButton.isEnabled = true;
			this.lineInvitationButton.isEnabled = true;
			this.mailInvitationButton.isEnabled = true;
			this.twitterInvitationButton.isEnabled = true;
            yield break;
        }

		/// <summary>
		/// Blocks touches, waits 0.3 s, releases inactive NGUI draw calls, disposes all cached
		/// resources, unloads unused assets and forces a garbage collection. It then waits 0.5 s
		/// more before unblocking and running mainAction, so the action starts about 0.8 s after
		/// the tap.
		/// </summary>
		private IEnumerator CallActionAfterMemoryRelease(Action mainAction)
		{
			TouchGuardManager.Guard("InviteCodePostView.CallActionAfterMemoryRelease");

			// 消えるのを待つ
			yield return new WaitForSeconds (0.3f);	

			UIDrawCall.ReleaseInactive ();

			// キャッシュメモリ解放
			CachedResourceManager.Instance.DisposeAllResource ();
			Resources.UnloadUnusedAssets ();
			GC.Collect ();

			yield return new WaitForSeconds (0.5f);

			TouchGuardManager.Unguard("InviteCodePostView.CallActionAfterMemoryRelease");

			// 呼出し元処理を実行
			mainAction ();
		}

		/// <summary>
		/// Blocks touches for one second, then unblocks and runs mainAction.
		/// </summary>
		private IEnumerator CallActionAfterWait(Action mainAction)
		{
			TouchGuardManager.Guard("InviteCodePostView.CallActionAfterWait");

			// 消えるのを待つ
			yield return new WaitForSeconds (1f);	

			TouchGuardManager.Unguard("InviteCodePostView.CallActionAfterWait");

			// 呼出し元処理を実行
			mainAction ();
		}
	}
}
