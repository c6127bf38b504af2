/*
 * Shows a trophy as a masked thumbnail over a wooden frame. Both Initialize overloads set the
 * trophy data, one of them building it from the item's ElementID, and then call Setup. Setup hides
 * the texture and frame when the data is null, and otherwise enables them and builds the material.
 * That material combines a main texture and a mask texture, both fetched from the shared resource
 * cache by the paths the data provides.
 */
using UnityEngine;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Common.UI
{
	public class TrophyItemIcon : Landetix.GameBehaviour
	{
		[SerializeField]
		private UITexture thumbnailTexture;

		/// <summary>
		/// Optional template. When it is not assigned, the thumbnail's current material is copied
		/// instead.
		/// </summary>
		[SerializeField]
		private Material thumbnailMaterial;
		
		[SerializeField]
		private UISprite backSprite;

		private ITrophyItemData itemData;

		///////////////////////////////////////////////////////////////
		// public function
		///////////////////////////////////////////////////////////////
		public void Initialize (IItem itemModel)
		{
			itemData = new TrophyItemData(itemModel.ElementID);
			Setup ();
		}

		public void Initialize (ITrophyItemData trophyItemData)
		{
			itemData = trophyItemData;
			Setup ();
		}
		
		public void Hide ()
		{
			throw new System.Exception("Not implemented.");
		}
		
		public void Open ()
		{
			GetComponentInChildren<Animation>().Play("Open");
		}

		public void SetScale (float scale)
		{
			transform.localScale = new Vector3(scale, scale, 1.0f);
		}

		private void Setup ()
		{
			if (itemData == null)
			{
				// 空アイテムにする。
				SetupEmpty ();
				return;
			}
			thumbnailTexture.enabled = true;
			// The color is reset to white in both setups so that no earlier tint carries over.
			thumbnailTexture.color = Color.white;
			ReplaceMaterial ();
			
			if (backSprite != null)
			{
				backSprite.enabled = true;
				backSprite.spriteName = GetBackSpriteName ();
			}
		}

		/// <summary>
		/// 空アイテムに差し替える。
		/// </summary>
		private void SetupEmpty ()
		{
			thumbnailTexture.enabled = false;
			thumbnailTexture.color = Color.white;
			if (backSprite != null)
			{
				backSprite.enabled = false;
			}
		}
		
		// !!!!!!!!!!!サブウェポン進化素材用(木製)を使う想定になっておりますので注意!!!!!!!!!!!
		string GetBackSpriteName ()
		{
			// サブウェポン進化素材専用ボード(木製)
			return "item_frame_wood";
		}

		///////////////////////////////////////////////////////////////
		// private function
		///////////////////////////////////////////////////////////////
		private void ReplaceMaterial ()
		{
			Material tmpMat = (thumbnailMaterial == null) ? thumbnailTexture.material : thumbnailMaterial;
			if (tmpMat == null)
			{
				Debug.LogWarning("Material not specified.");
				return;
			}

			var thumbnailPath = itemData.ThumbnailImagePath;
			var thumbnailMaskPath = itemData.ThumbnailImageMaskPath;

			// Textures are set on a new copy, so the template shared with other icons is left
			// unchanged.
			var targetMat = new Material(tmpMat);

			var tex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(thumbnailPath);
			var maskTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(thumbnailMaskPath);			
			// Both textures must load. If either is missing, the main texture is cleared, each
			// missing path is logged, and the copy is still assigned without the textures.
			if (tex != null && maskTex != null) 
			{
				targetMat.SetTexture("_MainTex", tex);
				targetMat.SetTexture("_MaskTex", maskTex);
			} 
			else 
			{
				thumbnailTexture.mainTexture = null;
				if (tex == null)
				{
					Debug.LogError("Texture not exists: " + thumbnailPath);
				}
				if (maskTex == null)
				{
					Debug.LogError("Texture not exists: " + thumbnailMaskPath);
				}
			}
			thumbnailTexture.material = targetMat;
		}
	}
}
