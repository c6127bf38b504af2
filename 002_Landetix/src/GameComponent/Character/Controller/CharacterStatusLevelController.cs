/*
 * Shows a character's level and maximum level on one label. It picks one of three localized
 * formats depending on whether experience or a level cap increase was added. SetLevel either
 * writes the text at once or starts a coroutine that counts the shown level from the previously
 * set level to the new one over animationDuration seconds. The last level set is kept so the next
 * animated call starts from it. Before any level is set it is 0, so a first animated call counts
 * up from 0.
 */
using System.Collections;
using TeldaRel.Localize;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    public class CharacterStatusLevelController : GameBehaviour
    {
        [SerializeField]
        private UILabel levelLabel;

        [SerializeField]
        private float animationDuration = 0.5f;

        private uint lastLevel;

        /// <summary>
        /// Running count-up coroutine, kept so that a new SetLevel call can stop it before starting
        /// another one or writing the label directly.
        /// </summary>
        private IEnumerator labelAnimationRoutine;

        public void SetLevel(uint? currentLevel, uint? maxLevel, uint expAdded, uint maxLevelAdded, bool animation)
        {
            if (labelAnimationRoutine != null)
            {
                StopCoroutine(labelAnimationRoutine);
            }

            // A missing current or maximum level clears the label and leaves lastLevel unchanged.
            if (currentLevel == null || maxLevel == null)
            {
                levelLabel.text = null;
            }
            else
            {
                if (animation)
                {
                    labelAnimationRoutine = GetLabelAnimationRoutine(animationDuration, lastLevel, (uint)currentLevel, (uint)maxLevel, expAdded, maxLevelAdded);
                    StartCoroutine(labelAnimationRoutine);
                }
                else
                {
                    UpdateLevelLabel((uint)currentLevel, (uint)maxLevel, expAdded, maxLevelAdded);
                }

                lastLevel = (uint)currentLevel;
            }
        }

        private IEnumerator GetLabelAnimationRoutine(float animationDuration, uint fromValue, uint toValue, uint maxLevel, uint expAdded, uint maxLevelAdded)
        {
            var startTime = Time.time;
            // The uint difference is cast to int, so under default unchecked arithmetic a drop
            // becomes a negative step: going from 5 to 3, 3 - 5 becomes -2.
            var unit = (int)(toValue - fromValue);
            int value = (int)fromValue;
            var finished = false;

            while (true)
            {
                // Linear interpolation, truncated toward zero. For example, going from 10 to 20
                // with a duration of 0.5, at 0.25 s the value is 10 + 10 * 0.25 / 0.5 = 15.
                value = (int)((int)fromValue + unit * (Time.time - startTime) / animationDuration);

                // When counting up the value is clamped once it reaches the target, so the last
                // frame shows exactly toValue. Equal levels give a unit of 0 and finish on the
                // first frame.
                if (fromValue <= toValue && toValue <= value)
                {
                    value = (int)toValue;
                    finished = true;
                }
                else if (toValue < fromValue && value < toValue)
                {
                    value = (int)toValue;
                    finished = true;
                }

                UpdateLevelLabel((uint)value, maxLevel, expAdded, maxLevelAdded);

                if (finished)
                {
                    break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// An exp gain takes precedence over a level cap increase when both are non-zero, and both
        /// being zero gives the normal format.
        /// </summary>
        private void UpdateLevelLabel(uint level, uint maxLevel, uint expAdded, uint maxLevelAdded)
        {
            if (expAdded != 0)
            {
                levelLabel.text = Text.Get("character_status.level.greater", new object[] { level, maxLevel });
            }
            else if (maxLevelAdded != 0)
            {
                levelLabel.text = Text.Get("character_status.level.limitbreak", new object[] { level, maxLevel });
            }
            else
            {
                levelLabel.text = Text.Get("character_status.level.normal", new object[] { level, maxLevel });
            }
        }
    }
}
