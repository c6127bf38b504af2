/*
 * Shows a count badge. SetValue stores the count, shows or hides the badge, and sets its text to
 * "！" for -1 or to the count clamped to 0..99. ShowBadge and HideBadge fade the badge's alpha over
 * 0.1 seconds and skip the fade when the alpha is already at its target. Both leave the badge
 * inactive while the stored value is 0.
 */
using UnityEngine;

namespace Landetix.GameComponent.Hud
{
    public class GlobalMenuBadge : GameBehaviour
    {
        [SerializeField] private GameObject badgeObj = null;
        [SerializeField] private UILabel badgeNum = null;

        private int value = 0;

        /// <summary>
        /// Larger counts are shown as this cap, so 150 is shown as "99".
        /// </summary>
        private readonly uint BadgeNumMax = 99;
        private readonly float BadgeTweenDuration = 0.1f;

        public void SetValue(int value)
        {
            this.value = value;

            // 0ならば非表示
            ShowBadge();

            // -1 stands for a notice without a count, and it is shown as an exclamation mark.
            if (value == -1)
            {
                badgeNum.text = "！";
            }
            else
            {
                badgeNum.text = Mathf.Clamp(this.value, 0, BadgeNumMax).ToString();
            }
        }

        public void ShowBadge()
        {
            // With no badge object assigned, ShowBadge does nothing.
            if (badgeObj == null)
            {
                return;
            }

            badgeObj.SetActive(value != 0);
            if (value == 0)
            {
                return;
            }

            // A badge that is already fully visible is left as it is, so the fade does not restart
            // from 0.
            if (badgeObj.GetComponent<UIWidget>().alpha == 1.0f)
            {
                return;
            }

            var tween = UITweener.Begin<TweenAlpha>(badgeObj, BadgeTweenDuration);
            tween.from = 0.0f;
            tween.to = 1.0f;
        }

        public void HideBadge()
        {
            // For a nonzero value the badge stays active and is faded to alpha 0, not deactivated.
            badgeObj.SetActive(value != 0);
            if (value == 0)
            {
                return;
            }

            if (badgeObj.GetComponent<UIWidget>().alpha == 0.0f)
            {
                return;
            }

            var tween = UITweener.Begin<TweenAlpha>(badgeObj, BadgeTweenDuration);
            tween.from = 1.0f;
            tween.to = 0.0f;
        }
    }
}
