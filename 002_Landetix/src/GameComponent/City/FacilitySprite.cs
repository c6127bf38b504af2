/*
 * Loads a facility's diffuse sprite, mask texture and normal texture from the resource cache,
 * using a path built from the facility id and index, and puts them on this SpriteRenderer and its
 * material. Outside play mode nothing changes.
 */
using UnityEngine;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.City
{
	public class FacilitySprite : GameBehaviour
	{
		public static readonly string FacilitySpriteLayerName = "FacilitySprite";
		public static readonly string CastleSpriteLayerName = "CastleSprite";
		public void SetSprite(int facilityID, int index)
		{
			string texPath = CityUITools.GetTexturePath(facilityID, index, "");


			string maskTex = "_MaskTex";
			string bumpMap = "_BumpMap";
			SpriteRenderer facilitySprite = gameObject.GetComponent<SpriteRenderer>();

			if (Application.isPlaying)
			{
				// The sprite sub-asset name uses the 1-based index, e.g. facility 12 at index 0
				// reads "12_1_diffuse" inside the diffuse sheet.
				facilitySprite.sprite = CachedResourceManager.Instance.ResourceCache.GetResource<Sprite>(texPath + "_diffuse.png/" + facilityID + "_" + (index + 1) + "_diffuse");
				Texture maskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(texPath + "_diffuse_mask.png");
				Texture normalTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(texPath + "_normal.png");
				facilitySprite.material.SetTexture(maskTex, maskTexture);
				facilitySprite.material.SetTexture(bumpMap, normalTexture);
			}
		}
	}

}
