/*
 * Shows the PvP consecutive-win money bonus rate as a label, hiding it through widget alpha when
 * the rate is not positive.
 */
using Landetix.GameComponent.Pvp.Model;
using System;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpConsecutiveWinCountMoneyBonusController : GameBehaviour
    {
        [SerializeField]
        private UILabel bonusRateLabel;
        [SerializeField]
        private UISprite badgeSprite;
        /// <summary>
        /// Receives the displayed integer part as {0} and the tenths digit as {1}.
        /// </summary>
        [SerializeField]
        private string bonusRateFormat = "×{0}・{1}";

        private IPvpUserStatus userStatus;

        /// <summary>
        /// Clears the label; nothing is shown until UpdateBonusRate runs.
        /// </summary>
        public void Initialize(IPvpUserStatus userStatus)
        {
            this.userStatus = userStatus;
            this.bonusRateLabel.text = string.Empty;
        }

        public void UpdateBonusRate()
        {
            // Rates of 0 or below hide the widget by alpha only; the label text is still rewritten
            // below.
            if (this.userStatus.ConsecutiveWinCountMoneyBonusRate > 0.0)
            {
                this.GetComponent<UIWidget>().alpha = 1f;
            }
            else
            {
                this.GetComponent<UIWidget>().alpha = 0f;
            }
            double currentBonusRate = this.userStatus.ConsecutiveWinCountMoneyBonusRate;
            // The label shows floor(rate)+1 and the first decimal digit, truncated. For rate 0.5:
            // floor 0, shown 1, decimal floor(5.0)=5, giving ×1・5. For 1.25: shown 2, decimal
            // floor(2.5)=2, giving ×2・2. A rate of 0 still formats ×1・0 but stays hidden.
            double currentBonusRateInteger = Math.Floor(currentBonusRate);
            int currentIntegerBonusRate = (int)Math.Floor(currentBonusRateInteger + 1.0);
            int currentDecimalBonusRate = (int)Math.Floor((currentBonusRate - currentBonusRateInteger) * 10.0);
            this.bonusRateLabel.text = string.Format(this.bonusRateFormat, currentIntegerBonusRate.ToString(), currentDecimalBonusRate.ToString());
        }
    }
}
