/*
 * City banner button: Initialize loads the banner's image from the resource cache, and NGUI-style
 * press and drag messages decide whether a release counts as a tap. A drag after press-down
 * cancels the tap, so scrolling past a banner does not trigger OnPressCallback.
 */
using UnityEngine;
using System;
using Landetix.Model.City.CityBanner;
using Landetix.GameComponent.Common;

using Object = UnityEngine.Object;

namespace Landetix.GameComponent.Hud.CityBanner {
	/// <summary>
	/// City上のバナーボタン
	/// </summary>
	public class CityBannerButtonController : GameBehaviour {
		
		#region Configuration Fields
		[SerializeField] UITexture bannerTexture;
		#endregion

		#region Public Properties
		/// <summary>
		/// CityBanner情報
		/// </summary>
		public CityBannerModel CityBannerModel {
			get {
				return cityBannerModel;
			}
		}
		#endregion

		#region Public Event
		/// <summary>
		/// Both callbacks default to empty handlers; callers replace them.
		/// </summary>
		public Action<CityBannerButtonController> OnPressCallback = (a) => { };
		public Action<CityBannerButtonController> OnDragCallback = (a) => { };
		#endregion

		#region Private Field
		CityBannerModel cityBannerModel;
		bool isTap;
		#endregion

		#region Public Method
		/// <summary>
		/// CityBanner情報を元にボタンを初期化します
		/// </summary>
		/// <param name="cityBannerModel">CiyBannerModel</param>
		public void Initialize(CityBannerModel cityBannerModel) {
			this.cityBannerModel = cityBannerModel;

			var imgName = this.cityBannerModel.ImagePath;

			bannerTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(imgName);
			bannerTexture.mainTexture.wrapMode = TextureWrapMode.Clamp;		//　画像の端で伸ばす美しくない表示の防止
			bannerTexture.mainTexture.filterMode = FilterMode.Bilinear;		// 画像をなめらかに。
		}

		/// <summary>
		/// A tap needs press-down then release with no OnDrag in between. Only then does release
		/// play "PressButton" and invoke OnPressCallback with this button.
		/// </summary>
		public void OnPress(bool isDown) {
			if (isDown) {
				isTap = true;
			} else if (isTap && OnPressCallback != null) {
				GetComponent<Animation>().Play("PressButton");
				OnPressCallback(this);
			}
		}

		public void OnDrag() {
			isTap = false;
			if (OnDragCallback != null) {
				OnDragCallback(this);
			}
		}
		#endregion
	}
}
