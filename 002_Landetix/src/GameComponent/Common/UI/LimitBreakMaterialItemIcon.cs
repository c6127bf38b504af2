/*
 * Shows a limit-break material as a thumbnail with a rarity-based frame, built the same way as the
 * other material icons. Initialize stores the item, swaps in a copy of the thumbnail material that
 * carries the item's image path, and picks the frame. Open and Hide drive the first Animation on
 * this object or its children.
 */
using UnityEngine;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// 限界突破アイテム用のアイコン
	/// </summary>
	public class LimitBreakMaterialItemIcon : Landetix.GameBehaviour
	{
		[SerializeField]
		private UITexture thumbnailTexture;
		[SerializeField]
		private UISprite backSprite;
		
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
			// do nothing.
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
			// サムネイルの設定
			this.thumbnailTexture.material = ReplaceMaterial(this.thumbnailTexture.material, itemModel.ThumbnailImagePath);

			// 背景スプライトの設定
			backSprite.spriteName = GetBackSpriteName();
		}
		
		string GetBackSpriteName()
		{
			var rarity = itemModel.Rarity;
			// Rarity 2 or below uses copper, 3 uses silver and 4 uses gold. Anything from 5 upward
			// falls through to rainbow.
			if (rarity <= 2)
				return "item_frame_copper";
			if (rarity == 3)
				return "item_frame_silver";
			if (rarity == 4)
				return "item_frame_gold";
			return "item_frame_rainbow";
		}
		
		Material ReplaceMaterial(Material mat, string thumbnailPath)
		{
			// Passing a copy keeps the texture setup off the material that was assigned in the
			// inspector.
			return UIMisc.SetThumbnailTextures(new Material(mat), thumbnailPath);
		}
	}
}
