/*
 * Manages the ranking screen footer, made of a back button, a close button and a row of tab
 * buttons. SetupNormal shows back and tabs with the Position tab highlighted, while
 * SetupOnlyCloseButton shows only the close button. Both reset the animations so that Show starts
 * from the entry pose. Show and Hide play the matching clip on each active part at the same time
 * and call onFinish once all of them have finished. Initialize must run first, because it fetches
 * each part's Animation.
 */
using UnityEngine;
using System.Collections;

using Landetix.Library;
using System;


namespace Landetix.GameComponent.RankMatch {
    public class RmcRankingFooterController : GameBehaviour {
        [SerializeField] private GameObject goBackButtonGO;
        [SerializeField] private GameObject closeButtonGO;
        [SerializeField] private GameObject switchTabButtonsGO;

        [SerializeField] UISprite rankingButtonBGSprite;
        [SerializeField] UISprite dailyRewardButtonBGSprite;
        [SerializeField] UISprite midTermRewardButtonBGSprite;

        

        private Animation goBackButtonAnim;
        private Animation closeButtonAnim;
        private Animation switchTabButtonsAnim;

        public void Initialize() {
            goBackButtonAnim = goBackButtonGO.GetComponent<Animation>();
            closeButtonAnim = closeButtonGO.GetComponent<Animation>();
            switchTabButtonsAnim = switchTabButtonsGO.GetComponent<Animation>();
        }

        public void SetupNormal() {
            goBackButtonGO.SetActive(true);
            closeButtonGO.SetActive(false);
            switchTabButtonsGO.SetActive(true);

            // A normal setup always starts with the Position tab highlighted.
            ChangeTabState(RmcUIRankingController.TabState.Position);

            ResetAnimation();
        }

        public void SetupOnlyCloseButton() {
            goBackButtonGO.SetActive(false);
            closeButtonGO.SetActive(true);
            switchTabButtonsGO.SetActive(false);

            ResetAnimation();
        }

        /// <summary>
        /// Exactly one of the three background sprites becomes BtnOn. Any other TabState throws
        /// ArgumentException.
        /// </summary>
        public void ChangeTabState(RmcUIRankingController.TabState tabState) {
            switch (tabState) {
                case RmcUIRankingController.TabState.Position: {
                        rankingButtonBGSprite.spriteName = "BtnOn";
                        midTermRewardButtonBGSprite.spriteName = "BtnOff";
                        dailyRewardButtonBGSprite.spriteName = "BtnOff";
                        break;
                    }
                case RmcUIRankingController.TabState.MidTermReward: {
                        rankingButtonBGSprite.spriteName = "BtnOff";
                        midTermRewardButtonBGSprite.spriteName = "BtnOn";
                        dailyRewardButtonBGSprite.spriteName = "BtnOff";
                        break;
                    }
                case RmcUIRankingController.TabState.DailyReward: {
                        rankingButtonBGSprite.spriteName = "BtnOff";
                        midTermRewardButtonBGSprite.spriteName = "BtnOff";
                        dailyRewardButtonBGSprite.spriteName = "BtnOn";
                        break;
                    }
                default: {
                        throw new ArgumentException(string.Format("Unhandled TabState:{0}!", tabState));
                    }
            }
        }

        #region Animation
        public void Show(System.Action onFinish = null) {
            StartCoroutine(ShowRoutine(onFinish));
        }

        private IEnumerator ShowRoutine(System.Action onFinish) {
            // waitCount counts the animations still running. Each active part adds one, and its
            // completion callback, which captures this local, subtracts one.
            int waitCount = 0;
            // activeInHierarchy is false when the part or any of its parents is inactive, so parts
            // turned off by the Setup methods are skipped.
            if (goBackButtonGO.activeInHierarchy) {
                waitCount++;
                StartCoroutine(
                    goBackButtonAnim.PlayWithCallback(
                    "BtnFadeInFromLeft",
                    () => {
                        waitCount--;
                    }));
            }

            if (closeButtonGO.activeInHierarchy) {
                waitCount++;
                StartCoroutine(
                    closeButtonAnim.PlayWithCallback(
                    "BtnScaleFadeIn",
                    () => {
                        waitCount--;
                    }));
            }

            if (switchTabButtonsGO.activeInHierarchy) {
                waitCount++;
                StartCoroutine(
                    switchTabButtonsAnim.PlayWithCallback(
                     "BtnFadeInFromBottom",
                     () => {
                         waitCount--;
                     }));
            }

            // Polls once per frame. If no part is active, waitCount is 0, the loop is skipped and
            // onFinish runs at once during the Show call.
            while (waitCount > 0) {
                yield return null;
            }

            if (onFinish != null) onFinish();
        }

        public void Hide(System.Action onFinish = null) {
            StartCoroutine(HideRoutine(onFinish));
        }

        /// <summary>
        /// Mirrors ShowRoutine using the fade-out clips, with the same counting and polling.
        /// </summary>
        private IEnumerator HideRoutine(System.Action onFinish) {
            int waitCount = 0;
            if (goBackButtonGO.activeInHierarchy) {
                waitCount++;
                StartCoroutine(
                    goBackButtonAnim.PlayWithCallback(
                    "BtnFadeOutToLeft",
                    () => {
                        waitCount--;
                    }));
            }

            if (closeButtonGO.activeInHierarchy) {
                waitCount++;
                StartCoroutine(
                    closeButtonAnim.PlayWithCallback(
                    "BtnScaleFadeOut",
                    () => {
                        waitCount--;
                    }));
            }

            if (switchTabButtonsGO.activeInHierarchy) {
                waitCount++;
                StartCoroutine(
                    switchTabButtonsAnim.PlayWithCallback(
                     "BtnFadeOutToBottom",
                     () => {
                         waitCount--;
                     }));
            }

            while (waitCount > 0) {
                yield return null;
            }

            if (onFinish != null) onFinish();
        }

        private void ResetAnimation() {
            // Every part, active or not, is sampled at the start of its fade-in clip, so a part
            // shown later begins from that pose.
            goBackButtonAnim.SampleBegin("BtnFadeInFromLeft");
            closeButtonAnim.SampleBegin("BtnScaleFadeIn");
            switchTabButtonsAnim.SampleBegin("BtnFadeInFromBottom");
        }
        #endregion
    }
}
