/*
 * Shows a producer's hourly output, its storage cap and the time left until storage is full.
 * SetParameter fills the labels and then calls SetProgress. SetProgress can also be called on its
 * own to refresh only the remaining time.
 */
using TeldaRel.Localize;
using System;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    //============================================================================
    /// <summary>
    /// Resource UI基底クラス
    /// </summary>
    public class FacilityDetailResource : GameBehaviour
    {
        #region プロパティ

        [SerializeField]
        private UILabel productionLabel;

        [SerializeField]
        private UILabel productionValue;

        [SerializeField]
        private UILabel storageValue;

        [SerializeField]
        private TimeLabels remainTime;
        #endregion

        #region パブリック関数
        public void SetParameter(int productionPerHour, string productionText, string storageText, int currentValue, int maxValue)
        {
            productionLabel.text = productionText;
            productionValue.text = Text.Get("per_hour", productionPerHour);
            storageValue.text = maxValue.ToString();

            SetProgress(productionPerHour, currentValue, maxValue);
        }

        public void SetProgress(int productionPerHour, int currentValue, int maxValue)
        {
            // Remaining time = (maxValue - currentValue) / productionPerHour hours, in integer
            // ticks; e.g. max 500, current 200 and 100 per hour give 3 hours.
            remainTime.SetTime(new TimeSpan(TimeSpan.TicksPerHour * (maxValue - currentValue) / productionPerHour), false);
        }
        #endregion
    }
}
