/*
 * Drives one stage marker in the progress strip: its position, its stage-name label, an overlay
 * for a passed stage and a highlight for the final stage. Every setter treats a duration at or
 * below ZeroDuration as a request to apply the value at once, and otherwise starts an NGUI tween
 * on the relevant GameObject. SetFrameFinal acts only on the element flagged as current. SetName
 * keeps at most one label alpha tween alive in labelTweenAlpha and destroys any earlier one before
 * it starts another. The index, current and final flags are serialized and are only read at
 * runtime.
 */
namespace Landetix.GameComponent.Battle
{
    using UnityEngine;

    /// <summary>
    /// NP3の進行状況単位
    /// 
    /// 子.thisはTweenPositionにてアニメーションされるため
    /// NGUI.DragDropItemやTweenScaleなど他のコンポーネントと併用しないこと
    /// </summary>
    public class BattleProgressNpc3Element : GameBehaviour
    {
        /// <summary>
        /// 指定時間をとりあえずアニメーションなしで
        /// 即時動作/描画させるためのボーダー
        /// </summary>
        private const float ZeroDuration = 0.001f;

        /// <summary>
        /// NP3の枠
        /// </summary>
        [SerializeField]
        private UISprite _frame;

        /// <summary>
        /// NP3のstage名を表示
        /// </summary>
        [SerializeField]
        private UILabel _label;

        /// <summary>
        /// NP3の枠（文字消し）
        /// </summary>
        [SerializeField]
        private UISprite _frameOff;

        /// <summary>
        /// NP3の最終ステージ示す下駄
        /// </summary>
        [SerializeField]
        private UISprite _frameFinal;

        /// <summary>
        /// progress配列でのステージ番号
        /// </summary>
        [SerializeField]
        private int _progressIndex;

        /// <summary>
        /// このインデックスが現在地を示しているか
        /// </summary>
        [SerializeField]
        private bool _isCurrent;

        /// <summary>
        /// このインデックスが最終ステージを示しているか
        /// </summary>
        [SerializeField]
        private bool _isFinalIndex;

        /// <summary>
        /// Nameラベルのアニメーションを管理する
        /// </summary>
        private TweenAlpha labelTweenAlpha;

        /// <summary>
        /// progress配列でのステージ番号
        /// </summary>
        public int ProgressIndex
        {
            get
            {
                return this._progressIndex;
            }
        }

        /// <summary>
        /// このindexが現在地を示しているか
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return this._isCurrent;
            }
        }

        /// <summary>
        /// このインデックスが最終ステージを示しているか
        /// </summary>
        public bool IsFinalIndex
        {
            get
            {
                return this._isFinalIndex;
            }
        }

        /// <summary>
        /// 子要素でTweenPosition管理しているthis本体の描画
        /// </summary>
        /// <param name="localPos">相対座標</param>
        /// <param name="duration">動作時間</param>
        public void SetPostion(UnityEngine.Vector3 localPos, float duration)
        {
            // A duration of 0, a negative one, or one up to 0.001 snaps the position directly, so
            // a caller can pass 0 to lay elements out without animation.
            if (duration <= BattleProgressNpc3Element.ZeroDuration)
            {
                this.gameObject.transform.localPosition = localPos;
                return;
            }

            // TweenPosition.Begin drives the tween on this GameObject itself, so any other
            // position or scale tweener placed here would fight over the same transform.
            var tween = TweenPosition.Begin(
                this.gameObject,
                duration,
                localPos);
            // Clearing the curve leaves EaseIn as the only easing. With ignoreTimeScale false, the
            // move slows or pauses along with Time.timeScale.
            tween.animationCurve = null;
            tween.method = UITweener.Method.EaseIn;
            tween.ignoreTimeScale = false;
        }

        /// <summary>
        /// 現在地示す枠（下駄）の表示・非表示を切りかえる
        /// </summary>
        /// <param name="isFinal">最終ステージを示しているか</param>
        /// <param name="duration">動作時間</param>
        public void SetFrameFinal(bool isFinal, float duration)
        {
            // Only the current element carries the final-stage frame. On any other element this
            // logs an error and changes nothing.
            if (false == this.IsCurrent)
            {
                global::Debug.LogError("SetFrameFinal() method is for current element");
                return;
            }

            if (null == this._frameFinal)
            {
                global::Debug.LogError("this._frameFinal is null");
                return;
            }

            // isFinal maps to full opacity 1.0 and otherwise to 0.0. For example, isFinal false
            // with duration 0 hides the frame at once.
            var alpha = isFinal ? 1.0f : 0.0f;
            if (duration <= BattleProgressNpc3Element.ZeroDuration)
            {
                this._frameFinal.alpha = alpha;
                return;
            }

            var tween = TweenAlpha.Begin(this._frameFinal.gameObject, duration, alpha);
            // Follows Time.timeScale, like the other tweens in this class.
            tween.ignoreTimeScale = false;
        }

        /// <summary>
        /// 通過済みを示す枠（文字消し）の表示・非表示
        /// </summary>
        /// <param name="isOver">通過済みか</param>
        public void SetOver(bool isOver)
        {
            // A missing overlay is ignored without logging, whereas a missing final frame logs an
            // error.
            if (this._frameOff == null)
            {
                return;
            }

            // 細かく調整しない代わりに、即時動作にしておく
            this._frameOff.gameObject.SetActive(isOver);
        }

        /// <summary>
        /// NP3のstage名描画
        /// </summary>
        /// <param name="name">表示データ</param>
        /// <param name="duration">動作時間</param>
        public void SetName(string name, float duration)
        {
            // 以前のアニメーションがかかっていたら破棄
            if (this.labelTweenAlpha != null)
            {
                // DestroyImmediate removes the old tween within this frame, so its onFinished
                // callback cannot later clear the text or null the field after a new tween has
                // been stored there.
                UnityEngine.Object.DestroyImmediate(this.labelTweenAlpha);
                this.labelTweenAlpha = null;
            }

            if (duration <= BattleProgressNpc3Element.ZeroDuration)
            {
                // The instant path sets only the text and leaves the label's alpha untouched, so
                // the label keeps whatever opacity an earlier fade reached.
                this._label.text = name;
                return;
            }

            // A null or empty name fades the label out first and clears the text only when the
            // fade ends, so the old name stays visible while it fades.
            if (string.IsNullOrEmpty(name))
            {
                // 文字列を消す
                this.labelTweenAlpha = TweenAlpha.Begin(this._label.gameObject, duration, 0.0f);
                this.labelTweenAlpha.ignoreTimeScale = false;
                this.labelTweenAlpha.onFinished.Add(new EventDelegate(
                    () =>
                    {
                        this._label.text = string.Empty;
                        // The callback destroys its own tween and clears the field, so the next
                        // SetName finds no tween to destroy.
                        UnityEngine.Object.Destroy(this.labelTweenAlpha);
                        this.labelTweenAlpha = null;
                    }
                    ));
                return;
            }

            // 文字列を表示
            this._label.alpha = 0.0f;
            // Alpha is forced to 0 before the new text is assigned, so the new name never appears
            // at full opacity before it fades in from 0 to 1.
            this._label.text = name;
            this.labelTweenAlpha = TweenAlpha.Begin(this._label.gameObject, duration, 1.0f);
            this.labelTweenAlpha.ignoreTimeScale = false;
            this.labelTweenAlpha.onFinished.Add(new EventDelegate(
                () =>
                {
                    UnityEngine.Object.Destroy(this.labelTweenAlpha);
                    this.labelTweenAlpha = null;
                }
                ));
        }
    }
}
