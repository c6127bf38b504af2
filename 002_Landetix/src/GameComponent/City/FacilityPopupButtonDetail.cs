/*
 * Detail button: opens the detail popup prefab as a city overlay, anchors it to the overlay layer,
 * fills it with the stored facility data and opens it. When the popup closes, its overlay object
 * is closed before OnSubDialogClosed runs.
 */
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.GameComponent.City;

namespace Landetix.GameComponent.City
{
	public class FacilityPopupButtonDetail : FacilityPopupButtonBase
	{
		[SerializeField]
		GameObject prefabFacilityDetailPopup;

		public override void FacilityOnClick ()
		{
			base.FacilityOnClick ();
			GameObject popupGO = this.cityController.OpenOverlayObject(prefabFacilityDetailPopup);

			FacilityDetailPopup dialog = popupGO.GetComponent<FacilityDetailPopup>();
			dialog.SetAnchor(this.overlayController.OverlayLayer.transform);
			dialog.Initialize(this.facilityMasterData, this.facilityLevelMasterData, this.facilityPanelInfo, this.cityController);
			dialog.OnDialogClosed += () => 
			{
				this.cityController.CloseOverlay(popupGO);
				this.OnSubDialogClosed();
			};
			dialog.LateOpen();
		}
	}
} // namespace
