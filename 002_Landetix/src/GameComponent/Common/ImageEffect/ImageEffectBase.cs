using UnityEngine;

namespace Landetix.GameComponent.Common.ImageEffect
{
	/// <summary>
	/// The base of a camera's image effect: while enabled it holds a material made from the shader
	/// that GetShaderID names, and it turns itself off when image effects are disabled on the
	/// device or the subclass forces it off.
	/// </summary>
	public abstract class ImageEffectBase : GameBehaviour
	{
		private Material material;

		protected Material _Material
		{
			get
			{
				if (material == null)
				{
					material = new Material(Shader.Find(GetShaderID()));
				}
				return material;
			}
		}

		protected abstract string GetShaderID();

		protected virtual bool IsForceDisable()
		{
			return false;
		}

		public abstract void AppyImageEffect(RenderTexture source, RenderTexture destination);

		protected virtual void OnEnable()
		{
			if (ImageEffectSetting.IsDisableImageEffect() || IsForceDisable())
			{
				enabled = false;
			}
		}

		protected virtual void OnDisable()
		{
			if (material != null)
			{
				Object.DestroyImmediate(material);
				material = null;
			}
		}
	}
}
