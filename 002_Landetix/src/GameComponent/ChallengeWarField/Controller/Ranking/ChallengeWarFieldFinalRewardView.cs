/*
 * A dialog listing the final rewards. Initialize fills the event term, picks the score tier the
 * player reached, and sets up the score and rank reward tables from the claim handler. Show and
 * Hide change the panel's AnimatedAlpha one frame after taking a touch guard, and the isHidden
 * flag turns repeated calls into immediate callbacks. Show registers the view with HistoryManager,
 * so the back key closes it the same way as the close button. Closing hides the view, unregisters
 * it, runs onClosed and destroys the object.
 */
using System;
using System.Collections;
using TeldaRel.Scene;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Ranking;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    public class ChallengeWarFieldFinalRewardView : GameBehaviour, IBackKeyAcceptable
    {
        [SerializeField]
        UILabel termLabel;
        [SerializeField]
        string termLabelFormat;
        [SerializeField]
        UIPanel panel;
        [SerializeField]
        ChallengeWarFieldRewardTableContentUI scoreRewardContent;
        [SerializeField]
        ChallengeWarFieldRewardTableContentUI rankRewardContent;
        GameObject background;
        [SerializeField]
        UIButton closeButton;
        [SerializeField]
        ChallengeWarFieldFinalRewardTransition transition;
        [SerializeField]
        ChallengeWarFieldScoreRewardList scoreRewardList;
        Action onClosed;
        /// <summary>
        /// Starts true in Awake. It lets Show and Hide act only on a real state change; otherwise
        /// they just run the callback.
        /// </summary>
        bool isHidden;

        string ShowTouchGuardKey {
            get { return "ChallengeWarFieldFinalRewardView.Show." + GetInstanceID(); }
        }

        string HideTouchGuardKey {
            get { return "ChallengeWarFieldFinalRewardView.Hide." + GetInstanceID(); }
        }

        public void Awake()
        {
            isHidden = true;
            // The panel stays invisible until Show runs.
            panel.GetComponent<AnimatedAlpha>().alpha = 0;
        }

        public void Initialize(ChallengeWarFieldRewardClaimHandler rewardClaimHandler, Action onClosed = null)
        {
            this.onClosed = onClosed;

            IChallengeWarFieldData challengeWarFieldData = rewardClaimHandler.ChallengeWarFieldData;
            // With no data the term label is disabled, and the score tier further down stays 0.
            if (challengeWarFieldData == null) {
                termLabel.enabled = false;
            } else {
                termLabel.enabled = true;
                ChallengeWarFieldSchedule schedule = new ChallengeWarFieldSchedule(challengeWarFieldData);
                DateTime openDate = schedule.OpenDate;
                DateTime closeDate = schedule.CloseDate;
                // The format receives six arguments: open year, month and day, then close year,
                // month and day, at indices 0 to 5.
                termLabel.text = string.Format(termLabelFormat,
                    openDate.Year, openDate.Month, openDate.Day,
                    closeDate.Year, closeDate.Month, closeDate.Day);
            }

            // The view is anchored to its parent, and then the parent's anchors are reset.
            GetComponent<UIRect>().SetAnchor(transform.parent);
            transform.parent.GetComponent<UIRect>().ResetAnchors();

            // スコアの報酬から適用範囲のスコアを求める
            int scoreRewardEvaluation = 0;
            if (challengeWarFieldData != null) {
                ChallengeWarFieldScoreRewardList challengeWarFieldScoreRewardList = GetComponent<ChallengeWarFieldScoreRewardList>();
                challengeWarFieldScoreRewardList.Initialize(challengeWarFieldData);
                // The first range whose MinEvaluation is at or below the score is taken. Example:
                // ranges 1000, 500, 0 with a score of 700 give 500. If no range matches, the value
                // stays 0.
                foreach (IEvaluationRangeGift evaluationRangeGift in challengeWarFieldScoreRewardList.Ranges) {
                    if (rewardClaimHandler.Score >= evaluationRangeGift.MinEvaluation) {
                        scoreRewardEvaluation = evaluationRangeGift.MinEvaluation;
                        break;
                    }
                }
            }

            // The score table receives the chosen tier threshold, while the rank table receives
            // the claimed rank.
            scoreRewardContent.Setup(rewardClaimHandler.ScoreRewardGifts, scoreRewardEvaluation, ChallengeWarFieldRewardUIMode.Score);
            rankRewardContent.Setup(rewardClaimHandler.RankingRewardGifts, rewardClaimHandler.Rank, ChallengeWarFieldRewardUIMode.Rank);
        }

        /// <summary>
        /// Closing waits for Hide, then unregisters from the back-key history, runs onClosed and
        /// destroys the object.
        /// </summary>
        public void OnClickCloseButton() {
            Hide(() => {
                HistoryManager.RemoveBackableElem(this);
                if (onClosed != null) {
                    onClosed();
                }
                if (gameObject != null) {
                    Destroy(gameObject);
                }
            });
        }

        #region IBackKeyAcceptable
        public void Back() {
            OnClickCloseButton();
        }
        #endregion

        /// <summary>
        /// Releases any show or hide guard left by a routine cut short by destruction.
        /// </summary>
        void OnDestroy()
        {
            TouchGuardManager.UnguardAllIfNecessary(ShowTouchGuardKey);
            TouchGuardManager.UnguardAllIfNecessary(HideTouchGuardKey);
        }

        public void Show(Action callback = null)
        {
            StartCoroutine(ShowRoutine(callback));
        }

        public void Hide(Action callback = null)
        {
            StartCoroutine(HideRoutine(callback));
        }

        IEnumerator ShowRoutine(Action callback)
        {
            if (!isHidden) {
                if (callback != null) {
                    callback();
                }
                yield break;
            }

            // The view is pushed to the back-key history only when it actually goes from hidden to
            // shown.
            HistoryManager.PushBackableElem(this);

            isHidden = false;
            string touchGuardKey = ShowTouchGuardKey;
            TouchGuardManager.Guard(touchGuardKey);

            // One frame passes under the touch guard before the panel becomes visible.
            yield return null;

            panel.GetComponent<AnimatedAlpha>().alpha = 1;

            TouchGuardManager.Unguard(touchGuardKey);
            if (callback != null) {
                callback();
            }
        }

        IEnumerator HideRoutine(Action callback)
        {
            if (isHidden) {
                if (callback != null) {
                    callback();
                }
                yield break;
            }

            // The state is marked hidden before the frame wait, so a second Hide during that frame
            // only runs its callback.
            isHidden = true;
            string touchGuardKey = HideTouchGuardKey;
            TouchGuardManager.Guard(touchGuardKey);

            yield return null;

            panel.GetComponent<AnimatedAlpha>().alpha = 0;

            TouchGuardManager.Unguard(touchGuardKey);
            if (callback != null) {
                callback();
            }
        }
    }
}
