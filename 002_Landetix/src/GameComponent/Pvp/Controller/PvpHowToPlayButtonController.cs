/*
 * Shows either a tutorial button or a how-to-play button, depending on whether the first PvP
 * tutorial is finished, and opens a web view with the how-to-play page on click. A click marks the
 * tutorial finished, takes a touch guard and fades the tutorial button out. When the web view is
 * dismissed, the buttons are swapped and the how-to-play button fades in. The guard is released on
 * one of two paths. If Escape went down while the dialog was open, Update releases it one frame
 * after the key comes up; otherwise the close routine releases it one frame after dismissal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Pvp.UI;
using Landetix.Library.Boumaru;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpHowToPlayButtonController : GameBehaviour
    {
        [SerializeField]
        private UIWidget tutorialButtonWidget = null;

        [SerializeField]
        private UIWidget howToPlayButtonWidget = null;

        [SerializeField]
        private UIButton tutorialButton = null;

        [SerializeField]
        private UIButton howToPlayButton = null;

        private PvpEventTopTransition eventTopTransition = null;
        private IPvpUserStatus userStatus;
        private string howToPlayUrl;
        private bool isDialogOpened = false;
        private bool isWaitingKeyDownEscape;
        private bool isKeyDownEscapeDone;
        private bool isWaitingKeyUpEscape;
        private readonly string touchGuardKey = "PvpHowToPlayButtonController.OnClick";

        /// <summary>
        /// Escape is watched as two steps, key down and then key up. isKeyDownEscapeDone records
        /// that the down step happened, so the close routine leaves releasing the guard to this
        /// path.
        /// </summary>
        void Update()
        {
            if (isWaitingKeyDownEscape && Input.GetKeyDown(KeyCode.Escape))
            {
                isWaitingKeyDownEscape = false;
                isKeyDownEscapeDone = true;
                isWaitingKeyUpEscape = true;
            }
            if (isWaitingKeyUpEscape && Input.GetKeyUp(KeyCode.Escape))
            {
                isWaitingKeyUpEscape = false;
                StartCoroutine(TouchUnguardRoutine());
            }
        }

        /// <summary>
        /// The PvpEventTopTransition is looked up under the enclosing PvpUIRootController, so this
        /// object must sit below one. The escape flags are reset so that no key wait is pending at
        /// the start.
        /// </summary>
        public void Initialize(IPvpUserStatus userStatus, string howToPlayUrl)
        {
            PvpUIRootController pvpUIRootController = this.GetComponentInParent<PvpUIRootController>();
            eventTopTransition = pvpUIRootController.GetComponentInChildren<PvpEventTopTransition>();

            isWaitingKeyDownEscape = false;
            isKeyDownEscapeDone = false;
            isWaitingKeyUpEscape = false;

            this.userStatus = userStatus;
            this.howToPlayUrl = howToPlayUrl;

            this.isDialogOpened = false;
            // A finished tutorial shows the how-to-play button and disables the transition's
            // tutorial button; otherwise the reverse applies.
            if (userStatus.IsTutorialFinished(PvpTutorialId.Pvp1))
            {
                eventTopTransition.EnableTutorialButton = false;
                tutorialButtonWidget.gameObject.SetActive(false);
                howToPlayButtonWidget.gameObject.SetActive(true);
            }
            else
            {
                eventTopTransition.EnableTutorialButton = true;
                tutorialButtonWidget.gameObject.SetActive(true);
                howToPlayButtonWidget.gameObject.SetActive(false);
            }
        }

        public void OnClickButton()
        {
            this.userStatus.FinishTutorial(PvpTutorialId.Pvp1);
            TouchGuardManager.Guard(touchGuardKey);
            // Armed together with the guard, so the Escape watch in Update belongs to the same
            // click.
            isWaitingKeyDownEscape = true;
            isKeyDownEscapeDone = false;
            FadeOutTutorialButton();

            var boumaru = new Boumaru();
            // Each click creates a new Boumaru, whose dismiss event runs the close routine.
            boumaru.Dialog.OnDismiss += delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView)
            {
                OnDialogClose();
            };
            boumaru.LoadUrl(this.howToPlayUrl);

            isDialogOpened = true;
        }

        void OnDialogClose()
        {
            StartCoroutine(OnDialogCloseRoutine());
        }

        IEnumerator OnDialogCloseRoutine()
        {
            isDialogOpened = false;
            eventTopTransition.EnableTutorialButton = false;
            tutorialButtonWidget.gameObject.SetActive(false);
            howToPlayButtonWidget.gameObject.SetActive(true);
            FadeInHowToPlayButton();
            // The guard is held for one more frame. isKeyDownEscapeDone is read after that frame,
            // so an Escape press seen in the meantime hands the release over to Update.
            yield return null;
            if (false == isKeyDownEscapeDone)
            {
                TouchGuardManager.Unguard(touchGuardKey);
            }
        }

        IEnumerator TouchUnguardRoutine()
        {
            yield return null;
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Skipped when the tutorial button is inactive or already transparent. Otherwise alpha is
        /// tweened linearly from 1 to 0 over about 0.13 seconds on that button's GameObject,
        /// whatever alpha it starts from.
        /// </summary>
        void FadeOutTutorialButton()
        {
            if (false == tutorialButtonWidget.gameObject.activeSelf)
            {
                return;
            }

            AnimatedAlpha aa = tutorialButtonWidget.GetComponent<AnimatedAlpha>();

            if (aa.alpha == 0f)
            {
                return;
            }

            var onUpdate = new System.Action<float>((float val) => { aa.alpha = val; });
            iTween.ValueTo(tutorialButtonWidget.gameObject,
                           iTween.Hash("from", 1f,
                                       "to", 0f,
                                       "easetype", iTween.EaseType.linear,
                                       "time", 0.133333340287209f,
                                       "onupdate", onUpdate));
        }

        /// <summary>
        /// Mirrors the fade-out, going from 0 to 1, and is skipped only when the button is already
        /// fully opaque.
        /// </summary>
        void FadeInHowToPlayButton()
        {
            AnimatedAlpha aa = howToPlayButtonWidget.GetComponent<AnimatedAlpha>();

            if (aa.alpha == 1f)
            {
                return;
            }

            var onUpdate = new System.Action<float>((float val) => { aa.alpha = val; });
            iTween.ValueTo(howToPlayButtonWidget.gameObject,
                           iTween.Hash("from", 0f,
                                       "to", 1f,
                                       "easetype", iTween.EaseType.linear,
                                       "time", 0.133333340287209f,
                                       "onupdate", onUpdate));
        }
    }
}
