/*
 * Drives a storm notice panel that shows one of two variants, picked by the flag passed to Setup:
 * the "come" icon and character set when the storm has started, or the "end" set otherwise.
 * Initialize must run first to cache each variant's Animation and hide the panel, and Setup hides
 * every part again before each use. Show registers the panel for back-key handling and plays the
 * in-clips in two waves, enabling the close button only when both are done. Hide plays the
 * matching out-clips and unregisters the panel.
 */
using System.Collections;

using UnityEngine;

using Landetix.Library;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;

using TeldaRel.Scene;
using TeldaRel.DeAL;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcUIStormController : RmcResourceUIBase, IBackKeyAcceptable
    {
        [SerializeField]
        private UIButton closeButton;
        [SerializeField]
        private Animation closeButtonAnim;

        [SerializeField]
        private GameObject stormIconComeGO;
        [SerializeField]
        private GameObject stormIconEndGO;
        [SerializeField]
        private GameObject navCharaSetComeGO;
        [SerializeField]
        private GameObject navCharaSetEndGO;

        private GameObject cachedGO;

        private Animation stormIconComeAnim;
        private Animation stormIconEndAnim;
        private Animation navCharaSetComeAnim;
        private Animation navCharaSetEndAnim;

        /// <summary>
        /// Set in Setup and read by both routines, so Hide plays its out-clips on the same variant
        /// that Show brought in.
        /// </summary>
        private bool hasStormStarted;
        public bool IsVisible { get; private set; }

        public void Initialize()
        {
            InitializeAnchors();

            stormIconComeAnim = stormIconComeGO.GetComponent<Animation>();
            stormIconEndAnim = stormIconEndGO.GetComponent<Animation>();
            navCharaSetComeAnim = navCharaSetComeGO.GetComponent<Animation>();
            navCharaSetEndAnim = navCharaSetEndGO.GetComponent<Animation>();

            cachedGO = gameObject;
            cachedGO.SetActive(false);

            // The close button stays disabled until ShowRoutine has finished every in-clip, so it
            // cannot be pressed mid-transition.
            closeButton.isEnabled = false;

            IsVisible = false;
        }

        public void Setup(bool hasStormStarted)
        {
            this.hasStormStarted = hasStormStarted;

            stormIconComeGO.SetActive(false);
            navCharaSetComeGO.SetActive(false);
            stormIconEndGO.SetActive(false);
            navCharaSetEndGO.SetActive(false);
            cachedGO.SetActive(false);
            closeButton.isEnabled = false;
            IsVisible = false;

            // Starts the close button fully transparent, so nothing of it shows before its in-clip
            // plays.
            closeButtonAnim.GetComponent<AnimatedAlpha>().alpha = 0f;

            RmcUIController.Instance.UIBackGroundBlurCtrl.Setup();
        }

        public void Show()
        {
            cachedGO.SetActive(true);
            IsVisible = true;

            HistoryManager.PushBackableElem(this);
            StartCoroutine(ShowRoutine());
        }

        /// <summary>
        /// Runs two waves in sequence, each with its own waitCount in a separate scope: first the
        /// storm icon with the background blur, then the close button with the character cut-in.
        /// </summary>
        private IEnumerator ShowRoutine()
        {
            {
                // Counts clips still playing; each callback decrements it, and the loop below
                // yields one frame at a time until it is back to zero.
                int waitCount = 0;

                if (hasStormStarted)
                {
                    stormIconComeGO.SetActive(true);
                    waitCount++;
                    StartCoroutine(stormIconComeAnim.PlayWithCallback("StormIconIn", () => { waitCount--; }));
                }
                else
                {
                    stormIconEndGO.SetActive(true);
                    waitCount++;
                    StartCoroutine(stormIconEndAnim.PlayWithCallback("StormIconIn", () => { waitCount--; }));
                }

                // The blur is not counted in waitCount, so this wave waits only for the icon clip.
                RmcUIController.Instance.UIBackGroundBlurCtrl.Show();

                while (waitCount > 0)
                {
                    yield return null;
                }
            }

            {
                int waitCount = 0;

                waitCount++;
                StartCoroutine(closeButtonAnim.PlayWithCallback("BtnCloseIn", () => { waitCount--; }));

                if (hasStormStarted)
                {
                    navCharaSetComeGO.SetActive(true);
                    waitCount++;
                    StartCoroutine(navCharaSetComeAnim.PlayWithCallback("StormCharacterCutinIn", () => { waitCount--; }));
                }
                else
                {
                    navCharaSetEndGO.SetActive(true);
                    waitCount++;
                    StartCoroutine(navCharaSetEndAnim.PlayWithCallback("StormCharacterCutinIn", () => { waitCount--; }));
                }

                while (waitCount > 0)
                {
                    yield return null;
                }
            }

            closeButton.isEnabled = true;
        }

        public void Hide()
        {
            StartCoroutine(HideRoutine());
        }

        /// <summary>
        /// Starts every out-clip at once (icon and cut-in of the variant chosen in Setup, plus the
        /// close button) and waits for all three callbacks before leaving the back-key history,
        /// clearing IsVisible and deactivating the panel.
        /// </summary>
        private IEnumerator HideRoutine()
        {
            int waitCount = 0;

            if (hasStormStarted)
            {
                waitCount++;
                StartCoroutine(stormIconComeAnim.PlayWithCallback("StormIconOut", () => { waitCount--; }));

                waitCount++;
                StartCoroutine(navCharaSetComeAnim.PlayWithCallback("StormCharacterCutinOut", () => { waitCount--; }));
            }
            else
            {
                waitCount++;
                StartCoroutine(stormIconEndAnim.PlayWithCallback("StormIconOut", () => { waitCount--; }));

                waitCount++;
                StartCoroutine(navCharaSetEndAnim.PlayWithCallback("StormCharacterCutinOut", () => { waitCount--; }));
            }

            waitCount++;
            StartCoroutine(closeButtonAnim.PlayWithCallback("BtnCloseOut", () => { waitCount--; }));

            RmcUIController.Instance.UIBackGroundBlurCtrl.Hide();

            while (waitCount > 0)
            {
                yield return null;
            }

            HistoryManager.RemoveBackableElem(this);
            IsVisible = false;
            cachedGO.SetActive(false);
        }

        /// <summary>
        /// The back key opens the quit-application dialog instead of closing this panel.
        /// </summary>
        public void Back()
        {
            AlertDialog.OpenQuitApplicationDialog();
        }
    }
}
