/*
 * Shows one digit of a counter using two sprites. When the digit changes, the old sprite name
 * moves to lastNumberSprite, the new one goes to currentNumberSprite, and a legacy Animation clip
 * plays the transition between them. Digits marked invalid are tinted with invalidDigitColor while
 * keeping the current sprite's alpha. ChangeNumberRoutine speeds the clip up so it fits within the
 * caller's maxDuration, and it invokes the callback when the clip stops.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.UI
{
    public class PvpNumberCounterDigitUI : GameBehaviour
    {
        [SerializeField]
        private Color invalidDigitColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

        [SerializeField]
        private Animation numberAnimation = null;
        [SerializeField]
        private UISprite currentNumberSprite = null;
        [SerializeField]
        private UISprite lastNumberSprite = null;

        [SerializeField]
        private string numberSpriteNameFormat = "PvpNmbSilver{0}";
        [SerializeField]
        private string countingAnimationName = "FlagCounting";
        /// <summary>
        /// Length of the counting clip at normal speed, read in Start; ChangeNumberRoutine compares
        /// maxDuration against it.
        /// </summary>
        public float CountingAnimationLength { get; private set; }

        private string currentNumber = null;
        private bool isValidDigit = false;

        private float minDuration = 0.001f;

        protected void Start()
        {
            CountingAnimationLength = numberAnimation[countingAnimationName].length;

            lastNumberSprite.alpha = 0.0f;
        }

        /// <summary>
        /// Sets both sprites to the same digit with no animation. It also records the digit and its
        /// validity, which ChangeNumberRoutine compares against to skip unchanged updates.
        /// </summary>
        public void ResetNumber(string number, bool isValidDigit)
        {
            var spriteName = GetSpriteName(number);

            lastNumberSprite.spriteName = spriteName;
            currentNumberSprite.spriteName = spriteName;
            currentNumberSprite.color = GetCurrentNumberColor(isValidDigit);

            currentNumber = number;
            this.isValidDigit = isValidDigit;
        }

        /// <summary>
        /// Example: with the default format, "7" becomes PvpNmbSilver7.
        /// </summary>
        public string GetSpriteName(string number)
        {
            var spriteName = string.Format(numberSpriteNameFormat, number);
            return spriteName;
        }

        /// <summary>
        /// Only the RGB part depends on validity; alpha is copied from the current sprite, so
        /// switching validity does not change how visible the digit is.
        /// </summary>
        public Color GetCurrentNumberColor(bool isValidDigit)
        {
            var a = currentNumberSprite.alpha;
            Color color;
            if (isValidDigit == false)
            {
                color = invalidDigitColor;
                color.a = a;
            }
            else
            {
                color = Color.white;
                color.a = a;
            }
            return color;
        }

        public void ChangeNumber(string number, bool isValidDigit, float maxDuration, Action callback)
        {
            gameObject.SetActive(true);

            StartCoroutine(ChangeNumberRoutine(number, isValidDigit, maxDuration, callback));
        }

        private IEnumerator ChangeNumberRoutine(string number, bool isValidDigit, float maxDuration, Action callback)
        {
            var spriteName = GetSpriteName(number);
            var color = GetCurrentNumberColor(isValidDigit);
            if (number == currentNumber && isValidDigit == this.isValidDigit && callback != null)
            {
                callback();
                yield break;
            }

            var speedScale = 1.0f;
            // The clip is sped up only when it would overrun maxDuration; a longer maxDuration
            // plays it at normal speed. Example: a 0.4 s clip with maxDuration 0.1 gets speed 4. A
            // maxDuration of 0 or less is clamped to minDuration, which gives speed 0.4 / 0.001 =
            // 400 and avoids dividing by zero.
            if (maxDuration < CountingAnimationLength)
            {
                if (maxDuration <= minDuration)
                {
                    maxDuration = minDuration;
                }
                speedScale = CountingAnimationLength / maxDuration;
            }

            currentNumber = number;
            this.isValidDigit = isValidDigit;

            // Order matters: the outgoing name must be copied into lastNumberSprite before
            // currentNumberSprite is overwritten.
            lastNumberSprite.spriteName = currentNumberSprite.spriteName;
            currentNumberSprite.spriteName = spriteName;
            currentNumberSprite.color = color;

            var animation = numberAnimation;
            animation[countingAnimationName].speed = speedScale;
            animation.Play(countingAnimationName);
            // The wait also ends if the Animation component is disabled, so the callback still
            // runs when the clip cannot advance.
            while (animation.enabled == true
                && animation.IsPlaying(countingAnimationName) == true)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }
    }
}
