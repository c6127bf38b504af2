/*
 * Displays the user's PvP rating value and letter grade, S through G. The grade sprites sit side
 * by side in a container, which is shifted so the chosen grade lands where the S sprite started. A
 * separate disable sprite stands in while BattleCount is zero. The Show methods set the current or
 * last rating instantly. UpdateRating animates from what is shown to the current rating by fading
 * in the value, counting the number and sliding or fading the grade, then calls its callback.
 * Initialize must run before any of these.
 */
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Pvp.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpUserRatingController : GameBehaviour
    {
        [SerializeField]
        private GameObject ratingGradeSpritesContainer;
        [SerializeField]
        private UISprite ratingGradeDisableSprite;
        [SerializeField]
        private UISprite ratingGradeSSprite;
        [SerializeField]
        private UISprite ratingGradeASprite;
        [SerializeField]
        private UISprite ratingGradeBSprite;
        [SerializeField]
        private UISprite ratingGradeCSprite;
        [SerializeField]
        private UISprite ratingGradeDSprite;
        [SerializeField]
        private UISprite ratingGradeESprite;
        [SerializeField]
        private UISprite ratingGradeFSprite;
        [SerializeField]
        private UISprite ratingGradeGSprite;
        [SerializeField]
        private UIWidget ratingValueWidget;
        [SerializeField]
        private UINumber ratingNumber;

        /// <summary>
        /// Built in Initialize. UpdateRating throws KeyNotFoundException if ValueGrade is not one
        /// of the eight keys, while ShowRatingGrade just hides every grade sprite for such a value.
        /// </summary>
        private Dictionary<string, UISprite> spriteByRatingGrade;

        /// <summary>
        /// Local position of the S sprite at Initialize, giving the x that every shown grade is
        /// aligned to.
        /// </summary>
        private Vector3 baseSpritePosition;

        private IPvpUserRating userRating;
        private IPvpUserStatus userStatus;

        [SerializeField]
        private float ratingGradeSlideDuration = 0.3f;
        [SerializeField]
        private float ratingGradeDisableSpriteHideDuration = 0.3f;
        [SerializeField]
        private float ratingAppearDuration = 0.3f;

        public void Initialize(IPvpUserRating userRating, IPvpUserStatus userStatus)
        {
            this.userRating = userRating;
            this.userStatus = userStatus;
            baseSpritePosition = ratingGradeSSprite.transform.localPosition;
            spriteByRatingGrade = new Dictionary<string, UISprite>()
            {
                { "S", ratingGradeSSprite },
                { "A", ratingGradeASprite },
                { "B", ratingGradeBSprite },
                { "C", ratingGradeCSprite },
                { "D", ratingGradeDSprite },
                { "E", ratingGradeESprite },
                { "F", ratingGradeFSprite },
                { "G", ratingGradeGSprite },
            };
        }

        public void ShowCurrentRating()
        {
            UpdateRatingValueWidget(0f, null);

            var currentValue = userRating.Value;
            ratingNumber.SetNumber(currentValue, true, true);

            if (userStatus.BattleCount == 0)
            {
                HideAllRatingGrades();
                ratingGradeDisableSprite.enabled = true;
            }
            else
            {
                ShowRatingGrade(userRating.ValueGrade);
            }
        }

        public void ShowLastRating()
        {
            UpdateRatingValueWidget(0f, null);

            // A zero or negative last rating is shown as 0.
            var currentValue = userRating.LastValue > 0 ? userRating.LastValue : 0;
            ratingNumber.SetNumber(currentValue, true, true);

            if (userStatus.BattleCount == 0)
            {
                HideAllRatingGrades();
                ratingGradeDisableSprite.enabled = true;
            }
            else
            {
                ShowRatingGrade(userRating.LastValueGrade);
            }
        }

        private void UpdateRatingValueWidget(float duration, Action callback)
        {
            StartCoroutine(UpdateRatingValueWidgetRoutine(duration, callback));
        }

        /// <summary>
        /// The widget's target alpha is 1 once the user has fought at least one battle, else 0.
        /// </summary>
        private IEnumerator UpdateRatingValueWidgetRoutine(float duration, Action callback)
        {
            var alpha = 0f;
            if (userStatus.BattleCount > 0)
            {
                alpha = 1f;
            }

            // A non-positive duration sets the alpha at once and, when a callback is given, calls
            // it and ends; without a callback the code goes on to the tween below.
            if (duration <= 0f)
            {
                ratingValueWidget.alpha = alpha;
                if (callback != null)
                {
                    callback();
                    yield break;
                }
            }

            bool updating = true;
            // TweenAlpha.Begin tweens the widget's alpha to the target over duration; the routine
            // waits for its finished callback before calling back.
            var tweenAlpha = TweenAlpha.Begin(ratingValueWidget.gameObject, duration, alpha);
            tweenAlpha.SetOnFinished(() => updating = false);

            while (updating)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        private void ShowRatingGrade(string grade)
        {
            ratingGradeDisableSprite.enabled = false;

            // Enables only the sprite whose key equals grade and moves the container to it; every
            // other grade sprite is disabled.
            foreach (KeyValuePair<string, UISprite> gradeAndSpritePair in spriteByRatingGrade)
            {
                if (gradeAndSpritePair.Key == grade)
                {
                    ratingGradeSpritesContainer.transform.localPosition = GetContainerLocalPositionToShowGrade(
                        gradeAndSpritePair.Value);
                    gradeAndSpritePair.Value.enabled = true;
                }
                else
                {
                    gradeAndSpritePair.Value.enabled = false;
                }
            }
        }

        private void HideAllRatingGrades()
        {
            foreach (var sprite in spriteByRatingGrade.Values)
            {
                sprite.enabled = false;
            }
        }

        private Vector3 GetContainerLocalPositionToShowGrade(UISprite gradeSprite)
        {
            // Shifts the container so the grade sprite lands at the S sprite's x. Example: S at x
            // 0 and B at x 120 give a container x of -120; y and z keep their current values.
            var distanceToBase = baseSpritePosition.x - gradeSprite.transform.localPosition.x;

            var localPosition = ratingGradeSpritesContainer.transform.localPosition;
            localPosition.x = distanceToBase;

            return localPosition;
        }

        public void UpdateRating(Action callback)
        {
            StartCoroutine(UpdateRatingRoutine(callback));
        }

        private IEnumerator UpdateRatingRoutine(Action callback)
        {
            // With no battles there is no rating to animate, so the callback fires at once and
            // nothing changes.
            if (userStatus.BattleCount == 0)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            var isAppearingRatingValueWidget = false;
            // Fades the value widget in over ratingAppearDuration only when its alpha is exactly
            // 0.
            if (ratingValueWidget.alpha == 0f)
            {
                isAppearingRatingValueWidget = true;
                UpdateRatingValueWidget(ratingAppearDuration, () => isAppearingRatingValueWidget = false);
            }

            // Negative ratings display as 0. The counter animates only if the shown number
            // differs, so an unchanged value adds no wait.
            var value = userRating.Value > 0 ? userRating.Value : 0;

            var isCounting = false;
            if (ratingNumber.Number != value)
            {
                isCounting = true;
                ratingNumber.SetNumber(value, false, false, () => isCounting = false);
            }

            var grade = userRating.ValueGrade;
            var targetLocalPosition = GetContainerLocalPositionToShowGrade(spriteByRatingGrade[grade]);

            // An enabled disable sprite means no grade was shown yet. The container snaps to the
            // target, the disable sprite fades out and the grade sprite fades in, with no slide.
            if (ratingGradeDisableSprite.enabled)
            {
                bool isHidingRatingGradeDisableSprite = true;
                var ratingGradeDisableSpriteTweenAlpha = TweenAlpha.Begin(ratingGradeDisableSprite.gameObject, ratingGradeDisableSpriteHideDuration, 0f);
                ratingGradeDisableSpriteTweenAlpha.SetOnFinished(() =>
                {
                    isHidingRatingGradeDisableSprite = false;
                    ratingGradeDisableSprite.enabled = false;
                });

                ratingGradeSpritesContainer.transform.localPosition = targetLocalPosition;

                ShowRatingGrade(grade);
                bool isShowingRatingGradeSprite = true;
                var ratingGradeSpriteTweenAlpha = TweenAlpha.Begin(spriteByRatingGrade[grade].gameObject, ratingAppearDuration, 1f);
                ratingGradeSpriteTweenAlpha.SetOnFinished(() =>
                {
                    isShowingRatingGradeSprite = false;
                    ratingGradeDisableSprite.enabled = false;
                });

                // Waits until every animation started above has called back.
                while (isAppearingRatingValueWidget ||
                    isCounting ||
                    isHidingRatingGradeDisableSprite ||
                    isShowingRatingGradeSprite)
                {
                    yield return null;
                }
            }
            else
            {
                var currentLocalPosition = ratingGradeSpritesContainer.transform.localPosition;
                // When the container is already at the target grade, only the value fade and the
                // count are waited for.
                if (currentLocalPosition == targetLocalPosition)
                {
                    while (isCounting || isAppearingRatingValueWidget)
                    {
                        yield return null;
                    }

                    if (callback != null)
                    {
                        callback();
                    }
                    yield break;
                }

                // All grade sprites are shown while the container slides, so the grades in between
                // scroll past; ShowRatingGrade in onComplete then hides all but the target.
                foreach (var gradeAndSpritePair in spriteByRatingGrade)
                {
                    gradeAndSpritePair.Value.enabled = true;
                }

                bool isSliding = true;
                var onComplete = new Action(() =>
                {
                    ShowRatingGrade(grade);
                    isSliding = false;
                });

                // With islocal true, targetLocalPosition is taken as a local position, matching
                // what GetContainerLocalPositionToShowGrade returns.
                var parameters = iTween.Hash("position", targetLocalPosition, "islocal", true,
                    "easetype", iTween.EaseType.easeOutQuint, "time", ratingGradeSlideDuration,
                    "oncomplete", onComplete);
                iTween.MoveTo(ratingGradeSpritesContainer, parameters);

                while (isCounting || isAppearingRatingValueWidget || isSliding)
                {
                    yield return null;
                }
            }

            if (callback != null)
            {
                callback();
            }
        }
    }
}
