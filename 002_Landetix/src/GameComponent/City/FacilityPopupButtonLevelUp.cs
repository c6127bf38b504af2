/*
 * Level-up button for a facility popup. Init looks up the level master for the panel's level plus
 * one. When none exists the facility is at its last level, so the button is disabled, given the
 * max-level sprite and shrunk to zero scale. A click loads the level-up popup from Resources and
 * opens it as an overlay anchored to the overlay layer; when the popup closes, the overlay is
 * closed and OnSubDialogClosed is called. The click also highlights the money and material, rank
 * and carpenter items in the header.
 */
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.City;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Hud;
using static Landetix.GameComponent.Hud.Header;

namespace Landetix.GameComponent.City
{
	public class FacilityPopupButtonLevelUp : FacilityPopupButtonBase
	{
        [SerializeField]
        private GameObject labgallaZo;
        [SerializeField]
        private GameObject labelUp;

        public override void Init(FacilityMasterEntry master, FacilityLevelMasterEntry levelMaster, UserFacilityDataEntry panelInfo, FacilityPanel panel, OverlayEffectController overlayController,
			CityController cityController)
        {
            base.Init(master, levelMaster, panelInfo, panel, overlayController, cityController);
            
			// 施設レベル達成マスタを取得
			CityModel cityModel = ModelFacade.Get<CityModel>();
			// For example, a facility at level 3 asks for level 4, and a null result means level 3
			// is the last defined level.
			var nextLevel = cityModel.GetFacilityLevelMasterData(master.FacilityID, panelInfo.FacilityLevel + 1);


			if (nextLevel == null)
			{
				// 最終レベル
				this.labgallaZo.SetActive(false);
				this.labelUp.SetActive(false);
				this.Button.normalSprite = "btn_level_max";
				this.Button.isEnabled = false;

                // 「強化」ボタン非表示
                this.gameObject.transform.localScale = Vector3.zero;
			}
		}

		public override void FacilityOnClick()
		{
            base.FacilityOnClick();

			GameObject prefab = Resources.Load("Prefabs/City/FacilityLevelUp/FacilityLevelUpPopup") as GameObject;

            GameObject popupGO = this.cityController.OpenOverlayObject(prefab);

            FacilityLevelUpPopup dialog = popupGO.GetComponent<FacilityLevelUpPopup>();
            dialog.SetAnchor(this.overlayController.OverlayLayer.transform);
            dialog.Initialize(this.facilityMasterData, this.facilityLevelMasterData, this.facilityPanelInfo, this.facilityPanel, this.cityController);
            dialog.OnDialogClosed += () => 
			{
				this.cityController.CloseOverlay(popupGO);
				this.OnSubDialogClosed();
			};
			dialog.LateOpen();

			HudManager.Header.HighlightObject(ObjectType.MoneyAndMeterial);
			HudManager.Header.HighlightObject(ObjectType.Rank);
			HudManager.Header.HighlightObject(ObjectType.Carpenter);
		}
	}
} // namespace
