/*
 * Shows a banner for a finished event and, when tapped, claims ranking rewards before opening the
 * event's closed page in a web view. Initialize takes the event schedule, writes the localized
 * event name into the label, and hides the banner if the name is empty. OnClickBanner blocks
 * touches under one fixed key and registers itself for the back key. It then runs an
 * EventRankingRewardClaimHandler behind a loading indicator. Touches are released again when the
 * claim state rules out the page, or when the web view dialog is dismissed.
 */
using UnityEngine;
using Landetix.Model.Event;
using Landetix.Library.Boumaru;
using Landetix.Model;
using TeldaRel.Localize;
using Landetix.Events;
using Landetix.GameComponent.Common;
using BridaFen.WebViewPlus.Ui;
using WebViewDialog = BridaFen.WebViewPlus.Ui.WebViewDialog;
using Landetix.Events.Ranking;
using TeldaRel.Scene;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.WorldMap
{
    public class EventResultBannerController : GameBehaviour, IBackKeyAcceptable
    {
        [SerializeField] private UILabel eventNameLabel;
        
        private EventSchedule eventSchedule;
        
        //登録する際の一意なキー
        private readonly string guardKey = "EventResultBannerController.DisplayWebView";

        /* unity callback */
        private void Start() { }
        private void Update() { }

        public void Initialize(EventSchedule eventSchedule)
        {
            this.eventSchedule = eventSchedule;

            // An empty event name deactivates the banner and leaves the label untouched.
            if (string.IsNullOrEmpty(this.eventSchedule.Scheme.EventName()))
            {
                Debug.LogWarning("EventSchedule EventID:" + eventSchedule.EventID + " is invalid. no ScenarioMaster...");
                gameObject.SetActive(false);
                return;
            }
            
            //テキスト取り込み
            this.eventNameLabel.text = Text.Get("event_scenario.result_banner_text", this.eventSchedule.Scheme.EventName());
        }

        public void OnClickBanner()
        {
            TouchGuardManager.Guard(guardKey);
            // Registered before the claim result is known; Back only removes it from the history
            // again.
            HistoryManager.PushBackableElem(this);

            Boumaru boumaru = new Boumaru();
            // The web view's dismissal is what ends the touch guard when the page is shown.
            boumaru.Dialog.OnDismiss += (WebViewDialog webView) =>
            {
                //他の要因が重なっていなければタッチガードを解除する
                TouchGuardManager.Unguard(guardKey);
            };

            LoadingIndicator loadingIndicator = LoadingIndicator.OpenBottomLeftCommunicatingDialog();
            // The handler is added as a component on this banner; it is destroyed only after the
            // page load has been started.
            var claimHandler = gameObject.AddComponent<EventRankingRewardClaimHandler>();
            claimHandler.Process(
                eventSchedule.EventID, 
                () =>
                {
                    loadingIndicator.Close();

                    var state = claimHandler.CurrentState;
                    // For these two states no page is opened, so the guard is released here, since
                    // no dismissal will release it.
                    if (state == EventRankingRewardClaimHandler.State.BeforeTerm
                     || state == EventRankingRewardClaimHandler.State.InvalidUserRank
                    )
                    {
                        TouchGuardManager.Unguard(guardKey);
                        return;
                    }

                    // Pending dirty data objects are written out before the page loads.
                    if (TeldaRel.Transaction.HeapManager.IsDirtyDaoExists)
                    {
                        TeldaRel.Transaction.HeapManager.UpdateDirtyDao();
                    }

                    boumaru.LoadUrl(BoumaruUtils.GetClosedUrl(eventSchedule.EventID, true));
                    Destroy(claimHandler);
                });
        }

        /// <summary>
        /// Takes the banner out of back-key history without closing anything itself.
        /// </summary>
        public void Back()
        {
            HistoryManager.RemoveBackableElem(this);
        }
    }
}
