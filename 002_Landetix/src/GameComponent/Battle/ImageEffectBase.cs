using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// Base of the battle camera's image effects: while enabled it holds a material made from the
	/// shader that GetShaderID names, and turns itself off when IsForceDisable says so or the
	/// shader is missing.
	/// </summary>
	public abstract class ImageEffectBase : MonoBehaviour
	{
		private Material material;

		protected Material _Material {
			get {
				if (material == null) {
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
			if (IsForceDisable() || Shader.Find(GetShaderID()) == null) {
				enabled = false;
			}
		}

		protected virtual void OnDisable()
		{
			if (material != null) {
				DestroyImmediate(material);
				material = null;
			}
		}
	}
}
