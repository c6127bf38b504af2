/*
 * Connects the score model to the tiered score board. It anchors itself to a given transform,
 * subscribes to the model's GotScore event, and buffers each reported WarFieldScoreData until
 * UpdateScore hands the batch to ScoreBoardController. For every buffered entry it formats a log
 * message and passes the board an action that shows that message and, on a new high score, plays
 * the badge clip and a sound. Show and Hide slide and fade the board and log window and report
 * completion through a callback.
 */
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Model.Score;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
    /// <summary>
    /// Score controller
    /// </summary>
    public class ScoreController : GameBehaviour
    {
        /// <summary>
        /// Maps a score type to a format string; its first placeholder receives the bonus rate, or
        /// an empty string when the entry has none.
        /// </summary>
        [Serializable]
        public class ScoreMessage
        {
            public WarFieldScoreType ScoreType;

            public string Text;
        }

        [SerializeField]
        private UIWidget boardWidget;

        /// <summary>
        /// The four anchor settings are relative/absolute pairs that Initialize copies onto this
        /// object's own widget anchors.
        /// </summary>
        [SerializeField]
        private UIRect.AnchorPoint leftAnchor;

        [SerializeField]
        private UIRect.AnchorPoint rightAnchor;

        [SerializeField]
        private UIRect.AnchorPoint bottomAnchor;

        [SerializeField]
        private UIRect.AnchorPoint topAnchor;

        /// <summary>
        /// The board's local position at Initialize and after Hide; Show moves the board to the
        /// local origin.
        /// </summary>
        [SerializeField]
        private Vector3 initialBoardPosition;

        [SerializeField]
        private ScoreBoardController scoreBoardController;
        
        [SerializeField]
        private AnimatedAlpha highScoreIndicatorAlpha;

        [SerializeField]
        private Animation highScoreIndicatorAnimation;

        [SerializeField]
        private WarFieldScoreLogWindow scoreLogWindow;

        [SerializeField]
        private List<ScoreMessage> scoreMessages;

        [SerializeField]
        private string scoreLogFormat;

        private IWarFieldScore score;

        /// <summary>
        /// Score events received since the last UpdateScore. The list is cleared after each flush.
        /// </summary>
        private List<WarFieldScoreData> scoreDataList;

        /// <summary>
        /// Built in Initialize from scoreMessages; when a type appears more than once, the first
        /// entry wins.
        /// </summary>
        private Dictionary<WarFieldScoreType, ScoreMessage> scoreMessageMap;

        /// <summary>
        /// Starts with an empty handler so OnDestroy can invoke it without a null check.
        /// </summary>
        private event Action destroy = () => { };

        /// <summary>
        /// Mirrors the board's flag so callers can poll until every queued board animation has
        /// finished.
        /// </summary>
        public bool IsChangingScore
        {
            get { return this.scoreBoardController.IsChangingScore; }
        }

        private void OnDestroy()
        {
            this.destroy();
        }

        /// <summary>
        /// Must run before UpdateScore and before any score event arrives, because it creates
        /// scoreDataList and the message map.
        /// </summary>
        public void Initialize(IWarFieldScore score, Transform anchorTarget)
        {
            this.score = score;

            // スコアレートの位置を残りラウンド数の位置に合わせる
            var widget = GetComponent<UIWidget>();
            // The anchors are copied first, then bound to anchorTarget; UpdateAnchors applies them
            // at once instead of waiting for a later update.
            widget.leftAnchor.Set(this.leftAnchor.relative, this.leftAnchor.absolute);
            widget.rightAnchor.Set(this.rightAnchor.relative, this.rightAnchor.absolute);
            widget.bottomAnchor.Set(this.bottomAnchor.relative, this.bottomAnchor.absolute);
            widget.topAnchor.Set(this.topAnchor.relative, this.topAnchor.absolute);

            widget.SetAnchor(anchorTarget.gameObject);
            widget.UpdateAnchors();

            this.scoreBoardController.Initialize(score);
            this.scoreLogWindow.Initialize();

            this.scoreDataList = new List<WarFieldScoreData>();

            // From here on each score event is only buffered, and nothing on screen changes until
            // UpdateScore is called.
            score.GotScore += OnGotScore;

            // The badge starts visible only when a previous high score exists (greater than zero)
            // and the current score already exceeds it. With HighScore 0 the badge stays hidden.
            if (this.score.HighScore > 0 && this.score.Score > this.score.HighScore)
            {
                this.highScoreIndicatorAlpha.alpha = 1.0f;
                this.highScoreIndicatorAnimation.Play("BadgeIn");
            }
            else
            {
                this.highScoreIndicatorAlpha.alpha = 0;
            }

            this.scoreMessageMap = new Dictionary<WarFieldScoreType, ScoreMessage>();
            if (this.scoreMessages != null)
            {
                this.scoreMessages.ForEach(scoreMessage =>
                {
                    if (!scoreMessageMap.ContainsKey(scoreMessage.ScoreType))
                    {
                        this.scoreMessageMap.Add(scoreMessage.ScoreType, scoreMessage);
                    }
                });
            }

            // 初期位置をセット
            boardWidget.transform.localPosition = this.initialBoardPosition;

            // alphaを500depth用に0にしておく
            TweenAlpha.Begin(this.boardWidget.gameObject, 0, 0);
            // Zero-duration tweens set the board and log window transparent at once, so
            // ShowRoutine fades them in from 0.
            TweenAlpha.Begin(this.scoreLogWindow.gameObject, 0, 0);
        }

        /// <summary>
        /// Each buffered entry becomes one queued board update in arrival order, and the list is
        /// cleared afterward so no entry is sent twice. Example: two GotScore events produce two
        /// board updates, and the second log line appears only after the first animation finishes.
        /// </summary>
        public void UpdateScore()
        {
            this.scoreDataList.ForEach(scoreData =>
            {
                // スコア表示を変更
                string message = string.Empty;
                if (this.scoreMessageMap.ContainsKey(scoreData.ScoreType))
                {
                    // The message stays empty when no ScoreMessage is set up for the type.
                    message = string.Format(
                        this.scoreMessageMap[scoreData.ScoreType].Text,
                        scoreData.BonusRate.HasValue ? scoreData.BonusRate.Value.ToString() : string.Empty);
                }

                string subMessage = string.Format(this.scoreLogFormat, scoreData.ScoreAdded.ToString());

                // The board runs this action after its intro clip, so the log line and the
                // high-score badge appear with the count-up rather than when UpdateScore is
                // called.
                Action updateMessageAction = () =>
                {
                    this.scoreLogWindow.ShowText(message, subMessage);

                    if (scoreData.IsHighScoreUpdated)
                    {
                        this.highScoreIndicatorAlpha.alpha = 1.0f;
                        this.highScoreIndicatorAnimation.Play("BadgeIn");

                        // ハイスコア獲得時のSE
                        TeldaRel.Singleton<DeALAudio>.Instance.Play("CharacterReinforceSE", "ReinforceSuccess_Normal");
                    }
                };

                // The score is cast to int, matching the board's integer tier lookup.
                this.scoreBoardController.UpdateScore((int)scoreData.Score, updateMessageAction);
            });

            this.scoreDataList.Clear();
        }

        private void OnGotScore(WarFieldScoreData scoreData)
        {
            this.scoreDataList.Add(scoreData);
        }

        public void Show(Action callback)
        {
            StartCoroutine(ShowRoutine(callback));
        }

        private IEnumerator ShowRoutine(Action callback)
        {
            float duration = 0.2f;

            // waitCount counts the two awaited animations, the board fade and the move. The log
            // window fade has the same duration but is not counted.
            int waitCount = 0;

            waitCount++;
            var tweenAlpha = TweenAlpha.Begin(boardWidget.gameObject, duration, 1.0f);
            // ゲームプレイ中は500の深度があるためこれを使う
            tweenAlpha.method = UITweener.Method.EaseOut;
            tweenAlpha.SetOnFinished(() => waitCount--);

            var scoreLogWindowTweenAlpha = TweenAlpha.Begin(scoreLogWindow.gameObject, duration, 1.0f);
            scoreLogWindowTweenAlpha.method = UITweener.Method.EaseOut;

            waitCount++;
            System.Action onCompleteMove = () => waitCount--;

            // iTween calls oncomplete when the move ends, which releases the second wait count.
            iTween.MoveTo(boardWidget.gameObject, iTween.Hash(
                    "position", Vector3.zero, // ボードの画面内の目的位置
                    "islocal", true,
                    "easetype", iTween.EaseType.easeOutSine,
                    "time", duration,
                    "oncomplete", onCompleteMove
                ));

            while (waitCount > 0)
            {
                yield return null;
            }

            // The callback is optional.
            if (callback != null)
            {
                callback();
            }
        }

        public void Hide(Action callback)
        {
            StartCoroutine(HideRoutine(callback));
        }

        private IEnumerator HideRoutine(Action callback)
        {
            // The duration is in seconds for both the tween and the iTween move, which ease in on
            // the way out.
            float duration = 0.13333334f;

            int waitCount = 0;
            
            waitCount++;
            var tweenAlpha = TweenAlpha.Begin(boardWidget.gameObject, duration, 0.0f);
            // ゲームプレイ中は500の深度があるためこれを使う
            tweenAlpha.method = UITweener.Method.EaseIn;
            tweenAlpha.SetOnFinished(() => waitCount--);

            var scoreLogWindowTweenAlpha = TweenAlpha.Begin(scoreLogWindow.gameObject, duration, 0.0f);
            scoreLogWindowTweenAlpha.method = UITweener.Method.EaseIn;

            waitCount++;
            System.Action onCompleteMove = () => waitCount--;

            // Moves the board back to the position set in Initialize, so the next Show slides in
            // from the same place.
            iTween.MoveTo(boardWidget.gameObject, iTween.Hash(
                "position", this.initialBoardPosition,
                "islocal", true,
                "easetype", iTween.EaseType.easeInSine,
                "time", duration,
                "oncomplete", onCompleteMove
            ));           

            while (waitCount > 0)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Delegates to the board, which acts only on the current tier's effect.
        /// </summary>
        public void ShowEffect()
        {
            this.scoreBoardController.ShowEffect();
        }

        public void HideEffect()
        {
            this.scoreBoardController.HideEffect();
        }
    }
}
