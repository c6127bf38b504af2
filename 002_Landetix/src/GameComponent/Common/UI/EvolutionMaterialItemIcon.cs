/*
 * Shows an evolution material as a thumbnail over a background frame chosen by the item's rarity.
 * Initialize stores the item, gives the thumbnail a copy of its current material with the item's
 * image path applied, and sets the frame sprite. Open and Hide play clips on the first Animation
 * found on this object or its children.
 */
using UnityEngine;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// 進化アイテムのアイテムアイコン
	/// </summary>
	public class EvolutionMaterialItemIcon : Landetix.GameBehaviour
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
			// Rarity picks the frame: 2 or below gives copper, 3 gives silver, 4 gives gold, and
			// anything higher, such as 5, gives rainbow.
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
			// The material is copied before being passed on, so the texture setup lands on the
			// copy and not on the material assigned in the inspector.
			return UIMisc.SetThumbnailTextures(new Material(mat), thumbnailPath);
		}
	}
}
