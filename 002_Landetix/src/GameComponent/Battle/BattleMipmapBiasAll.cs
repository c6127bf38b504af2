/*
 * Pushes one mip-map bias onto the main texture of each child renderer's shared material, at Start
 * and whenever UpdateMipmapBias is called, in edit mode too.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	[ExecuteInEditMode]
	public class BattleMipmapBiasAll : MonoBehaviour
	{
		[SerializeField]
		private float mipMapBias = -2.0f;
		
		public float MipMapBias {
			get { return mipMapBias; }
		}
		
		void Start ()
		{
			UpdateMipmapBias();
		}
		
		public void UpdateMipmapBias()
		{
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			if( renderers != null )
			{
				foreach( Renderer renderer in renderers )
				{
					if( renderer.sharedMaterial != null && renderer.sharedMaterial.mainTexture != null ) {
						// This sets the bias on the texture itself, so every material using that
						// texture is affected.
						renderer.sharedMaterial.mainTexture.mipMapBias = mipMapBias;
					}
				}
			}
		}
	}
}
