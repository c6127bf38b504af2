/*
 * Builds the top menu of the Other screen. PrepareOpen links each button to a handler and hides
 * some buttons according to GlobalConfig flags. A handler either opens a web dialog through
 * WebViewManager while holding a named TouchGuardManager guard, or closes this view and opens a
 * sub view prefab through OpenNextViewAfterClose. Each sub view is wrapped in an
 * OtherBackKeyAcceptor on HistoryManager's stack. The acceptor creates the view under a shared
 * parent object, and on Back it closes the view and reopens the acceptor then on top. Platform
 * game sign-in runs as a coroutine that polls the sign-in result once per frame.
 */
using UnityEngine;
using System.Collections;
using Landetix.GameComponent.Common;
using TeldaRel.DeAL;
using Landetix.Library;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common.UI;
using TeldaRel.Scene;

using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.Other
{
    /// <summary>
    /// Top-level Other menu view; opening, closing and the OnDialogClosed event come from
    /// OtherViewBase and FullScreenDialogBase.
    /// </summary>
    public class OtherTopView : OtherViewBase
    {
        
        Animation anim;
        [SerializeField]
        UIButton goBackButton;
        
        [SerializeField]
        UIButton goFeedbackButton;
        [SerializeField]
        UIButton goInquiryButton;
        [SerializeField]
        UIButton goNotificationButton;
        [SerializeField]
        UIButton goHowToPlayButton;
        [SerializeField]
        UIButton goRemainingGemButton;
        [SerializeField]
        UIButton goDeviceChangeButton;
        [SerializeField]
        UIButton goCampaignButton;
        [SerializeField]
        UIButton goOptionSettingButton;
        [SerializeField]
        UIButton goPrivacyPolicyButton;
        [SerializeField]
        UIButton goSpecialLawButton;
        [SerializeField]
        UIButton goMoneyLawButton;
        [SerializeField]
        UIButton goCopyRightButton;
        [SerializeField]
        UIButton goTermOfUseButton;
        [SerializeField]
        UIButton goCreditButton;
        [SerializeField]
        UIButton goGameCenterButton;

        /// <summary>
        /// Prefabs for sub views; any prefab passed to OpenNextViewAfterClose must yield an
        /// OtherViewBase from GameDialogFactory, or OtherBackKeyAcceptor.OpenView throws.
        /// </summary>
        [SerializeField]
        GameObject deviceChangeViewPrefab;
        [SerializeField]
        GameObject optionViewPrefab;
        [SerializeField]
        GameObject privacyPolicyViewPrefab;
        [SerializeField]
        GameObject specialLawViewPrefab;
        [SerializeField]
        GameObject copyRightViewPrefab;
        [SerializeField]
        GameObject termOfUseViewPrefab;
        [SerializeField]
        GameObject creditViewPrefab;

        /// <summary>
        /// Base preparation runs first, then every button is wired. The visibility flags are
        /// applied last and only ever deactivate buttons, so a button hidden by one flag stays
        /// hidden whatever the other flags say.
        /// </summary>
        protected override void PrepareOpen()
        {
            Debug.Log("Preparing");
            base.PrepareOpen();

            this.goBackButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoBackAfterClose();
                })); ;
            
            this.goFeedbackButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoFeedback();
                }));
            
            this.goInquiryButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoInquiry();
                }));

            this.goNotificationButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoNotification();
                }));

            this.goHowToPlayButton.onClick.Add(
                new EventDelegate(() =>
                {
                    // GoHowToPlay is a coroutine, so the click has to start it; calling it
                    // directly would only create the enumerator and run none of its steps.
                    StartCoroutine(GoHowToPlay());
                }));

            this.goRemainingGemButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoRemainingGem();
                }));

            this.goDeviceChangeButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoDeviceChange();
                }));

            this.goCampaignButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoCampaign();
                }));

            this.goOptionSettingButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoOptionSettings();
                }));

            this.goPrivacyPolicyButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoPrivacyPolicy();
                }));

            this.goSpecialLawButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoSpecialLaw();
                }));

            this.goMoneyLawButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoMoneyLaw();
                }));

            this.goCopyRightButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoCopyRight();
                }));

            this.goTermOfUseButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoTermOfUse();
                }));

            this.goCreditButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoCredit();
                }));

            this.goGameCenterButton.onClick.Add(
                new EventDelegate(() =>
                {
                    this.GoPlatformGamesLogin();
                }));

            // ---- 審査対策
            if (GlobalConfig.IsUnderInspection)
            {
                // The campaign button can be hidden by any of three separate flags: inspection,
                // CBT or HideAndroidCampaignButton.
                goCampaignButton.gameObject.SetActive(false);
            }
            // ---- CBT対策
            if (GlobalConfig.IsCBT)
            {
                goDeviceChangeButton.gameObject.SetActive(false);
                goCampaignButton.gameObject.SetActive(false);
            }
            if (GlobalConfig.HideAndroidCampaignButton)
            {
                goCampaignButton.gameObject.SetActive(false);
            }

            if (GlobalConfig.HideRemainingGemButton)
            {
                goRemainingGemButton.gameObject.SetActive(false);
            }
            if (GlobalConfig.HideHowToPlayButton)
            {
                goHowToPlayButton.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// ご意見関連
        /// </summary>
        void GoFeedback()
        {
            // Each web dialog handler guards touches under its own key and passes WebViewManager a
            // callback that unguards the same key. The two strings must stay identical, or the
            // Unguard call will not match the Guard call.
            TouchGuardManager.Guard("OtherTopView.FeedBackDialog");

            WebViewManager.Instance.OpenFeedbackDialog(
                delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView)
                {
                    TouchGuardManager.Unguard("OtherTopView.FeedBackDialog");
                });
        }

        /// <summary>
        /// ご質問関連
        /// </summary>
        void GoInquiry()
        {
            TouchGuardManager.Guard("OtherTopView.InquiryDialog");

            WebViewManager.Instance.OpenInquiryDialog(
                delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView)
                {
                    TouchGuardManager.Unguard("OtherTopView.InquiryDialog");
                });
        }

        void GoNotification()
        {
            TouchGuardManager.Guard("OtherTopView.NotificationDialog");

            WebViewManager.Instance.OpenNotificationDialog(
                delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView)
                {
                    TouchGuardManager.Unguard("OtherTopView.NotificationDialog");
                }, null, null);
        }

        /// <summary>
        /// 修練法（ガイドのよみもの）
        /// </summary>
        IEnumerator GoHowToPlay()
        {
            // The guard covers only the half-second wait and the OpenFAQ call. It is released as
            // soon as OpenFAQ returns, not when the FAQ is closed.
            TouchGuardManager.Guard("GoHowToPlay");
            yield return new WaitForSeconds(0.5f);
            WebViewManager.Instance.OpenFAQ();
            TouchGuardManager.Unguard("GoHowToPlay");
        }

        /// <summary>
        /// 魔石
        /// </summary>
        void GoRemainingGem()
        {
            // The opening steps are wrapped in an action so they can either run at once or be
            // handed to the CBT warning alert as its callback.
            System.Action eventToOpenGemDialog = ()=>
            {
                TouchGuardManager.Guard("OtherTopView.RemainingGemDialog");

                WebViewManager.Instance.OpenRemainingGemDialog(
                    delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView)
                    {
                        TouchGuardManager.Unguard("OtherTopView.RemainingGemDialog");
                    });
            };
            // ---- CBT対策
            if (GlobalConfig.IsCBT)
            {
                // Under CBT the gem dialog is not opened here; its opening action goes to an OK
                // alert parented to this view's panel, with localized warning texts.
                AlertDialog.OpenOk(
                    UIMisc.GetParentPanel(gameObject).transform,
                    TeldaRel.Localize.Text.Get("shop.purchase_CBT_warning_title"),
                    TeldaRel.Localize.Text.Get("shop.purchase_CBT_warning"),
                    eventToOpenGemDialog,
                    true);
            }
            else
            {
                eventToOpenGemDialog();
            }

        }

        /// <summary>
        /// 機種変更関連
        /// </summary>
        void GoDeviceChange()
        {
            this.OpenNextViewAfterClose(this.deviceChangeViewPrefab);
        }

        /// <summary>
        /// キャンペーン関連
        /// </summary>
        void GoCampaign()
        {
            TouchGuardManager.Guard("OtherTopView.CampaignDialog");

            WebViewManager.Instance.OpenCampaignDialog(
                delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView)
                {
                    TouchGuardManager.Unguard("OtherTopView.CampaignDialog");
                });
        }

        /// <summary>
        /// オプション関連
        /// </summary>
        void GoOptionSettings()
        {
            this.OpenNextViewAfterClose(this.optionViewPrefab);
        }


        /// <summary>
        /// プライバシーポリシー関連
        /// </summary>
        void GoPrivacyPolicy()
        {
            TouchGuardManager.Guard("OtherTopView.PrivacyPolicyDialog");

            WebViewManager.Instance.OpenPrivacyPolicyDialog(
                delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView)
                {
                   TouchGuardManager.Unguard("OtherTopView.PrivacyPolicyDialog");
                });
        }

        /// <summary>
        /// 特定商取引法に基づく表示関連
        /// </summary>
        void GoSpecialLaw()
        {
            TouchGuardManager.Guard("OtherTopView.SpecialLawDialog");

            WebViewManager.Instance.OpenSpecialLawDialog(
                delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView)
                {
                    TouchGuardManager.Unguard("OtherTopView.SpecialLawDialog");
                });
        }

        /// <summary>
        /// 資金決済法の規制に関する表示関連
        /// </summary>
        void GoMoneyLaw()
        {
            TouchGuardManager.Guard("OtherTopView.MoneyLawDialog");

            WebViewManager.Instance.OpenActOnSettlementOfFunds(
                delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView)
                {
                    TouchGuardManager.Unguard("OtherTopView.MoneyLawDialog");
                });
        }

        /// <summary>
        /// 著作権表記関連
        /// </summary>
        void GoCopyRight()
        {
            this.OpenNextViewAfterClose(this.copyRightViewPrefab);
        }

        /// <summary>
        /// 利用規約関連
        /// </summary>
        void GoTermOfUse()
        {
            TouchGuardManager.Guard("OtherTopView.TermOfUseDialog");

            WebViewManager.Instance.OpenTermOfUseDialog(
                delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView)
                {
                    TouchGuardManager.Unguard("OtherTopView.TermOfUseDialog");
                });
        }

        /// <summary>
        /// クレジット表記関連
        /// </summary>
        void GoCredit()
        {
            this.OpenNextViewAfterClose(this.creditViewPrefab);
        }

        /// <summary>
        /// プラットフォーム関連
        /// </summary>
        void GoPlatformGamesLogin()
        {
            Debug.Log("Platform Games Login()");
            
			// If already signed in, the platform games UI is shown at once; otherwise sign-in runs
			// in a coroutine, which shows the UI after sign-in ends.
			if (PlatformGamesManager.IsSignIn)
			{
				PlatformGamesManager.Show();
			}
			else
			{
				StartCoroutine (WaitforSignInEnumerator ());
			}
        }

        IEnumerator WaitforSignInEnumerator()
        {
            // The async sign-in result is polled once per frame until IsDone is set.
            TeldaRel.AsyncResult result = PlatformGamesManager.SignIn();
			while (!result.IsDone)
            { 
                yield return null;
            }
            
            // On error the code and message are logged. On iOS the platform UI is shown anyway; on
            // other platforms nothing more happens.
            if (result.ErrorObj != null)
            {
				Debug.LogWarning("ErrorCode: " + result.ErrorObj.ErrorCode);
				Debug.LogWarning("ErrorMessage: " + result.ErrorObj.ErrorMessage);
				
				//★ iOSの場合は即Gamecenterを表示
				if( DeviceInformation.IsPlatform(DeviceInformation.Platform.iOS)) 
				{
					PlatformGamesManager.Show();
				}
	           yield break;
            }
            
			// A result that is done, has no error and is not successful falls through and shows
			// nothing.
			if (result.IsSuccess)
            {
                Debug.Log("Login Success");
				PlatformGamesManager.Show();
				yield break;
            }
        }
        
        /// <summary>
        /// 画面を閉じた後に次のViewを開く
        /// </summary>
        /// <param name="nextViewPrefab">Next view prefab.</param>
        protected override void OpenNextView(GameObject nextViewPrefab)
        {
            // ---- エラー
            if (nextViewPrefab == null)
            {
                // A missing prefab only logs and returns, so this view stays open.
                Debug.LogError("nextViewPrefab is null!");
                return;
            }

            // This override behaves like OpenNextViewAfterClose rather than the base's
            // open-then-close order: a handler is subscribed to OnDialogClosed and Close is
            // called, so the next view is created only after this one has closed.
            System.Action onDialogClosed = ()=>{};
            // The variable is declared first and then reassigned so the lambda can refer to itself
            // and remove itself from OnDialogClosed after a single run.
            onDialogClosed = ()=>{
                OtherBackKeyAcceptor backKeyAcceptor = new OtherBackKeyAcceptor(nextViewPrefab, transform.parent.gameObject); // ▲親が要る
				// The entry is pushed and then opened. A later Back on it pops this entry and
				// reopens whatever OtherBackKeyAcceptor is then on top.
				HistoryManager.PushBackableElem(backKeyAcceptor);
				backKeyAcceptor.OpenView();
                OnDialogClosed -= onDialogClosed;
            };
            OnDialogClosed += onDialogClosed;
            this.Close();
        }
    }

    /// <summary>
    /// History entry for one Other sub view. It keeps the prefab and the parent object so the view
    /// can be built again whenever this entry becomes the top of HistoryManager's stack after a
    /// Back.
    /// </summary>
    public class OtherBackKeyAcceptor : IBackKeyAcceptable
    {
        GameObject otherViewBasePrefab;
        GameObject viewParentGO;
        /// <summary>
        /// Optional action run during Back, after this view has closed and the previous entry has
        /// been reopened.
        /// </summary>
        System.Action onBackAction;

        public OtherBackKeyAcceptor(GameObject otherViewBasePrefab, GameObject viewParentGO, System.Action onBackAction = null) {
            this.otherViewBasePrefab = otherViewBasePrefab;
            this.viewParentGO = viewParentGO;
            this.onBackAction = onBackAction;
        }

        /// <summary>
        /// Each OpenView call creates a new instance from the prefab and replaces this reference
        /// with it.
        /// </summary>
        public OtherViewBase View {get; private set;}

        public void OpenView() {
            // A null result from the factory is turned into an exception, so callers must pass a
            // prefab whose dialog resolves to OtherViewBase.
            View = GameDialogFactory.CreateDialog<OtherViewBase>(viewParentGO, otherViewBasePrefab);
            if (View == null) {
                throw new System.Exception("nextViewPrefab needs to have OtherViewBase component!");
            }
          
          // The view is anchored to the parent, and the parent's anchors are reset, before the
          // view opens.
          View.SetAnchor(viewParentGO.transform);
          viewParentGO.GetComponent<UIRect>().ResetAnchors();
			View.Open ();
		}

		public void Back (){
            // Back with no view only logs. This covers OpenView never having set the view, and a
            // destroyed view, since Unity compares destroyed objects equal to null.
            if (View == null) {
                Debug.LogError("otherViewBase is null! Seems to have been destroyed already.");
                return;
            }
			System.Action onDialogClosed = null;

			// After the view closes, this entry is popped. If the stack still holds an entry and
			// it is an OtherBackKeyAcceptor, its view is rebuilt; entries of other types are left
			// alone. Example: with stack [A, B] and B on top, Back on B closes B, pops B, and
			// A.OpenView builds a fresh A view.
			onDialogClosed = () => {
                // 戻ります
	            HistoryManager.PopBackableElem();
                if (HistoryManager.BackableElemStack.Count > 0) {
				    IBackKeyAcceptable backKeyAcceptor = HistoryManager.PeekBackableElem();
                    OtherBackKeyAcceptor otherBackKeyAcceptor = backKeyAcceptor as OtherBackKeyAcceptor;
                    if (otherBackKeyAcceptor != null) {
                        otherBackKeyAcceptor.OpenView();
                    }
                }
                if (onBackAction != null) { onBackAction(); }
				View.OnDialogClosed -= onDialogClosed;
            };
			View.OnDialogClosed += onDialogClosed;
            UIInput ui = View.GetComponentInChildren<UIInput>();
            if(ui != null){
                ui.gameObject.SetActive (false);
            }
            View.Close();
        }
    }
}
