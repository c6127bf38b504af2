using UnityEngine;
using Landetix.GameComponent.Common.ImageEffect;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// A radial blur shot of the battle camera: ShotBlur centres it on a viewport point, and its
	/// strength falls to zero over the given time, when the effect turns itself off.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class BattleRadialBlurFast : ImageEffectBase
	{
		public static readonly string _shaderID = "Landetix/Battle/Img/RadialBlurFast";

		private Vector2 center;
		private float time;
		private float elapsed;
		private float strength;
		private float width;

		public void ShotBlur(float scrPosX, float scrPosY, float time, float strength, float width)
		{
			center = new Vector2(scrPosX, scrPosY);
			this.time = time;
			this.strength = strength;
			this.width = width;
			elapsed = 0f;
			enabled = !BattleGraphicsConfig.Instance.Config.DisableRadialBlur;
		}

		protected override string GetShaderID()
		{
			return _shaderID;
		}

		private void Update()
		{
			elapsed += Time.deltaTime;
			if (elapsed >= time) {
				enabled = false;
			}
		}

		void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			AppyImageEffect(source, destination);
		}

		public override void AppyImageEffect(RenderTexture source, RenderTexture destination)
		{
			float rate = time > 0f ? Mathf.Clamp01(1f - elapsed / time) : 0f;
			_Material.SetVector("_Parameter", new Vector4(center.x, center.y, strength * rate, width));
			Graphics.Blit(source, destination, _Material, 0);
		}
	}
}
