/*
 * Switches a UITexture between its own shader and a grayscale shader found by name, setting the
 * material's scale and grayscale factors before switching to grayscale.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI {
	public class UITextureGrayScaleComponent : GameBehaviour, IGrayScaleComponent {

		private Shader defaultShader;
		private Shader grayScaleShader;

		public void Apply (float scaleFactor = 1.0f, float grayScaleFactor = 0.0f)
		{
			this.GetComponent<UITexture> ().material.SetFloat ("_SacaleFactor", scaleFactor);
			this.GetComponent<UITexture> ().material.SetFloat ("_GrayScaleFactor", grayScaleFactor);
			this.GetComponent<UITexture> ().shader = grayScaleShader;
		}
		
		public void Revert ()
		{
			this.GetComponent<UITexture> ().shader = defaultShader;
		}
		
		/// <summary>
		/// Apply and Revert rely on these cached shaders, so they work only after Awake has run.
		/// </summary>
		private void Awake ()
		{
			defaultShader = this.GetComponent<UITexture> ().shader;
			grayScaleShader = Shader.Find ("Landetix/Common/TextureGrayScale");
		}

		private void Update ()
		{
		}
	}
}
