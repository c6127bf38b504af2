/*
 * Drives a multi-digit counter built from PvpNumberCounterDigitUI elements, where array index 0 is
 * the least significant digit. ChangeNumber counts toward a target over maxDuration and steps
 * through intermediate values frame by frame. Each new value is pushed to all digits through
 * ChangeNumberAtOneTimeRoutine, and the callback runs after the count ends and every pending digit
 * animation has reported back. ResetNumber sets the digits instantly. currentNumber and
 * currentTargetNumber are shared between calls, so a newer ChangeNumber stops an older counting
 * loop.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.UI
{
    public class PvpNumberCounterUI : GameBehaviour
    {
        [SerializeField]
        private PvpNumberCounterDigitUI[] numberCounterDigitUIs = null;

        /// <summary>
        /// Target of the latest ChangeNumber; an older ChangeNumberRoutine sees this value change
        /// and leaves its loop.
        /// </summary>
        private int currentTargetNumber;
        /// <summary>
        /// The value last sent to the digits, used as the starting point of the next count.
        /// </summary>
        private int currentNumber;
        private int totalDigitNumber;

        [SerializeField]
        private float maxDuration = 0.5f;

        private float minDuration = 0.001f;

        protected void Start()
        {
            // totalDigitNumber must be set before ResetNumber, because GetNumberStrings and the
            // digit loop size themselves by it.
            totalDigitNumber = numberCounterDigitUIs.Length;

            ResetNumber(0);
        }

        public void ResetNumber(int number)
        {
            currentTargetNumber = number;
            currentNumber = number;

            int digitNumber;
            var strings = GetNumberStrings(number, out digitNumber);

            for (int index = 0; index < totalDigitNumber; ++index)
            {
                // Digits beyond the number's length show a zero marked invalid. For example, 42 on
                // four digits shows 0042 with the two leading zeros grayed.
                numberCounterDigitUIs[index].ResetNumber(strings[index], index < digitNumber);
            }
        }

        /// <summary>
        /// Splits the decimal text into one string per digit, starting from the least significant
        /// end and padding with "0". Example: 42 with 4 digits gives ["2","4","0","0"] and
        /// digitNumber 2. 123456 with 4 digits keeps only the last four, ["6","5","4","3"], and
        /// digitNumber is capped at 4.
        /// </summary>
        string[] GetNumberStrings(int number, out int digitNumber)
        {
            var strings = new string[totalDigitNumber];

            var numberText = number.ToString();
            var length = numberText.Length;
            for (int index = 0; index < totalDigitNumber; ++index)
            {
                if (length > index)
                {
                    strings[index] = numberText[length - index - 1].ToString();
                }
                else
                {
                    strings[index] = "0";
                }
            }

            digitNumber = length;
            if (digitNumber > totalDigitNumber)
            {
                digitNumber = totalDigitNumber;
            }

            return strings;
        }

        private void SetNumberCounterDigitUIsActive(bool active)
        {
            for (int index = 0; index < totalDigitNumber; ++index)
            {
                numberCounterDigitUIs[index].gameObject.SetActive(active);
            }
        }

        public void ChangeNumber(int targetNumber, Action callback)
        {
            ChangeNumber(targetNumber, maxDuration, callback);
        }

        public void ChangeNumber(int targetNumber, float maxDuration, Action callback)
        {
            gameObject.SetActive(true);
            SetNumberCounterDigitUIsActive(true);

            StartCoroutine(ChangeNumberRoutine(targetNumber, maxDuration, callback));
        }

        private IEnumerator ChangeNumberRoutine(int targetNumber, float maxDuration, Action callback)
        {
            currentTargetNumber = targetNumber;

            var originalNumber = currentNumber;
            var diff = targetNumber - currentNumber;

            // Rounding follows the direction of travel: ceiling when counting up and floor when
            // counting down. Any fraction therefore already moves the display one step toward the
            // target, and the result equals targetNumber exactly when the rate reaches 1.
            Func<float, int> interpolation = null;
            if (currentNumber < targetNumber)
            {
                interpolation = rate =>
                {
                    return (int)(originalNumber + Math.Ceiling(rate));
                };
            }
            else
            {
                interpolation = rate =>
                {
                    return (int)(originalNumber + Math.Floor(rate));
                };
            }

            var elapsedTime = 0.0f;
            var waitCount = 0;
            while (targetNumber != currentNumber
                && targetNumber == currentTargetNumber)
            {
                // Fraction of maxDuration that has elapsed, clamped to 1; a maxDuration of 0 or
                // less jumps straight to the target. Example: counting from 10 to 15 over 0.5 s,
                // at 0.12 s the rate is 0.24 and diff * rate is 1.2, so the ceiling gives 2 and 12
                // is shown.
                var elapsedRate = maxDuration > 0.0f ? elapsedTime / maxDuration : 1.0f;
                if (elapsedRate > 1.0f)
                {
                    elapsedRate = 1.0f;
                }

                var number = interpolation(diff * elapsedRate);

                // Each step's digit animation gets the remaining time, but never less than
                // minDuration.
                var thisTimeMaxDuration = maxDuration - elapsedTime;
                if (thisTimeMaxDuration <= minDuration)
                {
                    thisTimeMaxDuration = minDuration;
                }
                
                // A digit update starts only when the value changes. waitCount tracks the updates
                // still animating, and these can overlap with later steps.
                if (currentNumber != number)
                {
                    ++waitCount;
                    StartCoroutine(ChangeNumberAtOneTimeRoutine(number, thisTimeMaxDuration, () =>
                    {
                        --waitCount;
                    }));
                }

                currentNumber = number;
                
                // This check comes after the value is applied, so the last pass, with rate 1,
                // still shows targetNumber before the loop exits.
                if (elapsedTime >= maxDuration)
                {
                    break;
                }
                yield return null;

                // Time is added after the yield, so the first pass uses an elapsed time of 0 and
                // shows the starting value.
                elapsedTime += Time.deltaTime;
            }

            // Waits until every digit update started above has finished before running the
            // callback.
            while (waitCount > 0)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        public void ChangeNumberAtOneTime(int number, Action callback)
        {
            ChangeNumberAtOneTime(number, maxDuration, callback);
        }

        private void ChangeNumberAtOneTime(int number, float maxDuration, Action callback)
        {
            gameObject.SetActive(true);
            SetNumberCounterDigitUIsActive(true);

            StartCoroutine(ChangeNumberAtOneTimeRoutine(number, maxDuration, callback));
        }

        /// <summary>
        /// Starts a transition on every digit at once, each with the same maxDuration, and invokes
        /// the callback after all totalDigitNumber digits report completion.
        /// </summary>
        private IEnumerator ChangeNumberAtOneTimeRoutine(int number, float maxDuration, Action callback)
        {
            int digitNumber;
            var strings = GetNumberStrings(number, out digitNumber);

            var waitCount = 0;
            for (int index = 0; index < totalDigitNumber; ++index)
            {
                ++waitCount;
                ChangeDigitNumner(index, strings[index], index < digitNumber, maxDuration, () =>
                {
                    --waitCount;
                });
            }

            while (waitCount > 0)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        private void ChangeDigitNumner(int index, string number, bool isValidDigit, float maxDuration, Action callback)
        {
            StartCoroutine(ChangeDigitNumnerRoutine(index, number, isValidDigit, maxDuration, callback));
        }

        /// <summary>
        /// Turns a digit's completion callback into a wait, so ChangeNumberAtOneTimeRoutine can
        /// count completions per digit.
        /// </summary>
        private IEnumerator ChangeDigitNumnerRoutine(int index, string number, bool isValidDigit, float maxDuration, Action callback)
        {
            var waitCount = 1;
            numberCounterDigitUIs[index].ChangeNumber(number, isValidDigit, maxDuration, () =>
            {
                --waitCount;
            });

            while (waitCount > 0)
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
