/*
 * Base for skill vfx that keeps its effect object over a unit status icon drawn by a UI camera. On
 * each LateUpdate it projects the icon to screen space through the UI camera, then maps that point
 * back into the world through the main camera.
 */
using Landetix.GameComponent.WarField.Controller.ParticleEffect;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx
{
	public abstract class SkillVfxControllerBase : ParticleEffectControllerBase, ISkillVfxController
	{
		private UnityEngine.Camera uiCamera;
		private GameObject iconContentGameObject;

		/// <summary>
		/// Running after every Update picks up icon movement from the same frame.
		/// </summary>
		protected void LateUpdate ()
		{
			FollowIcon ();
		}

		public override void Initialize ()
		{
			base.Initialize ();
		}

		private void FollowIcon ()
		{
			if (this.EffectGameObject == null) {
				return;
			}

			// The search repeats on each frame until an icon child exists, and then the result is
			// cached.
			if (this.iconContentGameObject == null) {
				var iconContentController = base.GetComponentInChildren<UnitStatusIconContentController> ();
				if (iconContentController != null) {
					this.iconContentGameObject = iconContentController.gameObject;
				}
			}

			if (this.uiCamera == null) {
				var uiRoot = base.GetComponentInParent<UIRoot> ();
				this.uiCamera = uiRoot.gameObject.GetComponentInChildren<UnityEngine.Camera> ();
			}

			if (this.iconContentGameObject != null && this.uiCamera != null) {
				// アイコンのスクリーン位置
				var screenPos = this.uiCamera.WorldToScreenPoint (this.iconContentGameObject.transform.position);
				// For ScreenToWorldPoint, z is the distance from the camera, so the effect sits
				// one unit in front of the main camera.
				screenPos.z = 1f;

				// ワールド座標に変換
				var worldPos = UnityEngine.Camera.main.ScreenToWorldPoint (screenPos);

				this.EffectGameObject.transform.position = worldPos;
			}
		}
	}
}
