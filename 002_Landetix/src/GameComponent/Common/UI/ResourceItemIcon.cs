using UnityEngine;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Common.UI
{
	public class ResourceItemIcon : Landetix.GameBehaviour
	{
		const string defaultMaskSuffix = "_mask";
		const string defaultExtension = ".png";
		
		[SerializeField]
		private UITexture thumbnailTexture;
		[SerializeField]
		private UISprite spriteTexture;
		[SerializeField]
		private GameObject amountObject;
		[SerializeField]
		private UILabel amountLabel;
		
		///////////////////////////////////////////////////////////////
		// Unity function
		///////////////////////////////////////////////////////////////
		void Start ()
		{
		}
		
		///////////////////////////////////////////////////////////////
		// public function
		///////////////////////////////////////////////////////////////
		public void Initialize(IItem itemModel)
		{
			this.itemModel = itemModel;
			SetInitialize();
		}
		
		public void Hide ()
		{
			GetComponentInChildren<Animation>().Play("Hide");
		}
		
		public void Open ()
		{
			GetComponentInChildren<Animation>().Play("Open");
		}
		
		public void SetDepth(int depth)
		{
		}

		public void SetAmount(uint count)
		{
			// The amount holder is switched on only here, so icons without a SetAmount call show
			// no count.
			amountObject.SetActive(true);
			amountLabel.text = count.ToString();
		}

		public void SetScale (float scale)
		{
			transform.localScale = new Vector3(scale, scale, 1.0f);
		}
		
		///////////////////////////////////////////////////////////////
		// field
		///////////////////////////////////////////////////////////////
		private IItem itemModel;
		
		///////////////////////////////////////////////////////////////
		// private function
		///////////////////////////////////////////////////////////////
		void SetInitialize()
		{
			// The texture path is always used here, and the sprite alternative is hidden.
			thumbnailTexture.gameObject.SetActive(true);
			spriteTexture.gameObject.SetActive(false);
			this.thumbnailTexture.material = ReplaceMaterial(this.thumbnailTexture.material, itemModel.ThumbnailImagePath);
		}
		
		Material ReplaceMaterial(Material mat, string thumbnailPath)
		{
			// The material is copied so other icons sharing it keep their textures.
			Material tmpMat = new Material(mat);
			if(tmpMat != null)
			{
				// ファイル名部分の抜き出し
				int dotIndex = thumbnailPath.LastIndexOf(".");
				// A path without a dot gets ".png" and keeps the whole path as the base name.
				string extension    = (dotIndex >= 0) ? thumbnailPath.Substring(dotIndex, thumbnailPath.Length - dotIndex) : defaultExtension;
				string orgBaseName 	= (dotIndex >= 0) ? thumbnailPath.Substring(0, dotIndex) : thumbnailPath;
				string baseName  	= orgBaseName + extension;
				
				Texture2D tex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(baseName);
				
				string maskName  = orgBaseName + defaultMaskSuffix + extension;
				Texture2D maskTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskName);
				
				// The mask must sit beside the image as "<base>_mask<ext>". If either is missing,
				// the copy keeps the old textures.
				if(tex != null && maskTex != null) 
				{
					tmpMat.SetTexture("_MainTex", tex);
					tmpMat.SetTexture("_MaskTex", maskTex);
				}
				else
				{
					Debug.LogError("failed to load assetbundle textue : " + baseName);
				}
			}
			
			return tmpMat;
		}
	}
}
