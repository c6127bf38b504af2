/*
 * Displays one battle log message with side-specific colors and a short intro animation. ShowText
 * sets the text and colors, fades the line in, shrinks a drop sprite from 1.5 to 1 and, when that
 * finishes, tweens a mask's fill from 1 to 0 and then hides the mask, while the background width
 * follows the printed text size up to MaxWidth. SetHalfAlpha and SetZeroAlpha fade the line down;
 * DisplayTime is reset by ShowText but otherwise only read and written from outside.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model.Battle;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Battle
{
    [RequireComponent(typeof(UIWidget))]
    public class BattleLogLine : GameBehaviour
    {
        [SerializeField]
        private List<BattleLogLine.BGColor> bgColors = new List<BattleLogLine.BGColor>();
        [SerializeField]
        private List<BattleLogLine.TextColor> textColors = new List<BattleLogLine.TextColor>();
        [SerializeField]
        private UILabel textLine;
        [SerializeField]
        private UISprite textLineBG;
        [SerializeField]
        private UISprite dropSprite;
        /// <summary>
        /// Upper limit for both the label width and the background width.
        /// </summary>
        [SerializeField]
        private int MaxWidth = 620;
        [SerializeField]
        private float FadeAlphaTime = 0.1f;
        [SerializeField]
        private float OpenTextBGTime = 0.4f;
        [SerializeField]
        private UITexture mask;
        /// <summary>
        /// Serialized cache of the required UIWidget; filled from GetComponent when left
        /// unassigned.
        /// </summary>
        [SerializeField]
        private UIWidget uiWidgetCache;
        private float displayTime;

        private UIWidget uiWidget
        {
            get
            {
                if (this.uiWidgetCache == null)
                    this.uiWidgetCache = this.GetComponent<UIWidget>();
                return this.uiWidgetCache;
            }
        }

        private float alpha
        {
            get
            {
                return this.uiWidget.alpha;
            }
            set
            {
                this.uiWidget.alpha = value;
            }
        }

        public float Alpha
        {
            get
            {
                return this.alpha;
            }
        }

        /// <summary>
        /// True after SetHalfAlpha until the next ShowText or Initialize; SetZeroAlpha does not
        /// change it.
        /// </summary>
        public bool isHalfAlpha
        {
            get;
            private set;
        }

        public float DisplayTime
        {
            get
            {
                return this.displayTime;
            }
            set
            {
                this.displayTime = value;
            }
        }

        /// <summary>
        /// ShrinkContent makes messages longer than MaxWidth scale down to fit instead of
        /// overflowing.
        /// </summary>
        public void Initialize()
        {
            this.isHalfAlpha = false;
            this.textLine.width = this.MaxWidth;
            this.textLine.overflowMethod = UILabel.Overflow.ShrinkContent;
        }

        public void ShowText(string message, Landetix.Model.Battle.Side side)
        {
            this.textLine.text = message;
            this.SetTextColor(side);
            Color bgColor = this.GetBGColor(side);
            this.textLineBG.color = bgColor;
            this.dropSprite.color = bgColor;
            // Alpha is zeroed before the TweenAlpha so the fade-in always starts from invisible.
            this.alpha = 0.0f;
            TweenAlpha tweenAlpha = TweenAlpha.Begin(this.gameObject, this.FadeAlphaTime, 1f);
            // With ignoreTimeScale false the tweens follow Time.timeScale, so a slowed or paused
            // game slows or pauses this animation too.
            tweenAlpha.ignoreTimeScale = false;
            this.isHalfAlpha = false;
            this.displayTime = 0.0f;
            // The drop sprite starts enlarged and shrinks to normal over the same time as the
            // fade.
            this.dropSprite.gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
            TweenScale tweenScale = TweenScale.Begin(this.dropSprite.gameObject, this.FadeAlphaTime, Vector3.one);
            tweenScale.ignoreTimeScale = false;
            // The mask reveal starts only when the drop tween finishes, chaining the two steps.
            tweenScale.onFinished.Add(new EventDelegate(new EventDelegate.Callback(this.OnDropFinished)));
            // The mask starts fully filled so OnDropFinished can reveal the background by tweening
            // the fill to 0.
            this.mask.fillAmount = 1f;
            this.mask.gameObject.SetActive(true);
            this.SetTextBGWidth(message);
        }

        private void OnDropFinished()
        {
            // Reveals the text background by emptying the mask's fill over OpenTextBGTime, then
            // hides the mask.
            TweenFillAmount tweenFillAmount = TweenFillAmount.Begin(this.mask.gameObject, this.OpenTextBGTime, 0.0f);
            tweenFillAmount.ignoreTimeScale = false;
            tweenFillAmount.onFinished.Add(new EventDelegate(new EventDelegate.Callback(this.OnFinishMaskTween)));
        }

        private void OnFinishMaskTween()
        {
            this.mask.gameObject.SetActive(false);
        }

        private void SetTextColor(Landetix.Model.Battle.Side side)
        {
            BattleLogLine.TextColor textColor = this.textColors.Find(x => x.side == side);
            // A side without an entry leaves the label's previous colors in place.
            if (textColor == null)
                return;
            this.textLine.color = textColor.baseColor;
            this.textLine.effectColor = textColor.outlineColor;
        }

        public void SetHalfAlpha()
        {
            // The guard keeps repeated calls from restarting the fade.
            if (this.isHalfAlpha)
                return;
            TweenAlpha.Begin(this.gameObject, this.FadeAlphaTime, 0.5f);
            this.isHalfAlpha = true;
        }

        public void SetZeroAlpha()
        {
            // Starts a fade to 0 on every call.
            TweenAlpha.Begin(this.gameObject, this.FadeAlphaTime, 0.0f);
        }

        private void SetTextBGWidth(string message)
        {
            // The background is as wide as the printed text, capped at MaxWidth: a printed width
            // of 700 gives 620.
            Vector2 printedSize = NGUIText.CalculatePrintedSize(message);
            int width = (int)Mathf.Min(printedSize.x, (float)this.MaxWidth);
            this.textLineBG.width = width;
        }

        private Color GetBGColor(Landetix.Model.Battle.Side side)
        {
            BattleLogLine.BGColor bgColor = this.bgColors.Find(x => x.side == side);
            // A side without an entry gets a black background and drop sprite.
            if (bgColor == null)
                return Color.black;
            return bgColor.color;
        }

        [System.Serializable]
        private class TextColor
        {
            public Landetix.Model.Battle.Side side;
            public Color baseColor = Color.white;
            public Color outlineColor = Color.black;
        }

        [System.Serializable]
        private class BGColor
        {
            public Landetix.Model.Battle.Side side;
            public Color color = Color.white;
        }
    }
}
