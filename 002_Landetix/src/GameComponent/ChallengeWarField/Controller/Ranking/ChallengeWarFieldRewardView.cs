/*
 * Controls a reward dialog that lists reward tiers for either rank or score, switching between the
 * two with tab buttons. Initialize sets the term label, anchors and grid, and builds an empty
 * table. Show registers the view for the back key and blocks touches, then waits for both the
 * transition and ChangeMode before unblocking. ChangeMode fades the table out, rebuilds it from
 * the rank or score reward list through UpdateContent and fades it back in, raising ModeChanging
 * before and ModeChanged after. The isHidden and isContentHidden flags turn repeated calls into
 * immediate callbacks.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
using Landetix.GameComponent.Common.Ranking;
using TeldaRel.Scene;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    public class ChallengeWarFieldRewardView : GameBehaviour, IBackKeyAcceptable
    {
        /// <summary>
        /// The events start with empty handlers, so raising them never needs a null check.
        /// </summary>
        public event Action<ChallengeWarFieldRewardUIMode> ModeChanging = (mode) => { };
        public event Action<ChallengeWarFieldRewardUIMode> ModeChanged = (mode) => { };
        public event Action ClickEnterConditionDetailButton = () => { };
        public event Action ClickTutorialButton = () => { };

        [SerializeField] private UILabel termLabel;
        [SerializeField] private string termLabelFormat;

        [SerializeField] private UIPanel panel;
        [SerializeField] private UIPanel scrollViewPanel;
        [SerializeField] private UIGrid contentGrid;
		[SerializeField] private UIDragScrollView dragScrollView;
        [SerializeField] private UIWidget dragWidget;

        [SerializeField] private UIButton scoreButton;
        [SerializeField] private SwitchSprite scoreButtonLabelSprite;
        [SerializeField] private SwitchSprite scoreButtonBGSprite;
        [SerializeField] private UIButton rankButton;
        [SerializeField] private SwitchSprite rankButtonLabelSprite;
        [SerializeField] private SwitchSprite rankButtonBGSprite;

        [SerializeField] private GameObject rewardTableContentPrefab;

        [SerializeField] private ChallengeWarFieldRankingRewardList rankingRewardList;
        [SerializeField] private ChallengeWarFieldScoreRewardList scoreRewardList;

        [SerializeField] private UIButton closeButton;

        [SerializeField] private ChallengeWarFieldRewardTransition transition;

        /// <summary>
        /// CurrentMode is null until the first ChangeMode. Initialize resets it to null, which
        /// makes UpdateContent hide every row.
        /// </summary>
        public System.Nullable<ChallengeWarFieldRewardUIMode> CurrentMode { get; private set; }

        private Action onClosed;

        /// <summary>
        /// isHidden guards Show and Hide, isContentHidden guards the content fades, and
        /// isContentVisible mirrors the panel alpha through IsContentVisible.
        /// </summary>
        private bool isHidden;
        private bool isContentHidden;
        private bool isContentVisible;

        private Vector3 scrollViewInitialPosition;

        private List<ChallengeWarFieldRewardTableContentUI> tableContentList;

        /// <summary>
        /// This property is write-only. The selected tab is the disabled one, so the current mode's
        /// button cannot be clicked again.
        /// </summary>
        private bool ScoreButtonEnabled
        {
            set
            {
                if (value)
                {
                    scoreButtonLabelSprite.TurnOn();
                    scoreButtonBGSprite.TurnOn();
                    scoreButton.isEnabled = true;
                }
                else
                {
                    scoreButtonLabelSprite.TurnOff();
                    scoreButtonBGSprite.TurnOff();
                    scoreButton.isEnabled = false;
                }
            }
        }

        private bool RankButtonEnabled
        {
            set
            {
                if (value)
                {
                    rankButtonLabelSprite.TurnOn();
                    rankButtonBGSprite.TurnOn();
                    rankButton.isEnabled = true;
                }
                else
                {
                    rankButtonLabelSprite.TurnOff();
                    rankButtonBGSprite.TurnOff();
                    rankButton.isEnabled = false;
                }
            }
        }

        /// <summary>
        /// The keys include the instance ID, so guards taken by different views stay separate.
        /// </summary>
        private string ShowTouchGuardKey { get { return "ChallengeWarFieldRewardView.Show." + GetInstanceID(); } }
        private string HideTouchGuardKey { get { return "ChallengeWarFieldRewardView.Hide." + GetInstanceID(); } }

        private bool IsContentVisible
        {
            get { return isContentVisible; }
            set
            {
                isContentVisible = value;
                panel.alpha = value ? 1.0f : 0.0f;
            }
        }

        public void Awake()
        {
            // The view starts hidden, so the first Show and the first ShowContent actually run
            // instead of returning at once.
            isHidden = true;
            isContentHidden = true;
            IsContentVisible = false;
        }

        public void Initialize(ChallengeWarFieldSchedule schedule = null, Action onClosed = null)
        {
            this.onClosed = onClosed;

            if (schedule == null)
            {
                termLabel.enabled = false;
            }
            else
            {
                termLabel.enabled = true;
                var openDate = schedule.OpenDate;
                var closeDate = schedule.CloseDate;
                // termLabelFormat receives the open year, month and day as {0}–{2} and the close
                // year, month and day as {3}–{5}.
                termLabel.text = string.Format(termLabelFormat,
                    openDate.Year, openDate.Month, openDate.Day,
                    closeDate.Year, closeDate.Month, closeDate.Day);
            }

            // 画面サイズが変更された場合、アンカーがずれる
            var rect = GetComponent<UIRect>();
            rect.SetAnchor(transform.parent);
            transform.parent.GetComponent<UIRect>().ResetAnchors();

            CurrentMode = null;

            var clipRegion = scrollViewPanel.baseClipRegion;
            // Puts the grid's first row at the top of the clip region. For example, clip height
            // 600 and cell height 100 give y = 300 - 50 = 250.
            contentGrid.transform.localPosition = new Vector3(0.0f, clipRegion.w * 0.5f - contentGrid.cellHeight * 0.5f, 0.0f);
            contentGrid.Reposition();

            // The drag area is sized to match the clip height.
            dragScrollView.GetComponent<UIWidget>().height = (int)clipRegion.w;

            // CurrentMode is null at this point, so existing rows are hidden and no new rows are
            // made.
            UpdateContent();

            // Added on every Initialize call; it disables the tab of the mode being entered. The
            // other tab is re-enabled by the callback in OnClickScoreButton or OnClickRankButton
            // once the switch finishes.
            ModeChanging += (mode) =>
            {
                if (mode == ChallengeWarFieldRewardUIMode.Rank)
                {
                    RankButtonEnabled = false;
                }
                else
                {
                    ScoreButtonEnabled = false;
                }
            };
        }

        [Serializable]
        private class SwitchSprite
        {
            [SerializeField] private UISprite sprite;
            [SerializeField] private bool switchBySpriteName;
            [SerializeField] private string onSpriteName;
            [SerializeField] private string offSpriteName;
            [SerializeField] private UISprite onSprite;
            [SerializeField] private UISprite offSprite;

            public void TurnOn()
            {
                if (switchBySpriteName)
                {
                    sprite.spriteName = onSpriteName;
                }
                else
                {
                    onSprite.enabled = true;
                    offSprite.enabled = false;
                }
            }

            public void TurnOff()
            {
                if (switchBySpriteName)
                {
                    sprite.spriteName = offSpriteName;
                }
                else
                {
                    onSprite.enabled = false;
                    offSprite.enabled = true;
                }
            }
        }

        public void OnClickScoreButton()
        {
            // After the switch to score, the rank tab is enabled again. ModeChanging has already
            // disabled the score tab.
            ChangeMode(ChallengeWarFieldRewardUIMode.Score, () =>
            {
                RankButtonEnabled = true;
            });
        }

        public void OnClickRankButton()
        {
            ChangeMode(ChallengeWarFieldRewardUIMode.Rank, () =>
            {
                ScoreButtonEnabled = true;
            });
        }

        public void OnClickCloseButton()
        {
            // The hide animation finishes first. Only then is the back-key entry removed, onClosed
            // called and the object destroyed.
            Hide(() =>
            {
                HistoryManager.RemoveBackableElem(this);

                if (onClosed != null)
                {
                    onClosed();
                }
                Destroy(gameObject);
            });
        }

        public void OnClickEnterConditionDetailButton()
        {
            ClickEnterConditionDetailButton();
        }

        public void OnClickTutorialButton()
        {
            ClickTutorialButton();
        }

        public void Back()
        {
            // The back key behaves exactly like the close button.
            OnClickCloseButton();
        }

        private void OnDestroy()
        {
            // Releases guards under both keys, in case a Show or Hide was still running when the
            // object was destroyed.
            TouchGuardManager.UnguardAllIfNecessary(ShowTouchGuardKey);
            TouchGuardManager.UnguardAllIfNecessary(HideTouchGuardKey);
        }

        public void ChangeMode(ChallengeWarFieldRewardUIMode mode, Action callback)
        {
            StartCoroutine(ChangeModeRoutine(mode, callback));
        }

        private IEnumerator ChangeModeRoutine(ChallengeWarFieldRewardUIMode mode, Action callback)
        {
            // When the mode is unchanged, the content is faded in only if it is hidden; otherwise
            // the callback runs at once. In this case no events are raised.
            if (CurrentMode != null && CurrentMode.Value == mode)
            {
                if (isContentHidden)
                {
                    ShowContent(callback);
                    yield break;
                }
                else
                {
                    if (callback != null)
                    {
                        callback();
                    }
                    yield break;
                }
            }

            // CurrentMode is set before the fade-out, so the UpdateContent call below reads the
            // new mode.
            CurrentMode = mode;
            ModeChanging(mode);

            bool hiding = true;
            // The order is fade out, then rebuild, then fade in, so rows are never rebuilt while
            // they are visible.
            HideContent(() =>
            {
                hiding = false;
            });
            while (hiding)
            {
                yield return null;
            }
            UpdateContent();

            bool showing = true;
            ShowContent(() =>
            {
                showing = false;
            });
            while (showing)
            {
                yield return null;
            }

            ModeChanged(mode);

            if (callback != null)
            {
                callback();
            }
        }

        public void Show(ChallengeWarFieldRewardUIMode mode, Action callback = null)
        {
            StartCoroutine(ShowRoutine(mode, callback));
        }

        public void Show(Action callback = null)
        {
            // Falls back to Rank when no mode has been chosen yet.
            var mode = (CurrentMode != null) ? CurrentMode.Value : ChallengeWarFieldRewardUIMode.Rank;
            Show(mode, callback);
        }

        public void Hide(Action callback = null)
        {
            StartCoroutine(HideRoutine(callback));
        }

        private IEnumerator ShowRoutine(ChallengeWarFieldRewardUIMode mode, Action callback)
        {
            if (!isHidden)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            // 戻るキーの対象にする
            HistoryManager.PushBackableElem(this);

            // The flag is cleared before any yield, so a second Show during the animation returns
            // right away.
            isHidden = false;

            var touchGuardKey = ShowTouchGuardKey;
            // Touches stay blocked from here until both animations below have finished.
            TouchGuardManager.Guard(touchGuardKey);

            if (mode == ChallengeWarFieldRewardUIMode.Rank)
            {
                RankButtonEnabled = false;
                ScoreButtonEnabled = true;
            }
            else
            {
                RankButtonEnabled = true;
                ScoreButtonEnabled = false;
            }

            // One frame passes between setting the tabs and starting the animations.
            yield return null;

            // Two callbacks are awaited, one from transition.Show and one from ChangeMode. On the
            // first open CurrentMode is null, so ChangeMode always rebuilds and fades in the rows.
            int waitCount = 2;

            transition.Show(() =>
            {
                waitCount--;
            });
            ChangeMode(mode, () =>
            {
                waitCount--;
            });
            while (waitCount > 0)
            {
                yield return null;
            }

            // The object needs an AnimatedAlpha component, which is set fully opaque once both
            // animations are done.
            var animatedAlpha = GetComponent<AnimatedAlpha>();
            animatedAlpha.alpha = 1.0f;

            TouchGuardManager.Unguard(touchGuardKey);

            if (callback != null)
            {
                callback();
            }
        }

        private IEnumerator HideRoutine(Action callback)
        {
            if (isHidden)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }
            // The flag is set before waiting, so a repeated Hide or a Hide called from the close
            // button returns at once.
            isHidden = true;

            var touchGuardKey = HideTouchGuardKey;
            TouchGuardManager.Guard(touchGuardKey);

            // The transition's close animation and the content fade-out run in parallel, and both
            // must call back.
            int waitCount = 2;

            transition.Hide(() =>
            {
                waitCount--;
            });
            HideContent(() =>
            {
                waitCount--;
            });
            while (waitCount > 0)
            {
                yield return null;
            }

            var animatedAlpha = GetComponent<AnimatedAlpha>();
            animatedAlpha.alpha = 0.0f;

            TouchGuardManager.Unguard(touchGuardKey);

            if (callback != null)
            {
                callback();
            }
        }

        private void ShowContent(Action callback = null)
        {
            StartCoroutine(ShowContentRoutine(callback));
        }

        private void HideContent(Action callback = null)
        {
            StartCoroutine(HideContentRoutine(callback));
        }

        private IEnumerator ShowContentRoutine(Action callback)
        {
            if (!isContentHidden)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }
            isContentHidden = false;

            IsContentVisible = true;

            // Fades the scroll view in over 0.033333335 seconds. ShowTableContents reveals the
            // rows while the fade runs.
            var tweenAlpha = TweenAlpha.Begin(scrollViewPanel.gameObject, 0.033333335f, 1.0f);
            tweenAlpha.method = UITweener.Method.Linear;
            var waiting = true;
            tweenAlpha.SetOnFinished(() =>
            {
                waiting = false;
            });

            ShowTableContents();

            while (waiting)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        private IEnumerator HideContentRoutine(Action callback)
        {
            if (isContentHidden)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }
            isContentHidden = true;

            // Fades out over 0.2 seconds. The panel alpha drops to 0 only after the fade ends.
            var tweenAlpha = TweenAlpha.Begin(scrollViewPanel.gameObject, 0.2f, 0.0f);
            tweenAlpha.method = UITweener.Method.Linear;
            bool waiting = true;
            tweenAlpha.SetOnFinished(() =>
            {
                waiting = false;
            });

            while (waiting)
            {
                yield return null;
            }
            IsContentVisible = false;

            if (callback != null)
            {
                callback();
            }
        }

        private void ShowTableContents()
        {
            StartCoroutine(ShowTableContentsRoutine());
        }

        private IEnumerator ShowTableContentsRoutine()
        {
            // Staggers the rows: each of the first five waits a frame after its Show, and the rest
            // appear together. With 8 rows, rows 1–5 appear in five separate frames and rows 6–8
            // all appear in the sixth.
            int remainingStep = 5;
            foreach (var content in tableContentList)
            {
                content.Show();
                if (remainingStep > 0)
                {
                    yield return null;
                }
                --remainingStep;
            }
        }

        private void PlayStraight(GameObject go, string clipName)
        {
            var state = go.GetComponent<Animation>()[clipName];
            state.speed = 1.0f;
            state.time = 0.0f;
            go.GetComponent<Animation>().Play(clipName);
        }

        private void PlayReversed(GameObject go, string clipName)
        {
            var state = go.GetComponent<Animation>()[clipName];
            state.speed = -1.0f;
            state.time = 1.0f;
            go.GetComponent<Animation>().Play(clipName);
        }

        private void UpdateContent()
        {
            // Rows are only ever added and reused, never destroyed, so the list keeps its largest
            // size.
            if (tableContentList == null)
            {
                tableContentList = new List<ChallengeWarFieldRewardTableContentUI>();
            }

            var rangeList = default(List<IEvaluationRangeGift>);

            if (CurrentMode != null)
            {
                rangeList = (CurrentMode.Value == ChallengeWarFieldRewardUIMode.Rank)
					? rankingRewardList.Ranges
                    : scoreRewardList.Ranges;
            }

            if (rangeList == null)
            {
				rangeList = new List<IEvaluationRangeGift>();
            }

            // Creates only the missing rows. With 4 rows and 6 ranges, 2 rows are added; with
            // fewer ranges than rows, count is negative and the loop does not run.
            var count = rangeList.Count - tableContentList.Count;
            for (var i = 0; i < count; ++i)
            {
                var go = NGUITools.AddChild(contentGrid.gameObject, rewardTableContentPrefab);
                var content = go.GetComponent<ChallengeWarFieldRewardTableContentUI>();
                tableContentList.Add(content);
            }

            var pos = Vector3.zero;
            var lastRangeIndex = rangeList.Count - 1;
            var rangeIndex = 0;
            var height = 0;
            foreach (var content in tableContentList)
            {
                if (CurrentMode != null && rangeIndex <= lastRangeIndex)
                {
                    content.transform.localPosition = pos;
                    // Each row gets a y one lower than the row before: 0, -1, -2 and so on. The
                    // Reposition call at the end lays them out.
                    --pos.y;

                    var rangeGift = rangeList[rangeIndex];
                    content.Setup(rangeGift, CurrentMode.Value);

                    height += content.GetComponent<UIWidget>().height;
                }
                else
                {
                    // Rows beyond the range count are moved to the origin and hidden through a
                    // null Setup.
                    content.transform.localPosition = Vector3.zero;
					content.Setup((IEvaluationRangeGift)null, CurrentMode != null ? CurrentMode.Value : ChallengeWarFieldRewardUIMode.Score);
                }

                ++rangeIndex;
            }

            // Derived from the clip height. For example, a clip height of 868 gives y = (868 -
            // 768) / 2 = 50; the panel moves to y and its clip offset is set to -y.
            var y = (scrollViewPanel.baseClipRegion.w - 768.0f) * 0.5f;
            scrollViewInitialPosition = new Vector3(0.0f, y, 0.0f);
            scrollViewPanel.transform.localPosition = scrollViewInitialPosition;
            scrollViewPanel.clipOffset = new Vector2(0.0f, -y);
            // 再配置した時にIOSで位置が若干ずれる対応
            scrollViewPanel.transform.localPosition = scrollViewInitialPosition;
            scrollViewPanel.clipOffset = new Vector2(0.0f, -scrollViewInitialPosition.y);
            // レイアウト配置
            contentGrid.Reposition();
        }
    }
}
