// PvpAnimatedColor.cs
// @see NGUI/Examples/AnimatedColor.cs(NGUI v3.0.6)
namespace Landetix.GameComponent.Pvp.FlagField
{
	using UnityEngine;
	[RequireComponent(typeof(UnityEngine.Renderer))]
	[ExecuteInEditMode]
	public class PvpAnimatedColor : MonoBehaviour
	{
		/// <summary>
		/// Each LateUpdate copies the channels chosen by isApplyRGB and isApplyAlpha from this
		/// colour into the ColorPropertyName property. Running in LateUpdate lets it apply values
		/// an animation wrote to this field in the same frame.
		/// </summary>
		[SerializeField]
		public Color mAnimatedColor = new Color(1, 1, 1, 1);

		[SerializeField]
		public string ColorPropertyName = "_MainColor";

		[SerializeField]
		public bool isApplyRGB = true;

		[SerializeField]
		public bool isApplyAlpha = true;

		void LateUpdate()
		{
			// In play mode Renderer.material gives a per-renderer copy. In edit mode the shared
			// material is read and written, so editor changes reach every renderer using it.
			var curAnimatedColor = Application.isPlaying ? GetComponent<Renderer>().material.GetColor( ColorPropertyName ) : GetComponent<Renderer>().sharedMaterial.GetColor( ColorPropertyName );

			if(isApplyRGB)
			{
				curAnimatedColor.r = mAnimatedColor.r;
				curAnimatedColor.g = mAnimatedColor.g;
				curAnimatedColor.b = mAnimatedColor.b;
			}
			if(isApplyAlpha)
			{
				curAnimatedColor.a = mAnimatedColor.a;
			}
			if (Application.isPlaying)
			{
				GetComponent<Renderer>().material.SetColor( ColorPropertyName, curAnimatedColor );
			}
			else
			{
				GetComponent<Renderer>().sharedMaterial.SetColor( ColorPropertyName, curAnimatedColor );
			}
		}
	}
}
