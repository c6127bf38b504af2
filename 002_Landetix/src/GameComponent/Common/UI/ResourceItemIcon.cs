/*
 * Shows a resource item as a textured thumbnail with an amount label. Initialize stores the item,
 * shows the texture while hiding the sprite alternative, and replaces the thumbnail material with
 * a copy that carries the item's image path. SetAmount turns the amount object on each time it
 * writes the count, and Open and Hide play clips on the first Animation on this object or its
 * children.
 */
using UnityEngine;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Common.UI
{
	public class ResourceItemIcon : Landetix.GameBehaviour
	{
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
			// Initialize always switches to the texture view, so any sprite shown before is hidden
			// again.
			thumbnailTexture.gameObject.SetActive(true);
			spriteTexture.gameObject.SetActive(false);
			this.thumbnailTexture.material = ReplaceMaterial(this.thumbnailTexture.material, itemModel.ThumbnailImagePath);
		}
		
		Material ReplaceMaterial(Material mat, string thumbnailPath)
		{
			// The copy keeps the texture change off the material assigned in the inspector.
			return UIMisc.SetThumbnailTextures(new Material(mat), thumbnailPath);
		}
	}
}
