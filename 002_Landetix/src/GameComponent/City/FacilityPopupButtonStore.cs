/*
 * Store button: opens the store confirmation popup as an overlay and wires its yes and no
 * outcomes. Yes stores the facility on its panel before closing the overlay, while no only closes
 * it. Both then call OnSubDialogClosed.
 */
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.City;

namespace Landetix.GameComponent.City
{
    public class FacilityPopupButtonStore : FacilityPopupButtonBase
	{
        [SerializeField]
        GameObject prefabPopup;

        public override void FacilityOnClick ()
		{
            base.FacilityOnClick ();

            GameObject popupGO = this.cityController.OpenOverlayObject(prefabPopup);
            
            FacilityStorePopup dialog = popupGO.GetComponent<FacilityStorePopup>();
            dialog.SetAnchor(this.overlayController.OverlayLayer.transform);
			dialog.Initialize(this.facilityMasterData, this.facilityLevelMasterData, this.facilityPanelInfo, this.cityController);
            // Each handler captures popupGO, so it closes the overlay instance that raised it.
            dialog.OnDialogClosedYes += () => this.OnClickButtonYes(popupGO);
            dialog.OnDialogClosedNo += () => this.OnClickButtonNo(popupGO);
            dialog.LateOpen();

		}

        private void OnClickButtonYes(GameObject popupGO)
        {
            Debug.LogWarning("<color=cyan>はい</color>");
            
            // Storing runs before the overlay closes, so the panel is already stored by the time
            // OnSubDialogClosed is invoked.
            this.facilityPanel.StoreFacility();

            this.cityController.CloseOverlay(popupGO);
            this.OnSubDialogClosed();
        }
        
        private void OnClickButtonNo(GameObject popupGO)
        {
            Debug.LogWarning("<color=red>いいえ</color>");
            
            this.cityController.CloseOverlay(popupGO);
            this.OnSubDialogClosed();
        }
	}
} // namespace
