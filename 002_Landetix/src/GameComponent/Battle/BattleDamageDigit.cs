/*
 * Shows a single digit 0 to 9 on a UILabel and animates it as one place of a damage number. Number
 * and Size turn the digit into a character and write it to the label only when their value
 * changes, while the other properties pass straight through to the label. PlayAnime hides the
 * digit and starts a coroutine that, one frame later, configures any TweenPosition, TweenScale and
 * TweenColorRGB on the same object from the digit's width, the given duration and its size, then
 * plays them through UIPlayTween after the start delay. The RGB color is stored at half strength
 * and doubled when read.
 */
using UnityEngine;
using System.Collections;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Battle
{
    [RequireComponent(typeof(UILabel))]
    public class BattleDamageDigit : GameBehaviour
    {
        [SerializeField]
        private BattleDamageDigit.DigitSize digitSize = BattleDamageDigit.DigitSize.Large;
        [SerializeField]
        private int number;
        /// <summary>
        /// Kept at half strength: FontColorRGB doubles it on read and halves on write, so the
        /// default 0.5 reads back as 1 in every channel, alpha included. TweenColorRGB starts from
        /// this halved value.
        /// </summary>
        [SerializeField]
        private Color fontDLDRColorRGB = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Multiplied by the label width to get the slide-in distance; BattleDamageNumber sets it
        /// before calling PlayAnime.
        /// </summary>
        [SerializeField]
        public float tweenPosXOffsetScale = 7f;
        /// <summary>
        /// Target X and Y scale of the TweenScale.
        /// </summary>
        [SerializeField]
        public float tweenScaleXY = 1.2f;
        private UILabel uiLabel;

        /// <summary>
        /// Looks up the required UILabel on first use and caches it.
        /// </summary>
        private UILabel numLabel
        {
            get
            {
                if (this.uiLabel == null)
                    this.uiLabel = this.GetComponent<UILabel>();
                return this.uiLabel;
            }
        }

        public BattleDamageDigit.DigitSize Size
        {
            get
            {
                return this.digitSize;
            }
            set
            {
                // An unchanged size returns without touching the label; otherwise the current
                // Number is re-rendered with the new size before the field is updated.
                if (this.digitSize == value)
                    return;
                this.numLabel.text = this.ConvertDigitToChar(this.Number, value).ToString();
                this.digitSize = value;
            }
        }

        public int FontSize
        {
            get
            {
                return this.numLabel.fontSize;
            }
            set
            {
                this.numLabel.fontSize = value;
            }
        }

        public int Depth
        {
            get
            {
                return this.numLabel.depth;
            }
            set
            {
                this.numLabel.depth = value;
            }
        }

        public int Width
        {
            get
            {
                return this.numLabel.width;
            }
        }

        public int Height
        {
            get
            {
                return this.numLabel.height;
            }
        }

        public float Alpha
        {
            get
            {
                return this.numLabel.alpha;
            }
            set
            {
                this.numLabel.alpha = value;
            }
        }

        public Color FontColorRGB
        {
            get
            {
                return this.fontDLDRColorRGB * 2f;
            }
            set
            {
                this.fontDLDRColorRGB = value * 0.5f;
                // Only RGB is copied onto the label, so its alpha is kept and Alpha and the color
                // can be set independently.
                Color color = this.numLabel.color;
                color.r = this.fontDLDRColorRGB.r;
                color.g = this.fontDLDRColorRGB.g;
                color.b = this.fontDLDRColorRGB.b;
                this.numLabel.color = color;
            }
        }

        public int Number
        {
            get
            {
                return this.number;
            }
            set
            {
                // Assigning the value already stored does not rewrite the label text.
                if (this.number == value)
                    return;
                this.numLabel.text = this.ConvertDigitToChar(value, this.Size).ToString();
                this.number = value;
            }
        }

        private char ConvertDigitToChar(int number, BattleDamageDigit.DigitSize size)
        {
            // Values outside 0 to 9 log an error and render as '0'.
            if (0 > number || number > 9)
            {
                Debug.LogError("digit number must be 0 ~ 9");
                return '0';
            }
            char baseChar = '0';
            // Each size case uses base character '0', so the result is '0' plus the digit: 7 gives
            // '7' for every size.
            switch (size)
            {
                case BattleDamageDigit.DigitSize.Large:
                    baseChar = '0';
                    break;
                case BattleDamageDigit.DigitSize.Medium:
                    baseChar = '0';
                    break;
                case BattleDamageDigit.DigitSize.Small:
                    baseChar = '0';
                    break;
                case BattleDamageDigit.DigitSize.Recover:
                    baseChar = '0';
                    break;
            }
            int charCode = System.Convert.ToInt32(baseChar) + number;
            return System.Convert.ToChar(charCode);
        }

        public void PlayAnime(float duration, float startDelay)
        {
            // Hidden at once so the digit stays invisible until its tweens play.
            this.Alpha = 0.0f;
            this.StartCoroutine(this.PlayAnimeMain(duration, startDelay));
        }

        private IEnumerator PlayAnimeMain(float duration, float startDelay)
        {
            // Waits one frame, so the width and local position below are read on the next frame
            // rather than during the PlayAnime call.
            yield return null;
            TweenPosition tweenPos = this.GetComponent<TweenPosition>();
            if (tweenPos != null)
            {
                // Slides in from Width times the scale to the left back to the current position;
                // width 40 with scale 7 starts 280 units to the left.
                float offsetX = (float)this.Width * this.tweenPosXOffsetScale;
                tweenPos.from = new Vector3(this.transform.localPosition.x - offsetX, this.transform.localPosition.y, this.transform.localPosition.z);
                tweenPos.to = this.transform.localPosition;
            }
            // Every tweener gets the base duration first; the scale and color settings below must
            // come after this loop, or the 1.5 times color duration would be overwritten.
            UITweener[] tweeners = this.GetComponents<UITweener>();
            foreach (UITweener uiTweener in tweeners)
                uiTweener.duration = duration;
            TweenScale tweenScale = this.GetComponent<TweenScale>();
            if (tweenScale != null)
            {
                // The scale tween waits half the duration: 0.2 seconds gives a 0.1 second delay.
                tweenScale.delay = duration * 0.5f;
                tweenScale.to = new Vector3(this.tweenScaleXY, this.tweenScaleXY, 1f);
            }
            TweenColorRGB tweenColor = this.GetComponent<TweenColorRGB>();
            if (tweenColor != null)
            {
                tweenColor.duration = duration * 1.5f;
                tweenColor.from = this.fontDLDRColorRGB;
                // Recover has no case here, so its target color stays whatever the component
                // already holds.
                switch (this.Size)
                {
                    case BattleDamageDigit.DigitSize.Large:
                        tweenColor.to = new Color(1f, 1f, 1f, 1f);
                        break;
                    case BattleDamageDigit.DigitSize.Medium:
                        tweenColor.to = new Color(0.5f, 0.5f, 0.5f, 1f);
                        break;
                    case BattleDamageDigit.DigitSize.Small:
                        tweenColor.to = new Color(0.0f, 0.0f, 0.0f, 1f);
                        break;
                }
            }
            UIPlayTween uiPlayTween = this.GetComponent<UIPlayTween>();
            if (uiPlayTween != null)
            {
                // The start delay and play happen only when a UIPlayTween is present; without one
                // the tweens are configured but nothing here starts them.
                yield return BattleTapSpeedupUtil.WaitTime(startDelay);
                uiPlayTween.Play(true);
            }
        }

        /// <summary>
        /// Glyph size of a digit; BattleDamageNumber.GetDigitSize derives it from the damage type.
        /// </summary>
        public enum DigitSize
        {
            Small,
            Medium,
            Large,
            Recover,
        }
    }
}
