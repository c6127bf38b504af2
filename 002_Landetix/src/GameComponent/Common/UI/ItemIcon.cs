/*
 * Acts as a single front for four kinds of item icon and shows only the child that matches the
 * item's inventory type. Initialize hides every child, lets GetItemType choose one, and
 * initializes only that child, making it visible at once only for ShowType.Opend. Open later
 * reveals and animates the same choice. Scaling goes to every child, and touch callbacks are
 * re-raised as events that carry this icon. The trophy child is optional and is checked for null
 * wherever it is used.
 */
using UnityEngine;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// ExecuteInEditMode makes Awake run inside the editor too, so the name label is hidden while
	/// editing as well.
	/// </summary>
	[ExecuteInEditMode]
	public class ItemIcon : Landetix.GameBehaviour
	{
		[SerializeField]
		private ResourceItemIcon resourceIcon;
		[SerializeField]
		private EvolutionMaterialItemIcon evoIcon;
		[SerializeField]
		private CharacterItemIcon charaIcon;
		[SerializeField]
		private TrophyItemIcon trophyIcon;
		[SerializeField]
		private UILabel nameLabel;
		
		[SerializeField]
		private ScaleType scaleType;
		
		public enum ScaleType
		{
			Size116,
			Size100,
			Size90,
			Size64,
		}
		
		public enum ShowType
		{
			Hided,
			Opend,
		}
		
		public enum ItemType
		{
			Resource,
			EvolutionMaterial,
			Character,
			Trophy,
		}
		
		///////////////////////////////////////////////////////////////
		// public event
		///////////////////////////////////////////////////////////////
		public event System.Action Initialized = delegate {};
		/// <summary>
		/// Every event starts with an empty handler, so the On methods can invoke them with no
		/// subscribers and no null check.
		/// </summary>
		public event System.Action<ItemIcon,bool> Press = delegate(ItemIcon itemIcon, bool isDown){};
		public event System.Action<ItemIcon> Tapped = delegate{};
		public event System.Action<ItemIcon> LongTapped = delegate{};
		public event System.Action<ItemIcon> BeginSwipe = delegate{};
		public event System.Action<ItemIcon, Vector2> Dragging = delegate{};
		
		///////////////////////////////////////////////////////////////
		// field
		///////////////////////////////////////////////////////////////
		private Landetix.Model.Inventory.IItem itemModel;
		/// <summary>
		/// Set by SetName. Once it is true, Open also reveals the name label and plays its Open
		/// animation.
		/// </summary>
		private bool showName;
		
		///////////////////////////////////////////////////////////////
		// public property
		///////////////////////////////////////////////////////////////
		public Landetix.Model.Inventory.IItem ItemModel{
			get { return itemModel; }
		}
		
		
		public CharacterItemIcon characterItemIcon{
			get { return charaIcon; }
		}
		
		///////////////////////////////////////////////////////////////
		// Unity function
		///////////////////////////////////////////////////////////////
		void Awake ()
		{
			nameLabel.gameObject.SetActive(false);
		}
		
		void Update ()
		{
		}
		
		///////////////////////////////////////////////////////////////
		// public function
		///////////////////////////////////////////////////////////////
		public void Initialize(IItem itemModel, ShowType showType = ShowType.Hided)
		{
			this.itemModel = itemModel;
			SetInitialize(showType);
			// Fires only after the matching child has been set up.
			Initialized();
		}
		
		public void Open ()
		{
			// Uses the same type choice as SetInitialize, so Open reveals the child that was
			// initialized. A trophy item with no trophy child assigned shows nothing.
			ItemType responseItemType = GetItemType();
			
			switch (responseItemType) {
			case ItemType.Character:
				Debug.Log("Open Chara");
				charaIcon.gameObject.SetActive(true);
				charaIcon.Open();
				break;
			case ItemType.EvolutionMaterial:
				Debug.Log("Open EVO");
				evoIcon.gameObject.SetActive(true);
				evoIcon.Open();
				break;
			case ItemType.Trophy:
				if(trophyIcon != null)
				{
					Debug.Log("Open Trophy");
					trophyIcon.gameObject.SetActive(true);
					trophyIcon.Open();
				}
				break;
			default:
				Debug.Log("Open Res");
				resourceIcon.gameObject.SetActive(true);
				resourceIcon.Open();
				break;
			}
			
			if(showName)
			{
				nameLabel.gameObject.SetActive(true);
				nameLabel.gameObject.GetComponent<Animation>().Play("Open");
			}
		}

		public void SetDepth(int depth)
		{
			// do nothing.
		}

		public void SetEnableTap(bool bTap = true)
		{
		}

		public void SetScale (ScaleType type)
		{
			scaleType = type;
			InitScale();
		}

		/// <summary>
		/// Every child gets the same scale regardless of which one is visible, so the size holds if
		/// the item type changes later.
		/// </summary>
		public void SetScale (float scale)
		{
			resourceIcon.SetScale(scale);
			evoIcon.SetScale(scale);
			charaIcon.SetScale(scale);
			
			if(trophyIcon != null)
			{
				trophyIcon.SetScale(scale);
			}
		}

		/// <summary>
		/// アイコンのdepthを一律plusさせる
		/// </summary>
		/// <param name="offset">Offset.</param>
		public void AddDepth(int offset)
		{
			// 全てのUIWidgetをチェックしplusする
			foreach (var widget in GetComponentsInChildren<UIWidget>())
			{
				// GetComponentsInChildren with its default arguments finds widgets only on active
				// objects, so children hidden at this moment keep their depth.
				widget.depth += offset;
			}
		}
		
		public void SetAmount(uint count)
		{
			// Only the resource child receives the count, whichever child is currently shown.
			resourceIcon.SetAmount(count);
		}
		
		public void SetName(string name)
		{
			// Shows the label at once and records showName so that a later Open replays the
			// label's Open animation.
			showName = true;
			nameLabel.gameObject.SetActive(true);
			nameLabel.text = name;
		}

		/////////////////////////////////////////////////////////////// エンベントメソッド
		
		public void OnTap()
		{
			Tapped.Invoke(this);
		}
		
		public void OnLongTap ()
		{
			LongTapped.Invoke(this);
		}
		
		public void OnBeginSwipe()
		{
			BeginSwipe.Invoke(this);
		}
		
		public void OnDragging(Vector2 delta)
		{
			Dragging.Invoke(this, delta);
		}

		public void OnPress(bool isDown)
		{
			Press.Invoke(this, isDown);
		}
		
		///////////////////////////////////////////////////////////////
		// private function
		///////////////////////////////////////////////////////////////
		void InitScale()
		{
			float scale = 1f;
			if(scaleType == ScaleType.Size100)
			{
				// Each scale is the target size over 116. So 100/116 ≈ 0.862, 90/116 ≈ 0.776,
				// 64/116 ≈ 0.552, and Size116 keeps 1.
				scale = 0.86206895f;
			}
			else if(scaleType == ScaleType.Size90)
			{
				scale = 0.7758621f;
			}
			else if(scaleType == ScaleType.Size64)
			{
				scale = 0.55172414f;
			}
			
			SetScale(scale);
		}

		void SetInitialize(ShowType type)
		{
			// All children are hidden first, so re-initializing with an item of another type never
			// leaves the old child visible.
			charaIcon.gameObject.SetActive(false);
			evoIcon.gameObject.SetActive(false);

			if(trophyIcon != null)
			{
				trophyIcon.gameObject.SetActive(false);
			}

			resourceIcon.gameObject.SetActive(false);
			
			ItemType responseItemType = GetItemType();
			
			switch (responseItemType) {
			case ItemType.Character:
				charaIcon.Initialize(itemModel);
				if(type == ShowType.Opend)
				{
					charaIcon.gameObject.SetActive(true);
				}
				break;
			case ItemType.EvolutionMaterial:
				evoIcon.Initialize(itemModel);
				if(type == ShowType.Opend)
				{
					evoIcon.gameObject.SetActive(true);
				}
				break;
			case ItemType.Trophy:
				if(trophyIcon != null)
				{
					trophyIcon.Initialize(itemModel);
					if(type == ShowType.Opend)
					{
						trophyIcon.gameObject.SetActive(true);
					}
				}
				break;
			default:
				resourceIcon.Initialize(itemModel);
				if(type == ShowType.Opend)
				{
					resourceIcon.gameObject.SetActive(true);
				}
				break;
			}
		}
		
		ItemType GetItemType()
		{
			if(itemModel.ItemType ==  InventoryItemType.Character)
			{
				return ItemType.Character;
			}
			else if(itemModel.ItemType ==  InventoryItemType.EvolutionMaterial ||
			        itemModel.ItemType ==  InventoryItemType.LimitBreakMaterial ||
			        itemModel.ItemType.IsGachaTicket )
			{
				// Limit-break materials and any gacha ticket type also use the evolution material
				// icon.
				return ItemType.EvolutionMaterial;
			}
			else if(itemModel.ItemType ==  InventoryItemType.Trophy )
			{
				return ItemType.Trophy;
			}
			
			// Every other type falls back to the resource icon.
			return ItemType.Resource;
		}
	}
}
