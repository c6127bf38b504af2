/*
 * Draws a campaign's opened/total progress gauge. Initialize copies both counts from the campaign
 * model and redraws. Recalc rereads the counts, redraws, and starts the stamp animation with a
 * drum sound only on the call where opened first equals total. UpdateView sets the gauge sprite
 * width in proportion to the ratio, hides the sprite at zero, sets the localized count text, and
 * shows the stamp object when both counts match. Outside play mode the ratio comes from the
 * inspector value guageValue instead.
 */
using UnityEngine;
using System.Collections;
using TeldaRel;
using TeldaRel.Localize;
using Landetix.Library.Resource;
using Landetix.Model.AdventCalendar;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.AdventCalendar.UI
{
    public class AdventCalendarProgressController : GameBehaviour
    {
        /// <summary>
        /// Sprite width in pixels when the ratio is 1.
        /// </summary>
        [SerializeField]
        private float guageMaxWidth = 282;
        /// <summary>
        /// Preview ratio, read only when the application is not playing.
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float guageValue;
        [SerializeField]
        private int openedCount;
        [SerializeField, Range(0, 99)]
        private int totalCount = 15;

        [SerializeField]
        private UISprite gaugeSprite;
        [SerializeField]
        private GameObject stampObject;
        [SerializeField]
        private UILabel textLabel;

        private AdventCampaignModel campaignModel;

        public void Initialize(AdventCampaignModel campaignModel)
        {
            this.campaignModel = campaignModel;
            openedCount = campaignModel.OpenedEventCount;
            totalCount = campaignModel.TotalEventCount;
            UpdateView();
        }

        public void Recalc()
        {
            if (campaignModel != null)
            {
                // Completion is captured before the counts are refreshed, so the stamp plays on
                // the transition and not on every later Recalc.
                bool wasCompleted = openedCount == totalCount;
                openedCount = campaignModel.OpenedEventCount;
                totalCount = campaignModel.TotalEventCount;
                UpdateView();
                if (!wasCompleted && openedCount == totalCount)
                {
                    StartCoroutine(StampAnimation());
                }
            }
        }

        IEnumerator StampAnimation()
        {
            Animation anim = stampObject.GetComponent<Animation>();
            anim.Play("Stamp");
            // The drum sound starts about a third of a second into the clip; the coroutine then
            // waits until the clip stops.
            yield return new WaitForSeconds(0.33333334f);
            DeALAudio.Instance.Play("Common3DSE", "Drum2", null);
            while (anim.isPlaying) { yield return null; }
        }

        void UpdateView()
        {
            float rate = GetGuageValue();
            if (rate <= 0)
            {
                gaugeSprite.gameObject.SetActive(false);
            }
            else
            {
                gaugeSprite.gameObject.SetActive(true);
                // For example, 7 of 15 opened gives 0.4667 × 282 = 131.6, rounded up to 132
                // pixels.
                int current_width = Mathf.CeilToInt(rate * guageMaxWidth);
                gaugeSprite.width = current_width;
            }
            textLabel.text = GetText();
            // The stamp is visible exactly when the counts are equal, including right after
            // Initialize, with no animation.
            int openedCount = this.openedCount;
            int totalCount = this.totalCount;
            if (openedCount == totalCount)
            {
                stampObject.SetActive(true);
            }
            else
            {
                stampObject.SetActive(false);
            }
        }

        float GetGuageValue()
        {
            if (Application.isPlaying)
            {
                return (float)openedCount / (float)totalCount;
            }
            else
            {
                return guageValue;
            }
        }

        string GetText()
        {
            int openedCount = this.openedCount;
            int totalCount = this.totalCount;

            return TeldaRel.Localize.Text.Get("AdventCalendar.ProgressBar.Text", new object[]{openedCount, totalCount});
        }
    }
}
