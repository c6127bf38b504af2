/*
 * Opens at most one advent calendar popup at a time, either the help popup or an area popup. The
 * popup is created from a prefab under this object and tracked in the shared dialog field. Each
 * popup's opened, closed, cut-scene and scene-change events are wired back here. Closing a popup
 * only clears the slot, while a cut-scene or scene request closes the popup first and then
 * forwards to the public callbacks. Opening an area popup also records the area as opened, sends
 * logs, gives its gift and waits for the save. Initialize must run first, since the area save
 * reads the stored campaign model.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.AdventCalendar;
using Landetix.HadoopLogs;
using System;
using System.Collections;
using UnityEngine;
using TeldaRel.Transaction;
using Landetix.Model.Item;

namespace Landetix.GameComponent.AdventCalendar.Popup
{
    public class AdventCalendarPopupController : GameBehaviour
    {
        /// <summary>
        /// Key shared by the Guard and Unguard calls in SaveOpened so the two calls pair up.
        /// </summary>
        private const string TouchGuradKey = "AdventCalendarPopupController.Guard";

        [SerializeField]
        private GameObject helpPopupPrefab;
        [SerializeField]
        private GameObject areaPopupPrefab;

        /// <summary>
        /// Both callbacks default to empty lambdas, so forwarding works even when no listener has
        /// been attached.
        /// </summary>
        public Action<AdventCutSceneModel> OnPlayCutSceneCallback = (a) => { };
        public Action<AdventAreaModel> OnGoToOtherSceneCallback = (a) => { };

        /// <summary>
        /// The single open popup, or null. Both Open methods test it, so while one popup is open a
        /// second call returns that popup, even when it is the other kind.
        /// </summary>
        private GameDialogBase dialog = null;
        private AdventCampaignModel campaignModel = null;

        public void Initialize(AdventCampaignModel campaignModel)
        {
            this.campaignModel = campaignModel;
            this.dialog = null;
        }

        public GameDialogBase OpenHelpPopup(AdventCampaignModel campaignModel)
        {
            if (dialog == null)
            {
                GameObject popupGo = NGUITools.AddChild(gameObject, helpPopupPrefab);
                AdventCalendarHelpPopup popupController = popupGo.GetComponent<AdventCalendarHelpPopup>();
                popupController.Initialize(campaignModel);
                // Once the popup reports that it has opened, the help is marked as seen and saved.
                // ShowHelpFirstState reads this IsOpened flag to decide whether to show help
                // automatically.
                popupController.OnDialogOpened = () =>
                {
                    campaignModel.HelpModel.IsOpened = true;
                    HeapManager.UpdateDirtyDao();
                };
                // Closing only clears the slot, so the next Open call creates a new popup.
                popupController.OnDialogClosed = CloseHelpPopup;
                popupController.OnPlayCutSceneCallback = OnPlayCutScene;
                dialog = popupController;
                popupController.Open();
            }
            return dialog;
        }

        public void CloseHelpPopup()
        {
            dialog = null;
        }

        public GameDialogBase OpenAreaPopup(AdventAreaModel areaModel)
        {
            if (dialog == null)
            {
                GameObject popupGo = NGUITools.AddChild(gameObject, areaPopupPrefab);
                AdventCalendarAreaPopup popupController = popupGo.GetComponent<AdventCalendarAreaPopup>();
                popupController.Initialize(areaModel);
                popupController.OnDialogOpened = () =>
                {
                    // Saving runs as a coroutine on this component because it waits for the save
                    // request to finish.
                    StartCoroutine(SaveOpened(areaModel));
                };
                popupController.OnGoToOtherSceneCallback = OnGoToOtherScene;
                popupController.OnPlayCutSceneCallback = OnPlayCutScene;
                popupController.OnDialogClosed = CloseAreaPopup;
                dialog = popupController;
                popupController.Open();
            }
            return dialog;
        }

        /// <summary>
        /// Marks an area as opened once. For an unopened area it shows a loading indicator, sends
        /// the open-area log, gives the event gift if there is one, sets IsOpened, and waits until
        /// the dirty-data save reports done. Touch input is guarded for the whole run, including
        /// when the area was already opened and nothing else happens.
        /// </summary>
        private IEnumerator SaveOpened(AdventAreaModel areaModel)
        {
            TouchGuardManager.Guard(TouchGuradKey);
            if (!areaModel.IsOpened)
            {
                LoadingIndicator indicator = LoadingIndicator.Open();
                uint campaignID = campaignModel.CampaignID;
                string campaignName = campaignModel.CampaignName;
                uint areaID = areaModel.AreaID;
                string areaName = areaModel.AreaName;
                {
                    AdventCalendarOpenAreaLog log = new AdventCalendarOpenAreaLog(
                        campaignID,
                        campaignName,
                        areaID,
                        areaName);
                    log.Send();
                }

                if (areaModel.HasEvent && areaModel.EventModel.HasGift)
                {
                    // The log describes the first gift model, which is read before Give is called;
                    // its type, element ID and amount are cast to int for the log.
                    AbstractGiftModel itemGift = areaModel.EventModel.GiftModel.GetFirstGiftModel();
                    areaModel.EventModel.GiftModel.Give();
                    GetItemLog log = new GetItemLog(
                        (int)itemGift.ItemType.TypeID,
                        (int)itemGift.ItemModel.ElementID,
                        GetItemLog.ItemFromType.ADVENT_CALENDAR,
                        (int)itemGift.Amount,
                        itemGift.ItemModel.ItemName);
                    log.Send();
                }
                areaModel.IsOpened = true;
                // The request is polled once per frame, and the loading indicator stays open until
                // IsDone turns true.
                ITransactionRequest request = HeapManager.UpdateDirtyDao();
                while (!request.IsDone)
                {
                    yield return null;
                }
                indicator.Close();
            }
            // Both paths reach this line, so the guard set at the start is released whenever the
            // coroutine runs to its end.
            TouchGuardManager.Unguard(TouchGuradKey);
        }

        /// <summary>
        /// Closes the open popup and clears the slot before forwarding, so the listener starts with
        /// no popup tracked here.
        /// </summary>
        private void OnGoToOtherScene(AdventAreaModel areaModel)
        {
            dialog.Close();
            dialog = null;
            OnGoToOtherSceneCallback(areaModel);
        }

        private void OnPlayCutScene(AdventCutSceneModel cutSceneModel)
        {
            dialog.Close();
            dialog = null;
            OnPlayCutSceneCallback(cutSceneModel);
        }

        private void CloseAreaPopup()
        {
            dialog = null;
        }
    }
}
