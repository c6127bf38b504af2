/*
 * Base for facility dialogs that hold a facility's master, level master and user data, and dim the
 * city behind them. Static helpers look up a facility's sprite and mask texture through
 * CityUITools and the CityModel. The instance overloads use facilityPanelInfo's ID and level, so
 * subclasses must set it before calling them. When SetOverlayController has given a controller,
 * PrepareOpen turns the overlay on, OpenEffect and CloseEffect fade it over twice the open clip's
 * length, and OnClose turns it off. Without a controller every overlay step is skipped.
 */
using System;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.City
{
    public class FacilityPopupBase : GameDialogBase
    {
        protected FacilityMasterEntry facilityMaster;
        protected FacilityLevelMasterEntry facilityLevelMaster;
        protected UserFacilityDataEntry facilityPanelInfo;

        protected OverlayEffectController overlayController;
		
        private Sprite GetFacilitySprite()
        {
            return GetFacilitySprite(facilityPanelInfo.FacilityID, facilityPanelInfo.FacilityLevel);
        }

		private  static Sprite GetFacilitySprite(int facilityID, int level)
		{
            CityModel cityModel = ModelFacade.Get<CityModel>();
            return CityUITools.GetSprite(cityModel, facilityID, level);
		}

        protected void SetFacilitySprite(UI2DSprite sprite)
        {
            SetFacilitySprite(sprite, facilityPanelInfo.FacilityID, facilityPanelInfo.FacilityLevel);
        }

		public static void SetFacilitySprite(UI2DSprite sprite, int facilityID, int level)
		{
			CityModel cityModel = ModelFacade.Get<CityModel>();
			sprite.sprite2D = CityUITools.GetSprite(cityModel, facilityID, level);
			sprite.material.SetTexture("_MaskTex", CityUITools.GetTexture(cityModel, facilityID, level, "_diffuse_mask.png"));
		}

        protected Vector2 GetFacilityIconSize()
        {
            var sprite = this.GetFacilitySprite();

            const float Tmp = 1.0f;
            // Returns the sprite's texture rect size in pixels; a 256 by 128 rect gives (256, 128)
            // because the factor is 1.
            return new Vector2(sprite.textureRect.width * Tmp, sprite.textureRect.height * Tmp);
        }

		public static Vector2 GetFacilityIconSize(int facilityID, int level)
		{
			var sprite = GetFacilitySprite(facilityID, level);

			const float Tmp = 1.0f;
			return new Vector2(sprite.textureRect.width * Tmp, sprite.textureRect.height * Tmp);
		}

        public void SetOverlayController(OverlayEffectController overlayController)
        {
            this.overlayController = overlayController;
        }

        protected override void PrepareOpen()
        {
            base.PrepareOpen();

            if (this.overlayController != null)
            {
                this.overlayController.Overlay(true);
            }
        }

        protected override void OpenEffect(Action callback)
        {
            if (this.overlayController != null)
            {
                // The fade lasts twice the dialog's open clip, so a 0.25 second clip gives a 0.5
                // second overlay fade. It starts before base.OpenEffect so both run together.
                this.overlayController.OverlayEffect(true, this.OpenDialogAnimationClip.length * 2);
            }

            base.OpenEffect(callback);
        }

        protected override void CloseEffect(Action callback)
        {
            if (overlayController)
            {
                this.overlayController.OverlayEffect(false, this.OpenDialogAnimationClip.length * 2);
            }

            base.CloseEffect(callback);
        }

        protected override void OnClose()
        {
            if (overlayController)
            {
                this.overlayController.Overlay(false);
            }

            base.OnClose();
        }
    }
} // namespace
