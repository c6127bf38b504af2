/*
 * At Start, in edit mode too, sets mipMapBias on the main texture of each active child renderer's
 * shared material. The texture asset itself changes, so every use of that texture gets the bias,
 * and a negative value such as -2 favours sharper mip levels.
 */
namespace Landetix.GameComponent.Pvp.FlagField
{
	using UnityEngine;
	[ExecuteInEditMode]
	public class PvpMipmapBiasAll : MonoBehaviour
	{
		[SerializeField]
		private float mipMapBias = -2f;

		public float MipMapBias { get { return mipMapBias; } }

		private void Start()
		{
			UpdateMipmapBias();
		}

		public void UpdateMipmapBias()
		{
			var rendererList = this.GetComponentsInChildren<Renderer>();
			if(rendererList != null)
			{
				foreach(var render in rendererList)
				{
					if(render.sharedMaterial != null && render.sharedMaterial.mainTexture != null)
					{
						render.sharedMaterial.mainTexture.mipMapBias = mipMapBias;
					}
				}
			}
		}
	}
}
