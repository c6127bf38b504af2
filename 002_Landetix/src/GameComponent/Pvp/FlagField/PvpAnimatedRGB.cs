/*
 * Each LateUpdate, in play and edit mode, writes the RGB of mAnimatedColor into the renderer's
 * ColorPropertyName colour and keeps the material's current alpha. Play mode writes to a
 * per-renderer material copy; edit mode writes to the shared material.
 */
namespace Landetix.GameComponent.Pvp.FlagField
{
	using UnityEngine;
	[RequireComponent(typeof(UnityEngine.Renderer))]
	[ExecuteInEditMode]
	public class PvpAnimatedRGB : MonoBehaviour
	{
		[SerializeField]
		public Color mAnimatedColor = new Color(1, 1, 1, 1);

		[SerializeField]
		public string ColorPropertyName = "_MainColor";

		void LateUpdate()
		{
			var curAnimatedColor = Application.isPlaying ? GetComponent<Renderer>().material.GetColor( ColorPropertyName ) : GetComponent<Renderer>().sharedMaterial.GetColor( ColorPropertyName );
			curAnimatedColor.r = mAnimatedColor.r;
			curAnimatedColor.g = mAnimatedColor.g;
			curAnimatedColor.b = mAnimatedColor.b;

			if( Application.isPlaying )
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
