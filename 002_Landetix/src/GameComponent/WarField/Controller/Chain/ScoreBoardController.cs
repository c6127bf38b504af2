/*
 * Drives a tiered score board made of a list of thresholds, each with its own widget, number
 * labels, animations and particle effect; only the tier whose score range contains the current
 * score is visible. Initialize picks the starting tier and hides the others. Each UpdateScore call
 * enqueues a score with a callback and starts the queue routine, which plays one entry at a time
 * through either the same-tier routine or the tier-upgrade routine and waits for its callback.
 * currentScoreThreshold and nextScoreThreshold are shared by the queue routine and both animation
 * routines, and current is advanced only after an animation ends.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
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
    /// Score board controller
    /// </summary>
    public class ScoreBoardController : GameBehaviour
    {
        /// <summary>
        /// One tier of the board, set up in the inspector. MinScore is the tier's lower bound and
        /// the next entry's MinScore is its upper bound, so GetScoreThreshold relies on the list
        /// being in ascending MinScore order.
        /// </summary>
        [Serializable]
        public class ScoreThreshold
        {
            [SerializeField]
            private int minScore;

            [SerializeField]
            private UIWidget widget;

            [SerializeField]
            private AnimatedAlpha widgetAlpha;

            [SerializeField]
            private UINumber scoreNumber;

            [SerializeField]
            private UINumber effectScoreNumber;

            [SerializeField]
            private Animation scoreAnimation;

            /// <summary>
            /// Clip name played on the shared scoreBoardAnimation, not on this tier's
            /// ScoreAnimation, after a count-up that stays within the tier.
            /// </summary>
            [SerializeField]
            private string animationNameOnGetScore;

            /// <summary>
            /// Clip name, read from the tier being left, played on scoreBoardAnimation when the
            /// score moves into another tier.
            /// </summary>
            [SerializeField]
            private string animationNameOnUpgradeScoreBoard;

            [SerializeField]
            private ParticlePlayer effectPlayer;

            public int MinScore { get { return this.minScore; } }

            public UIWidget Widget { get { return this.widget; } }

            public AnimatedAlpha WidgetAlpha { get { return this.widgetAlpha; } }

            public UINumber ScoreNumber { get { return this.scoreNumber; } }

            public UINumber EffectScoreNumber { get { return this.effectScoreNumber; } }

            public Animation ScoreAnimation { get { return this.scoreAnimation; } }

            public string AnimationNameOnGetScore { get { return this.animationNameOnGetScore; } }

            public string AnimationNameOnUpgradeScoreBoard { get { return this.animationNameOnUpgradeScoreBoard; } }

            public ParticlePlayer EffectPlayer { get { return this.effectPlayer; } }
        }

        [SerializeField]
        private List<ScoreThreshold> scoreThresholds;

        /// <summary>
        /// One Animation shared by all tiers; each tier only supplies the clip names it plays.
        /// </summary>
        [SerializeField]
        private Animation scoreBoardAnimation;

        /// <summary>
        /// Name of an animation played when getting score
        /// </summary>
        [SerializeField]
        private string scoreAnimationNameOnGetScore = "ScoreCountIn";

        private IWarFieldScore score;

        /// <summary>
        /// Pending score updates in arrival order. UpdateScore fills it and ProcessQueueRoutine is
        /// the only code that drains it.
        /// </summary>
        private Queue<UpdateQueueEntry> updateQueue = new Queue<UpdateQueueEntry>();

        /// <summary>
        /// True while a ProcessQueueRoutine is draining the queue. It keeps a second routine from
        /// running at the same time and is exposed so callers can wait for every queued animation.
        /// </summary>
        private bool isChangingScore;
        
        public bool IsChangingScore { get { return this.isChangingScore; } }

        /// <summary>
        /// The tier whose widget is visible. Initialize sets it, and ProcessQueueRoutine sets it
        /// again after each entry's animation finishes.
        /// </summary>
        private ScoreThreshold currentScoreThreshold;

        /// <summary>
        /// Set by ProcessQueueRoutine just before an upgrade routine and cleared after it, so it is
        /// non-null only during a tier change; HideEffect checks it for that reason.
        /// </summary>
        private ScoreThreshold nextScoreThreshold;

        /// <summary>
        /// Must run before UpdateScore, because both animation routines read currentScoreThreshold.
        /// The model score is cast to int before the tier lookup.
        /// </summary>
        public void Initialize(IWarFieldScore score)
        {
            this.score = score;

            // スコアに応じた背景に切り替え
            var scoreValue = (int)this.score.Score;

            this.nextScoreThreshold = null;
            this.currentScoreThreshold = GetScoreThreshold(scoreValue);
            // Puts the starting value on the current tier's main number. No completion callback is
            // passed because nothing waits on it.
            this.currentScoreThreshold.ScoreNumber.SetNumber(scoreValue, true, true, null);

            this.scoreThresholds.ForEach(scoreThreshold =>
            {
                // しきい値に応じたSP
                if (scoreThreshold == this.currentScoreThreshold)
                {
                    // The active tier starts fully opaque, while its effect-number label starts
                    // transparent.
                    scoreThreshold.Widget.gameObject.SetActive(true);

                    scoreThreshold.WidgetAlpha.alpha = 1f;
                    scoreThreshold.EffectScoreNumber.CountLabel.GetComponent<AnimatedAlpha>().alpha = 0f;
                }
                else
                {
                    // Every other tier is made transparent and deactivated, so only one board
                    // background shows after Initialize.
                    scoreThreshold.WidgetAlpha.alpha = 0f;
                    scoreThreshold.Widget.gameObject.SetActive(false);
                }

                // しきい値に応じたエフェクト
                // エフェクトは削除しない
                if (scoreThreshold.EffectPlayer != null)
                {
                    // DestroyするとAnimationの参照が消えてしまうためDestroyの代わりに生存時間を短くする．
                    scoreThreshold.EffectPlayer.Show(false, 0);

                    // Passing true to GetComponentsInChildren also reaches inactive children, so
                    // disabled effect parts are covered. The Hide(0) at the end leaves every
                    // tier's effect hidden until ShowEffect or an upgrade shows one again.
                    var particles = scoreThreshold.EffectPlayer.GetComponentsInChildren<KillParticleAfterLifeTime>(true);
                    foreach (var particle in particles)
                    {
                        UnityEngine.Object.Destroy(particle);
                    }

                    var gameObjectCachers = scoreThreshold.EffectPlayer.GetComponentsInChildren<GameObjectCacher>(true);
                    foreach (var gameObjectCacher in gameObjectCachers)
                    {
                        gameObjectCacher.LifeTimeSec = -1;
                    }

                    scoreThreshold.EffectPlayer.Hide(0);
                }
            });
        }

        /// <summary>
        /// A null callback is replaced by a no-op so the routines can call it without checking. A
        /// coroutine is started on every call, but if one is already draining the queue the new one
        /// exits at once and the running one picks up this entry. Example: three calls in one frame
        /// enqueue three entries; the first call's routine plays all three in order and the other
        /// two return immediately.
        /// </summary>
        public void UpdateScore(int score, Action onScoreUpdate)
        {
            onScoreUpdate = onScoreUpdate ?? (() => { });

            // キューに登録
            this.updateQueue.Enqueue(new UpdateQueueEntry(score, onScoreUpdate));

            // アニメーションのキューを再生
            StartCoroutine(ProcessQueueRoutine());
        }

        /// <summary>
        /// Shows only the current tier's effect. The null checks let tiers without an effect player
        /// be skipped.
        /// </summary>
        public void ShowEffect()
        {
            if (this.currentScoreThreshold != null && this.currentScoreThreshold.EffectPlayer != null)
            {
                this.currentScoreThreshold.EffectPlayer.Show(false, 0);
            }
        }

        /// <summary>
        /// Hides the incoming tier's effect as well, so an upgrade in progress cannot leave it
        /// showing.
        /// </summary>
        public void HideEffect()
        {
            if (this.currentScoreThreshold != null && this.currentScoreThreshold.EffectPlayer != null)
            {
                this.currentScoreThreshold.EffectPlayer.Hide(0);
            }
            if (this.nextScoreThreshold != null && this.nextScoreThreshold.EffectPlayer != null)
            {
                this.nextScoreThreshold.EffectPlayer.Hide(0);
            }
        }

        /// <summary>
        /// Processes queue of update
        /// </summary>
        private IEnumerator ProcessQueueRoutine()
        {
            // 二重コール対策．同時実行を防ぐ
            if (this.isChangingScore)
            {
                yield break;
            }

            this.isChangingScore = true;

            while (this.updateQueue.Count > 0)
            {
                var entry = this.updateQueue.Dequeue();

                // Tiers are compared by reference. Landing on the same tier plays the simple
                // routine, and any other tier plays the upgrade routine.
                var nextScoreThreshold = this.GetScoreThreshold(entry.Score);
                // The animation routine's final callback decrements this. The loop below polls it
                // every frame, so the next entry never starts before the previous animation ends.
                int waitCount = 1;

                if (nextScoreThreshold == this.currentScoreThreshold)
                {
                    // StartCoroutine runs the animation routine synchronously up to its first
                    // yield before returning here.
                    StartCoroutine(PlayGetScoreAnimationRoutine(entry.Score, entry.OnScoreUpdate, () => waitCount--));
                }
                else
                {
                    // Assigned before the upgrade routine starts, because that routine reads
                    // nextScoreThreshold from its first steps onward.
                    this.nextScoreThreshold = nextScoreThreshold;
                    StartCoroutine(PlayGetScoreWithUpgradeAnimationRoutine(entry.Score, entry.OnScoreUpdate, () => waitCount--));
                }

                // 終了待ち
                while (waitCount > 0)
                {
                    yield return null;
                }

                // The new tier becomes current only after the animation ends, because the upgrade
                // routine relies on the old current tier until its callback.
                this.currentScoreThreshold = nextScoreThreshold;
                this.nextScoreThreshold = null;
            }

            this.isChangingScore = false;
        }

        /// <summary>
        /// Gets score threshold
        /// </summary>
        private ScoreThreshold GetScoreThreshold(int score)
        {
            // Returns the tier whose MinScore is at or below score and whose successor's MinScore
            // is above it, or the last tier once score reaches its MinScore. It returns null when
            // score is below the first MinScore or the list is empty. Example with MinScores 0,
            // 1000, 5000: score 1200 skips index 0 (1200 is not below 1000) and breaks at index 1
            // (1200 < 5000), while score 6000 falls through to index 2, the last entry.
            ScoreThreshold result = null;
            int end = this.scoreThresholds.Count - 1;
            for (int i = 0; i <= end; i++)
            {
                var scoreThreshold = this.scoreThresholds[i];
                if (scoreThreshold.MinScore <= score)
                {
                    int nextIndex = i + 1;
                    if (nextIndex <= end)
                    {
                        var nextScoreThreshold = this.scoreThresholds[nextIndex];
                        if (score < nextScoreThreshold.MinScore)
                        {
                            result = this.scoreThresholds[i];
                            break;
                        }
                    }
                    else
                    {
                        result = scoreThreshold;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Play an animation shown while getting score
        /// </summary>
        private IEnumerator PlayGetScoreAnimationRoutine(int score, Action onScoreUpdate, Action callback)
        {
            // スコア獲得エフェクトを再生
            var scoreAnimation = this.currentScoreThreshold.ScoreAnimation;
            // The get-score clip plays on the current tier's own Animation. The wait also ends if
            // that component is disabled, so a disabled Animation cannot hold up the queue.
            scoreAnimation.Play(this.scoreAnimationNameOnGetScore);
            while (scoreAnimation.enabled && scoreAnimation.IsPlaying(this.scoreAnimationNameOnGetScore))
            {
                yield return null;
            }

            // The caller's action runs after the intro clip and before the count-up, so its output
            // appears as the number starts to change.
            onScoreUpdate();

            // The effect number jumps straight to the final score, while the main number counts up
            // below.
            this.currentScoreThreshold.EffectScoreNumber.SetNumber(score, true, true, null);

            // スコア表示をカウントアップさせる
            int waitCount = 1;
            // Counts the main number toward score. Its completion callback is what releases the
            // wait loop below.
            this.currentScoreThreshold.ScoreNumber.SetNumber(score, false, false, () => waitCount--);
            // The sound plays during the count-up and is stopped once the count-up finishes. The
            // null check covers Play returning no event.
            var audioEvent = TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "AddNumber");
            while (waitCount > 0)
            {
                yield return null;
            }

            // カウントアップ終了
            if (audioEvent != null)
            {
                audioEvent.Stop();
                audioEvent = null;
            }

            // スコアボードをポップさせる
            var scoreBoardAnimation = this.scoreBoardAnimation;
            // The pop clip's name comes from the current tier, but the clip plays on the shared
            // board Animation.
            string scoreBoardAnimationName = this.currentScoreThreshold.AnimationNameOnGetScore;
            scoreBoardAnimation.Play(scoreBoardAnimationName);
            while (scoreBoardAnimation.enabled && scoreBoardAnimation.IsPlaying(scoreBoardAnimationName))
            {
                yield return null;
            }

            // コールバック
            callback();
        }

        /// <summary>
        /// Play an animation shown while getting score with an upgrading animation
        /// </summary>
        private IEnumerator PlayGetScoreWithUpgradeAnimationRoutine(int score, Action onScoreUpdate, Action callback)
        {
            // スコア獲得エフェクトを再生
            var scoreAnimation = this.currentScoreThreshold.ScoreAnimation;
            // Same intro as the same-tier routine, still on the outgoing tier's Animation.
            scoreAnimation.Play(this.scoreAnimationNameOnGetScore);
            while (scoreAnimation.enabled && scoreAnimation.IsPlaying(this.scoreAnimationNameOnGetScore))
            {
                yield return null;
            }

            onScoreUpdate();

            // しきい値に応じた背景切り替え
            this.scoreThresholds.ForEach(scoreThreshold =>
            {
                // Activates the incoming tier at zero alpha and deactivates every tier other than
                // the outgoing and incoming ones, so only the outgoing tier is seen during the
                // count-up.
                if (scoreThreshold == this.nextScoreThreshold)
                {
                    scoreThreshold.Widget.gameObject.SetActive(true);
                    scoreThreshold.WidgetAlpha.alpha = 0f;
                }
                else if (scoreThreshold != this.currentScoreThreshold)
                {
                    scoreThreshold.Widget.gameObject.SetActive(false);
                }
            });

            // The incoming tier's numbers are set directly to the final score, so it already shows
            // the result when it becomes visible.
            this.nextScoreThreshold.ScoreNumber.SetNumber(score, true, true, null);
            this.nextScoreThreshold.EffectScoreNumber.SetNumber(score, true, true, null);

            this.currentScoreThreshold.EffectScoreNumber.SetNumber(score, true, true, null);

            // スコア表示をカウントアップさせる
            int waitCount = 1;
            // The count-up still runs on the outgoing tier's number.
            this.currentScoreThreshold.ScoreNumber.SetNumber(score, false, false, () => waitCount--);
            var audioEvent = TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "AddNumber");
            while (waitCount > 0)
            {
                yield return null;
            }

            if (audioEvent != null)
            {
                audioEvent.Stop();
                audioEvent = null;
            }

            // The incoming tier turns opaque after the count-up and before the upgrade clip, so
            // the clip plays with both tier widgets active.
            this.nextScoreThreshold.WidgetAlpha.alpha = 1f;

            // スコアボードをポップさせる
            var scoreBoardAnimation = this.scoreBoardAnimation;
            // The upgrade clip name is read from the outgoing tier.
            string scoreBoardAnimationName = this.currentScoreThreshold.AnimationNameOnUpgradeScoreBoard;
            scoreBoardAnimation.Play(scoreBoardAnimationName);
            while (scoreBoardAnimation.enabled && scoreBoardAnimation.IsPlaying(scoreBoardAnimationName))
            {
                yield return null;
            }

            // Effects are handed over only after the clip ends: the outgoing tier's effect is
            // hidden and the incoming tier's effect is shown.
            if (this.currentScoreThreshold.EffectPlayer != null)
            {
                this.currentScoreThreshold.EffectPlayer.Hide(0);
            }
            if (this.nextScoreThreshold.EffectPlayer != null)
            {
                this.nextScoreThreshold.EffectPlayer.Show(false, 0);
            }

            // The outgoing tier is hidden just before the callback; after the callback,
            // ProcessQueueRoutine makes the incoming tier current.
            this.currentScoreThreshold.WidgetAlpha.alpha = 0f;
            this.currentScoreThreshold.Widget.gameObject.SetActive(false);

            // コールバック
            callback();
        }

        /// <summary>
        /// Pairs a target score with the action to run once that score's intro clip has played.
        /// Both values are fixed at construction.
        /// </summary>
        private class UpdateQueueEntry
        {
            public UpdateQueueEntry(int score, Action onScoreUpdate)
            {
                this.Score = score;
                this.OnScoreUpdate = onScoreUpdate;
            }

            public int Score { get; private set; }
            public Action OnScoreUpdate { get; private set; }
        }
    }
}
