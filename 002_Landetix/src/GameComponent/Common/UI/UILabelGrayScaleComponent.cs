/*
 * Switches a label between its original shader and the gray-scale font shader. Awake records the
 * original shader and clones the label's material, so changes stay off the shared original. Apply
 * sets the gray-scale shader and its two floats; Revert restores only the shader. Awake must run
 * before either call.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// アタッチするとグレースケールマテリアルを適用できます。
	/// </summary>
	[RequireComponent(typeof(UILabel))]
	public class UILabelGrayScaleComponent : GameBehaviour, IGrayScaleComponent
	{
		Shader defaultShader;
		Shader grayScaleShader;
		Material material;
		
		/// <summary>
		/// With the defaults, scaleFactor is 1 and grayScaleFactor is 0.
		/// </summary>
		public void Apply(float scaleFactor = 1.0f, float grayScaleFactor = 0.0f)
		{
			material.shader = grayScaleShader;
			// These property names must match those of the "Landetix/Common/GrayScaleFont" shader.
			material.SetFloat("_SacaleFactor", scaleFactor);
			material.SetFloat("_GrayScaleFactor", grayScaleFactor);
			GetComponent<UILabel>().material = material;
		}

		public void Revert()
		{
			material.shader = defaultShader;
			GetComponent<UILabel>().material = material;
		}

		void Awake()
		{
			defaultShader = GetComponent<UILabel>().material.shader;
			grayScaleShader = Shader.Find("Landetix/Common/GrayScaleFont");
			var originalMaterial = GetComponent<UILabel>().material;
			material = (Material)Instantiate(originalMaterial);
		}

		void Update()
		{
			
		}
	}
}
