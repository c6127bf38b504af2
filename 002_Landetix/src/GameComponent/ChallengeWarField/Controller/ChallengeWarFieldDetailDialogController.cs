/*
 * Shows a detail dialog for a challenge war field: Initialize fills the theme, next-theme, period
 * and rule labels, then Show and Hide run the transition's in or out animation behind a touch
 * guard. isHidden is shared by both routines, so a Show on a visible dialog or a Hide on a hidden
 * one only runs the callback. Show registers the dialog with HistoryManager and the button
 * handlers remove it, so Back acts like the close button. Each button hands control to the owner
 * through an event once the hide animation ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using TeldaRel.Scene;
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;
using Landetix.Library;

namespace Landetix.GameComponent.ChallengeWarField.Controller
{
    public class ChallengeWarFieldDetailDialogController : GameBehaviour, IBackKeyAcceptable
    {
        [SerializeField]
        private UILabel themeLabel;

        [SerializeField]
        private UILabel periodLabel;

        [SerializeField]
        private UILabel ruleLabel;

        [SerializeField]
        private UILabel nextThemeLabel;

        [SerializeField]
        private GameObject nextThemeTitleGO;

        [SerializeField]
        private JapaneseHyphenationText ruleText;

        [SerializeField]
        private UIScrollView scrollView;

        [SerializeField]
        private ChallengeWarFieldDetailDialogTransition transition;

        [SerializeField]
        private GameObject dialog;

        [SerializeField]
        private GameObject colorFilter;

        /// <summary>
        /// True from Awake until ShowRoutine starts, and again once HideRoutine starts; it decides
        /// whether a Show or Hide request animates at all.
        /// </summary>
        private bool isHidden;

        /// <summary>
        /// Each event starts with an empty delegate, so raising it with no subscribers does not
        /// throw.
        /// </summary>
        public event Action CloseButtonTap = () => {};
        public event Action RewardButtonTap = () => {};
        public event Action TutorialButtonTap = () => {};

        /// <summary>
        /// The dialog and color filter start fully transparent, so nothing is visible before Show
        /// or ShowFilter.
        /// </summary>
        public void Awake() {
            isHidden = true;
            this.dialog.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            this.colorFilter.GetComponent<AnimatedAlpha>().alpha = 0.0f;
        }

        /// <summary>
        /// currentThemes must be non-null, and challengeWarFieldMaster.ChainConfigID must resolve
        /// to a WarFieldChainConfigMaster entry.
        /// </summary>
        public void Initialize(ChallengeWarFieldMasterEntry challengeWarFieldMaster, IList<string> currentThemes, IList<string> nextThemes)
        {
            // Themes are joined by newlines with none after the last one, so ["A", "B"] gives
            // "A\nB" and an empty list gives an empty label.
            string themeText = string.Empty;
            int i = 0;
            foreach (var theme in currentThemes) {
                themeText += theme;
                i++;
                if (i != currentThemes.Count) {
                    themeText += "\n";
                }
            }
            this.themeLabel.text = themeText;

            // A null nextThemes hides both the next-theme label and its title; an empty list keeps
            // them visible with empty text.
            if (nextThemes != null) {
                string nextThemeText = string.Empty;
                i = 0;
                foreach (var theme in nextThemes) {
                    nextThemeText += theme;
                    i++;
                    if (i != nextThemes.Count) {
                        nextThemeText += "\n";
                    }
                }
                this.nextThemeLabel.text = nextThemeText;
            } else {
                this.nextThemeLabel.gameObject.SetActive(false);
                this.nextThemeTitleGO.SetActive(false);
            }

            string periodText = string.Empty;

            // Both Unix times become local dates, and each date is formatted with the same
            // localized key, giving "<open date> 〜 <close date>".
            DateTime openedAt = DateUtil.UnixTimeToLocalDateTime(challengeWarFieldMaster.OpenedAt);
            DateTime closedAt = DateUtil.UnixTimeToLocalDateTime(challengeWarFieldMaster.ClosedAt);

            string startOpenedAtString = Text.Get("challenge_war_field.detail.period", openedAt.Year, openedAt.Month, openedAt.Day);
            string startClosedAtString = Text.Get("challenge_war_field.detail.period", closedAt.Year, closedAt.Month, closedAt.Day);

            periodText += startOpenedAtString + " 〜 " + startClosedAtString;
            this.periodLabel.text = periodText;

            var warFieldChainConfigMasterEntry = TeldaRel.Transaction.Dao.GetInstance<WarFieldChainConfigMaster>().GetEntry<WarFieldChainConfigMasterEntry>(challengeWarFieldMaster.ChainConfigID);

            // The localized template is filled in argument order; the surrender rate is divided by
            // 10f and fills two slots.
            var rule_description = Text.Get("challenge_war_field.detail.rule_description",
                warFieldChainConfigMasterEntry.ScoreSetting.AreaScoreMap[3],
                warFieldChainConfigMasterEntry.ScoreSetting.AreaScoreMap[2],
                warFieldChainConfigMasterEntry.ScoreSetting.AreaPerfectScore,
                warFieldChainConfigMasterEntry.ScoreSetting.UnitPerfectScore,
                PointResultConst.SurrenderRate / 10f,
                PointResultConst.SurrenderRate / 10f);

            // The label height is read before and after the new rule text is assigned, so the
            // change in height is known.
            float oldTextHeight = this.ruleLabel.localSize.y;

            this.ruleText.text = rule_description;

            float textHeight = this.ruleLabel.localSize.y;

            // The label moves down by half the height change; if it grows from 100 to 160, it
            // moves down 30.
            float estimatedHeight = textHeight / 2.0f - oldTextHeight / 2.0f;
            Vector3 labelPos = this.ruleLabel.gameObject.transform.localPosition;
            this.ruleLabel.gameObject.transform.localPosition = new Vector3(labelPos.x, labelPos.y - estimatedHeight, labelPos.z);

            // Anchoring to the parent and resetting the parent's anchors lays the dialog out again
            // after its text changed.
            UIRect uirect = this.GetComponent<UIRect>();
            uirect.SetAnchor(transform.parent);
            transform.parent.GetComponent<UIRect>().ResetAnchors();
        }

        public void Show(System.Action callback) {
            this.StartCoroutine(ShowRoutine(callback));
        }

        IEnumerator ShowRoutine(Action callback) {
            if (!isHidden) {
                if (callback != null) {
                    callback();
                }
                yield break;
            }

            // Registered before the animation, so a back request during the show already reaches
            // Back.
            HistoryManager.PushBackableElem(this);

            isHidden = false;

            string touchGuardKey = "ChallengeWarFieldDetailView.Show";
            TouchGuardManager.Guard(touchGuardKey);

            // The transition calls back once, and the loop checks the counter each frame until
            // that happens.
            int waitCount = 1;

            transition.ShowContent(() => {
                --waitCount; 
            });

            while (waitCount > 0) {
                yield return null;
            }

            // Sets the alpha on this object's own AnimatedAlpha; Awake cleared the alpha of the
            // dialog child.
            this.GetComponent<AnimatedAlpha>().alpha = 1.0f;

            TouchGuardManager.Unguard(touchGuardKey);
            if (callback != null) {
                callback();
            }
            yield break;
        }

        public void Hide(System.Action callback) {
            this.StartCoroutine(HideRoutine(callback));
        }

        /// <summary>
        /// isHidden is set before the animation, so a second Hide during it only runs its callback.
        /// </summary>
        IEnumerator HideRoutine(Action callback) {
            if (isHidden) {
                if (callback != null) {
                    callback();
                }
                yield break;
            }            

            isHidden = true;

            string touchGuardKey = "ChallengeWarFieldDetailView.Hide";
            TouchGuardManager.Guard(touchGuardKey);

            int waitCount = 1;

            this.transition.HideContent(() => {
                --waitCount; 
            });

            while (waitCount > 0) {
                yield return null;
            }

            // The caller's callback runs before the dialog alpha is cleared, so a callback that
            // destroys the object still sees this order.
            TouchGuardManager.Unguard(touchGuardKey);
            if (callback != null) {
                callback();
            }

            this.dialog.GetComponent<AnimatedAlpha>().alpha = 0.0f;

            yield break;
        }

        /// <summary>
        /// The color filter is shown and hidden only through its alpha; Show and Hide do not touch
        /// it.
        /// </summary>
        public void ShowFilter()
        {
            this.colorFilter.GetComponent<AnimatedAlpha>().alpha = 1.0f;
        }

        public void HideFilter()
        {
            this.colorFilter.GetComponent<AnimatedAlpha>().alpha = 0.0f;
        }

        /// <summary>
        /// After the hide, the dialog leaves the history, clears the filter, raises CloseButtonTap
        /// and destroys its GameObject.
        /// </summary>
        public void OnCloseButtonTapped()
        {
            Hide (() => {
                HistoryManager.RemoveBackableElem(this);

                if(this.CloseButtonTap != null) {
                    HideFilter();
                    this.CloseButtonTap();
                }
                Destroy(this.gameObject);
            });
        }

        /// <summary>
        /// Unlike close, this path leaves the filter and GameObject as they are after raising
        /// RewardButtonTap.
        /// </summary>
        public void OnRewardButtonTapped()
        {
            Hide (() => {
                HistoryManager.RemoveBackableElem(this);

                if(this.RewardButtonTap != null)
                    this.RewardButtonTap();
            });
        }

        /// <summary>
        /// The event is raised at once, without hiding the dialog.
        /// </summary>
        public void OnTutorialButtonTapped()
        {
            this.TutorialButtonTap();
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// The back key takes the same path as the close button.
        /// </summary>
        public void Back()
        {
            OnCloseButtonTapped();
        }

    }
}
