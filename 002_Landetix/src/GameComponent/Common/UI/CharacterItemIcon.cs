/*
 * Shows an inventory item as a character thumbnail with an attribute sprite and a row of rarity
 * stars. Initialize stores the item and rebuilds everything in order: first the character model,
 * then the attribute sprite, then a new masked thumbnail material, and last the stars, which read
 * that model. Awake records the attribute sprite's starting anchor offsets, and SyncAttributeScale
 * later multiplies them by the frame's scale. SetScale on its own resizes only the frame.
 */
using UnityEngine;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// キャラクターのアイテムアイコン
	/// </summary>
	public class CharacterItemIcon : Landetix.GameBehaviour
	{
		[SerializeField]
		private GameObject frameObject;
		[SerializeField]
		private UISprite frameSprite;
		[SerializeField]
		private UISprite backSprite;
		[SerializeField]
		private UITexture thumbnailTexture;
		[SerializeField]
		private UISprite attrSprite;
		[SerializeField]
		private GameObject rarityStarGrid;
		[SerializeField]
		private GameObject rarityStarPrefab;

		[SerializeField]
		private bool enableAttr = true;
		[SerializeField]
		private bool enableRarityStar = true;
		[SerializeField]
		private float starWidth = 16;


		/// <summary>
		/// Attribute sprite names, indexed by AttributeID minus 2 in GetAttrName, so AttributeID 2
		/// selects "icon_spear_s" and 7 selects "icon_money_s".
		/// </summary>
		private string[] kindIconName = {
			"icon_spear_s",
			"icon_horse_s",
			"icon_bow_s",
			"icon_gun_s",
			"icon_enhance_s",
			"icon_money_s",
		};
		
		public enum FrameMode
		{
			Default = 1,
			Wood = 2,
		}
		
		///////////////////////////////////////////////////////////////
		// public property
		///////////////////////////////////////////////////////////////
		public bool EnableAttribute{
			get{ return enableAttr; }
			set { enableAttr = value; }
		}

		public bool EnableRarityStar{
			get{ return enableRarityStar; }
			set { enableRarityStar = value; }
		}

		///////////////////////////////////////////////////////////////
		// Unity function
		///////////////////////////////////////////////////////////////
		void Awake()
		{
			// attrアイコンの位置(anchor)情報を記録しておく
			var sprite = attrSprite.GetComponent<UIWidget>();
			// Stores the unscaled left (x) and bottom (y) offsets. SyncAttributeScale always
			// scales these base values, so repeated calls do not compound.
			defaultAttrSpriteAnchorBottomLeftAbsolute = new Vector3(sprite.leftAnchor.absolute, sprite.bottomAnchor.absolute);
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
			GetComponent<Animation>().Play("Hide");
		}
		
		public void Open ()
		{
			GetComponent<Animation>().Play("Open");
		}

		public void SetDepth(int depth)
		{
			// do nothing.
		}

		public void SetScale (float scale)
		{
			frameObject.transform.localScale = new Vector3(scale, scale, 1.0f);
		}

		public void SyncAttributeScale ()
		{
			var scale = frameObject.transform.localScale;

			// The attribute sprite takes the frame's scale and its offsets are scaled to match.
			// For example, a base left offset of -10 at scale 0.5 becomes -5, measured from the
			// anchor target's right and top edges.
			attrSprite.transform.localScale = scale;

			var sprite = attrSprite.GetComponent<UIWidget>();
			sprite.leftAnchor.Set(1.0f, defaultAttrSpriteAnchorBottomLeftAbsolute.x * scale.x);
			sprite.bottomAnchor.Set(1.0f, defaultAttrSpriteAnchorBottomLeftAbsolute.y * scale.y);

			sprite.UpdateAnchors();
		}

		public void SetFrameMode(FrameMode frameMode)
		{
			// Wood picks the wooden sprites, and every other value, Default included, picks the
			// selection-frame sprites. Sprites that are not assigned are skipped.
			switch (frameMode)
			{
			case FrameMode.Wood:
				if (frameSprite != null) frameSprite.spriteName = "CharacterFrame";
				if (backSprite != null) backSprite.spriteName = "CharacterFrameBG";
				break;
			default:
				if (frameSprite != null) frameSprite.spriteName = "frame_character_thumb_select";
				if (backSprite != null) backSprite.spriteName = "frame_character_thumb_select_bg";
				break;
			}
		}

		///////////////////////////////////////////////////////////////
		// field
		///////////////////////////////////////////////////////////////
		private Landetix.Model.Character.CharacterModel characterModel;
		private Landetix.Model.Inventory.IItem itemModel;

		private Vector3 defaultAttrSpriteAnchorBottomLeftAbsolute;

		///////////////////////////////////////////////////////////////
		// private function
		///////////////////////////////////////////////////////////////
		void SetInitialize()
		{
			CreateCharacterModel();

			// The flag is read only here, so changing EnableAttribute has no visible effect until
			// Initialize runs again.
			if(enableAttr)
			{
				attrSprite.enabled = true;
				attrSprite.spriteName = GetAttrName();
			}
			else
			{
				attrSprite.enabled = false;
			}
			
			// サムネイルの設定
			this.thumbnailTexture.material = ReplaceMaterial(this.thumbnailTexture.material, itemModel.ThumbnailImagePath);

			// 星アイコン
			SetRarityStar(characterModel);
		}
		
		void CreateCharacterModel()
		{
			// Non-character items leave any previous characterModel in place; the stars ignore
			// it for such items.
			if(itemModel.ItemType == Landetix.Model.Inventory.InventoryItemType.Character
			   && (characterModel == null || characterModel.CharacterID != itemModel.ElementID))
			{
				// The model is rebuilt only for a character item when no model is cached or its
				// CharacterID differs, so the same character reuses the model.
				var characterID = itemModel.ElementID;
				// キャラクターモデルを生成.
				characterModel = new Landetix.Model.Character.CharacterBuilder().BuildByCharacterID(characterID);
			}
		}

		string GetAttrName()
		{
			if(itemModel.ItemType == Landetix.Model.Inventory.InventoryItemType.Character
			   && characterModel != null)
			{
				return kindIconName[characterModel.AttributeID - 2];
			}
			
			return string.Empty;
		}

		void SetRarityStar(Landetix.Model.Character.CharacterModel characterModel)
		{
			// A non-character item or a missing model shows no stars.
			var rarity = (itemModel.ItemType == Landetix.Model.Inventory.InventoryItemType.Character
			              && characterModel != null) ? (int)characterModel.Rarity : 0;
			
			// Old stars are cleared on every call, even when stars are disabled, so
			// re-initializing never stacks them. Destroy is deferred to the end of the frame, so
			// the loop still visits every child.
			if (rarityStarGrid.transform.childCount != 0)
			{
				foreach (Transform star in rarityStarGrid.transform)
				{
					Destroy(star.gameObject);
				}
			}

			if (enableRarityStar)
			{
				// Stars sit three depth steps above the thumbnail so they draw over it.
				int depth = this.thumbnailTexture.depth +3;
						
				for (int i=0; i < rarity; i++)
				{					
					GameObject child = NGUITools.AddChild(rarityStarGrid, rarityStarPrefab);
					UIWidget widget = child.GetComponent<UIWidget>();
					widget.depth = depth;
					// Stars start three widths left of the grid origin and step right by one width
					// each. With width 16 and rarity 4 they land at x = -48, -32, -16 and 0.
					float pos = - 3 * starWidth;
					child.transform.localPosition = new Vector3(pos + i * starWidth, 0, 0);
				}
			}
		}
		
		Material ReplaceMaterial(Material mat, string thumbnailPath)
		{
			// Each call builds a fresh material from the named masked shader and hands it, with
			// the path, to UIMisc.SetThumbnailTextures, whose result becomes the thumbnail
			// material.
			return UIMisc.SetThumbnailTextures(new Material(Shader.Find("Custom/Unlit/Transparent Colored With Mask")), thumbnailPath);
		}
	}
}
