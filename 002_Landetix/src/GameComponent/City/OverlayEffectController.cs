/*
 * Switches the city view between its normal cameras and a blurred overlay. Initialize creates a
 * reduced-size RenderTexture that the render-texture cameras draw into and the blur plane
 * displays. It also gives the background a material copy with the city background and mask
 * textures. Overlay keeps a nesting count so that only the first enable and the last disable
 * change cameras and the overlay root. OverlayEffect fades the overlay layer in or out, and
 * Cleanup releases what Initialize created.
 */
using System;
using TeldaRel;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.City
{
	public class OverlayEffectController : GameBehaviour
    {
		/// <summary>
		/// Raised once when a fade out finishes and then set to null, so a handler must subscribe
		/// again before each fade out.
		/// </summary>
		public event Action OnOverlayEffectOuted = () => {};
		
		[SerializeField]
		private Camera[] normalCameras;
		
		[SerializeField]
        private Camera[] renderTextureCameras;
		
		[SerializeField]
		private UITexture blurPlane;
		
		[SerializeField]
		private GameObject overlayRoot;
		
		[SerializeField]
		private UITexture backgroundTexture;
		
		[SerializeField]
		private GameObject overlayLayer;

		/// <summary>
		/// Overlay(true) calls not yet matched by Overlay(false); IsOpened is true while this is
		/// above zero.
		/// </summary>
		private int overlayCount;
		private bool isInitialized = false;
		private RenderTexture blurTexture;
		private Material replacementBackgroundMaterialInstance;
		
		public GameObject OverlayLayer
		{
			get
			{
				return this.overlayLayer;
			}
		}
		
		public bool IsOpened
		{
			get
			{
				return this.overlayCount > 0;
			}
		}

		public void Initialize()
		{
			if (this.isInitialized)
			{
				return;
			}
			
			this.isInitialized = true;

			this.overlayRoot.SetActive(false);

			// Each side is about a third of the screen plus 4 pixels, with no depth buffer; on
			// 1920x1080, ceil(633.6)+4 by ceil(356.4)+4 gives 638x361.
			this.blurTexture = new RenderTexture(
				Mathf.CeilToInt(Screen.width * 0.33f)+4,
				Mathf.CeilToInt(Screen.height * 0.33f)+4, 0);
			this.blurTexture.name = "BlurTexture";
			this.blurTexture.Create();
			this.blurPlane.mainTexture = this.blurTexture;
			
			float screenAspectRay = CameraController.ScreenSetting.BaseHeight / CameraController.ScreenSetting.BaseWidth;
			float deviceAspectRay = (float)Screen.height / (float)Screen.width;
			// When the base layout is taller than the device, the plane shows a centred vertical
			// band of the texture; a base ratio of 2.0 against a device ratio of 1.5 gives width
			// 0.75 and x offset 0.125.
			if (screenAspectRay > deviceAspectRay)
			{
				this.blurPlane.uvRect = new Rect((1f-(deviceAspectRay / screenAspectRay))*0.5f, 0f, deviceAspectRay / screenAspectRay, 1f);
			}

			foreach (Camera c in this.renderTextureCameras)
			{
				c.targetTexture = this.blurTexture;
			}

			if (this.backgroundTexture != null && this.backgroundTexture.material != null)
			{
				// The material is copied before its textures are changed, so the material the
				// background had before is not modified; Cleanup destroys this copy.
				this.replacementBackgroundMaterialInstance = new Material(this.backgroundTexture.material);
						
				this.replacementBackgroundMaterialInstance.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.City.UIBackground());
				this.replacementBackgroundMaterialInstance.SetTexture("_MaskTex", CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.City.UIBackgroundMask()));

				this.backgroundTexture.material = this.replacementBackgroundMaterialInstance;
			}
		}

		public void Cleanup()
		{
			if (this.isInitialized == false)
			{
				return;
			}
			
	        if (this.renderTextureCameras != null)
	        {
	            foreach (Camera camera in this.renderTextureCameras)
	            {
	                if (camera != null)
	                {
	                    camera.targetTexture = null;
	                }
	            }
	        }

	        if (this.blurTexture != null)
	        {
	            GameObject.Destroy(this.blurTexture);
	            this.blurTexture = null;
	        }
			
	        if (this.backgroundTexture != null)
	        {
	            this.backgroundTexture.material = null;
	            GameObject.Destroy(this.replacementBackgroundMaterialInstance);
	            this.replacementBackgroundMaterialInstance = null;
	        }
		}

		public void OverlayEffect(bool isEffectIn, float duration)
		{
			// The panel alpha is first set to the start value, so the tween always covers the full
			// range, 0 to 1 or 1 to 0, over duration.
			overlayLayer.GetComponent<UIPanel>().alpha = isEffectIn == true ? 0 : 1;

			// A fade out turns the normal cameras back on immediately, while a fade in turns them
			// off only when the tween finishes.
			TweenAlpha tween = TweenAlpha.Begin(overlayLayer, duration, isEffectIn == true ? 1 : 0);
			
			tween.method = UITweener.Method.EaseOut;
			
			if (isEffectIn == false)
			{
				tween.SetOnFinished(()=>
				{
					if (this.OnOverlayEffectOuted != null)
					{
						this.OnOverlayEffectOuted();
						this.OnOverlayEffectOuted = null;
					}
                });

                foreach (var c in normalCameras)
                {
                    c.gameObject.SetActive(true);
                }
			}
			else
			{
				tween.SetOnFinished(()=>
				{
                    foreach (var c in normalCameras)
                    {
                        c.gameObject.SetActive(false);
                    }
				});
			}
		}

		public void Overlay(bool isEnabled)
		{
			// Two Overlay(true) calls raise the count to 2, and only the first changes cameras;
			// the first Overlay(false) leaves 1 and returns, and the second reaches 0 and turns
			// the overlay off.
			overlayCount += isEnabled ? 1 : -1;
			if (overlayCount > (isEnabled? 1: 0))
			{
				return;
			}
			
			if (normalCameras != null)
			{
				foreach (Camera c in normalCameras)
				{
					if (isEnabled == false)
					{
						c.gameObject.SetActive(!isEnabled);
					}
				}
			}

            if (renderTextureCameras != null)
            {
                foreach (Camera c in renderTextureCameras)
                {
                    c.gameObject.SetActive(isEnabled ? true : false);
                }
            }

			overlayRoot.SetActive(isEnabled);
		}
		
		/// <summary>
		/// Setting the count to 1 lets the following Overlay(false) reach 0 and turn the overlay
		/// off, however many enables are outstanding.
		/// </summary>
		public void ForceDisableOverlay()
		{
			this.overlayCount = 1;
			this.Overlay(false);
		}
		
		public void OverlayWithoutBlur(bool isEnabled)
		{
			overlayRoot.SetActive(isEnabled);
		}
	}
}
