/*
 * Shows a character's status-effect and buff icons as a stack of NGUI sprites on a UIGrid, with
 * one icon per AbnormalStateID or BufID. Each icon is spawned from a prefab, and its sprite name
 * is looked up in one of two tables set in the inspector. Live icons are kept in the icons list,
 * and the grid's custom sort follows that list's order, so the list alone decides the layout. When
 * open, icons overlap at 65% of a reference sprite's height; when closed they overlap at 15%, and
 * Update moves the front icon to the back every three seconds. Initialize installs the grid sizing
 * and sort callback, and every add or remove repositions the grid and restarts the rotation timer.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class BattleStatusPartsAbnormalIcons : GameBehaviour
	{
		/// <summary>
		/// Inspector row that maps one abnormal state to an atlas sprite name; GetAbnormalIconName
		/// takes the first row whose stateID matches.
		/// </summary>
		[Serializable]
		private class AbnormalIconName
		{
			public AbnormalStateID stateID = AbnormalStateID.Palalysis;
			
			public string spriteName;
		}
		
		[Serializable]
		private class BufIconName
		{
			public BufID bufID = BufID.giveDamageUp;
			
			public string spriteName;
		}
		
		/// <summary>
		/// Tells which ID field on an IconInstance is meaningful; lookups match on both the type
		/// and the ID, so an abnormal state and a buff with the same numeric value never match each
		/// other.
		/// </summary>
		private enum IconType
		{
			AbnormalState = 1,
			Buf = 2
		}
		
		/// <summary>
		/// One live icon: its sprite, what it stands for, and the depth the prefab gave it, which
		/// PushForwardIconArrangment counts down from when it restacks the icons.
		/// </summary>
		private class IconInstance
		{
			public UISprite sprite;
			
			public BattleStatusPartsAbnormalIcons.IconType iconType;
			
			public int baseDepth;
			
			public AbnormalStateID abnormalStateID;
			
			public BufID bufID;
		}
		
		[SerializeField]
		private UIGrid grid;
		
		[SerializeField]
		private UISprite prefab;
		
		[SerializeField]
		private List<BattleStatusPartsAbnormalIcons.AbnormalIconName> abnormalIconNames = new List<BattleStatusPartsAbnormalIcons.AbnormalIconName>();
		
		[SerializeField]
		private List<BattleStatusPartsAbnormalIcons.BufIconName> bufIconNames = new List<BattleStatusPartsAbnormalIcons.BufIconName>();
		
		/// <summary>
		/// Display order of the live icons; index 0 is the newest or front icon, and the grid sort
		/// reads positions from this list.
		/// </summary>
		private List<BattleStatusPartsAbnormalIcons.IconInstance> icons = new List<BattleStatusPartsAbnormalIcons.IconInstance>();
		
		/// <summary>
		/// Open spreads the icons out; closed packs them tighter and turns on the timed rotation in
		/// Update.
		/// </summary>
		private bool isOpen = true;
		
		/// <summary>
		/// Seconds left until the next rotation; every add, remove and rotation resets it to the
		/// interval, so any change delays the next shift.
		/// </summary>
		private float restIconsArrangmentTime;
		
		/// <summary>
		/// Cell height as a share of the reference sprite's height; both values are below 1, so the
		/// icons overlap vertically.
		/// </summary>
		private const float OverrapHeightWeightOpened = 0.65f;
		
		private const float OverrapHeightWeightClosed = 0.15f;
		
		private bool isPivotTop;
		
		private const float PushFowardIconsArrangmentInterval = 3f;
		
		/// <summary>
		/// Logs an error and returns null when no row matches, which makes AddBufIcon return
		/// without creating anything.
		/// </summary>
		private string GetBufIconName(BufID bufID)
		{
			BattleStatusPartsAbnormalIcons.BufIconName bufIconName = this.bufIconNames.Find((BattleStatusPartsAbnormalIcons.BufIconName x) => x.bufID == bufID);
			if (bufIconName == null)
			{
				global::Debug.LogError(string.Format("failed to find buf icon name. BufID [{0}]", bufID));
				return null;
			}
			return bufIconName.spriteName;
		}
		
		private string GetAbnormalIconName(AbnormalStateID stateID)
		{
			BattleStatusPartsAbnormalIcons.AbnormalIconName abnormalIconName = this.abnormalIconNames.Find((BattleStatusPartsAbnormalIcons.AbnormalIconName x) => x.stateID == stateID);
			if (abnormalIconName == null)
			{
				global::Debug.LogError(string.Format("failed to find abnormal icon name. stateID [{0}]", stateID));
				return null;
			}
			return abnormalIconName.spriteName;
		}
		
		// 新しいスプライトを作成します
		private UISprite CreateSprite(string spriteName)
		{
			GameObject go = NGUITools.AddChild(base.gameObject, this.prefab.gameObject);
			UISprite iconSprite = go.GetComponent<UISprite>();
			iconSprite.spriteName = spriteName;
			UISpriteData sprite = iconSprite.atlas.GetSprite(spriteName);
			if (sprite != null)
			{
				iconSprite.width = sprite.width;
				iconSprite.height = sprite.height;
			}
			return iconSprite;
		}
		
		public bool IsOpen
		{
			get
			{
				return this.isOpen;
			}
			set
			{
				// Returning early on an equal value avoids a needless grid reset and reposition.
				if (this.isOpen == value)
				{
					return;
				}
				this.isOpen = value;
				this.ResetGridSetting();
			}
		}
		
		public bool IsPivotTop
		{
			get
			{
				return this.isPivotTop;
			}
			set
			{
				if (this.isPivotTop == value)
				{
					return;
				}
				this.grid.pivot = ((!value) ? UIWidget.Pivot.Bottom : UIWidget.Pivot.Top);
				this.isPivotTop = value;
			}
		}
		
		public bool DoseExistAnormalIcon(AbnormalStateID stateID)
		{
			BattleStatusPartsAbnormalIcons.IconInstance iconInstance = this.icons.Find((BattleStatusPartsAbnormalIcons.IconInstance x) => x.iconType == BattleStatusPartsAbnormalIcons.IconType.AbnormalState && x.abnormalStateID == stateID);
			return iconInstance != null;
		}
		
		/// <summary>
		/// Does nothing when the state has no sprite name or already has an icon, so repeated calls
		/// for the same state still leave a single icon.
		/// </summary>
		public void AddAbnormalIcon(AbnormalStateID stateID)
		{
			string abnormalIconName = this.GetAbnormalIconName(stateID);
			if (string.IsNullOrEmpty(abnormalIconName))
			{
				return;
			}
			if (this.DoseExistAnormalIcon(stateID))
			{
				return;
			}
			this.CreateIconInstance(abnormalIconName, BattleStatusPartsAbnormalIcons.IconType.AbnormalState, stateID, BufID.none);
		}
		
		/// <summary>
		/// Builds the icon, stacks its depth above the existing icons and puts it at the front of
		/// the list. For example, a prefab depth of 10 with two icons already shown gives the new
		/// sprite depth 12, while baseDepth keeps 10.
		/// </summary>
		private void CreateIconInstance(string spriteName, BattleStatusPartsAbnormalIcons.IconType iconType, AbnormalStateID abnormalStateID, BufID bufID)
		{
			UISprite uisprite = this.CreateSprite(spriteName);
			if (uisprite == null)
			{
				global::Debug.LogError(string.Format("failed to create new sprite name[{0}]", spriteName));
				return;
			}
			BattleStatusPartsAbnormalIcons.IconInstance iconInstance = new BattleStatusPartsAbnormalIcons.IconInstance();
			iconInstance.abnormalStateID = abnormalStateID;
			iconInstance.bufID = bufID;
			iconInstance.iconType = iconType;
			iconInstance.sprite = uisprite;
			iconInstance.baseDepth = uisprite.depth;
			uisprite.depth += this.icons.Count;
			if (this.icons.Count > 0)
			{
				// Starting the new sprite where the last listed icon sits lets the grid's smooth
				// animation slide it from there into its slot.
				BattleStatusPartsAbnormalIcons.IconInstance lastIconInstance = this.icons[this.icons.Count - 1];
				uisprite.transform.position = lastIconInstance.sprite.transform.position;
			}
			// The icon must be in the list before Reposition, because the custom sort looks each
			// transform up here and gets -1 for an unknown one.
			this.icons.Insert(0, iconInstance);
			uisprite.transform.parent = this.grid.transform;
			this.grid.AddChild(uisprite.transform);
			this.grid.Reposition();
			this.restIconsArrangmentTime = PushFowardIconsArrangmentInterval;
		}
		
		public void RemoveAbnormalIcon(AbnormalStateID stateID)
		{
			BattleStatusPartsAbnormalIcons.IconInstance iconInstance = this.icons.Find((BattleStatusPartsAbnormalIcons.IconInstance x) => x.iconType == BattleStatusPartsAbnormalIcons.IconType.AbnormalState && x.abnormalStateID == stateID);
			if (iconInstance != null)
			{
				this.RemoveInst(iconInstance);
			}
		}
		
		/// <summary>
		/// Walks every enum value rather than the list, so every abnormal-state icon is removed
		/// while buff icons stay.
		/// </summary>
		public void RemoveAbnormalIconAll()
		{
			foreach (object stateIdValue in Enum.GetValues(typeof(AbnormalStateID)))
			{
				AbnormalStateID stateID = (AbnormalStateID)stateIdValue;
				this.RemoveAbnormalIcon(stateID);
			}
		}
		
		public bool DoseExistBufIcon(BufID bufID)
		{
			BattleStatusPartsAbnormalIcons.IconInstance iconInstance = this.icons.Find((BattleStatusPartsAbnormalIcons.IconInstance x) => x.iconType == BattleStatusPartsAbnormalIcons.IconType.Buf && x.bufID == bufID);
			return iconInstance != null;
		}
		
		public void AddBufIcon(BufID bufID)
		{
			string bufIconName = this.GetBufIconName(bufID);
			if (string.IsNullOrEmpty(bufIconName))
			{
				return;
			}
			if (this.DoseExistBufIcon(bufID))
			{
				return;
			}
			this.CreateIconInstance(bufIconName, BattleStatusPartsAbnormalIcons.IconType.Buf, AbnormalStateID.none, bufID);
		}
		
		public void RemoveBufIcon(BufID bufID)
		{
			BattleStatusPartsAbnormalIcons.IconInstance iconInstance = this.icons.Find((BattleStatusPartsAbnormalIcons.IconInstance x) => x.iconType == BattleStatusPartsAbnormalIcons.IconType.Buf && x.bufID == bufID);
			if (iconInstance != null)
			{
				this.RemoveInst(iconInstance);
			}
		}
		
		public void RemoveBufIconAll()
		{
			foreach (object bufIdValue in Enum.GetValues(typeof(BufID)))
			{
				BufID bufID = (BufID)bufIdValue;
				this.RemoveBufIcon(bufID);
			}
		}
		
		/// <summary>
		/// Iterates over a copy because RemoveInst removes entries from icons, which would break
		/// enumeration of the list itself.
		/// </summary>
		public void RemoveIconAll()
		{
			List<BattleStatusPartsAbnormalIcons.IconInstance> iconsCopy = new List<BattleStatusPartsAbnormalIcons.IconInstance>(this.icons);
			foreach (BattleStatusPartsAbnormalIcons.IconInstance inst in iconsCopy)
			{
				this.RemoveInst(inst);
			}
		}
		
		/// <summary>
		/// Destroy only takes effect later in the frame, so deactivating the sprite first hides it
		/// at once.
		/// </summary>
		private void RemoveInst(BattleStatusPartsAbnormalIcons.IconInstance inst)
		{
			if (inst.sprite != null)
			{
				inst.sprite.gameObject.SetActive(false);
				UnityEngine.Object.Destroy(inst.sprite.gameObject);
				inst.sprite = null;
			}
			this.icons.Remove(inst);
			this.grid.Reposition();
			this.restIconsArrangmentTime = PushFowardIconsArrangmentInterval;
		}
		
		/// <summary>
		/// Sets the field directly, bypassing the IsOpen setter, and then calls ResetGridSetting
		/// itself, so the grid is configured once even if it was already open.
		/// </summary>
		public void Initialize(bool isPivotTop)
		{
			this.isOpen = true;
			this.IsPivotTop = isPivotTop;
			this.restIconsArrangmentTime = PushFowardIconsArrangmentInterval;
			this.ResetGridSetting();
		}
		
		public void ResetGridSetting()
		{
			// Every icon's cell size comes from the Palalysis sprite; if the atlas returns no
			// entry for it, the cell size is left as it was.
			string abnormalIconName = this.GetAbnormalIconName(AbnormalStateID.Palalysis);
			UISpriteData sprite = this.prefab.atlas.GetSprite(abnormalIconName);
			if (sprite != null)
			{
				// For example, a 40-pixel reference sprite gives cells 26 pixels high when open
				// and 6 when closed, since the int cast truncates.
				float overlapHeightWeight = (!this.isOpen) ? OverrapHeightWeightClosed : OverrapHeightWeightOpened;
				this.grid.cellHeight = (int)(sprite.height * overlapHeightWeight);
				this.grid.cellWidth = sprite.width;
			}
			this.grid.sorting = UIGrid.Sorting.Custom;
			// The sort callback is installed before Reposition so that the layout follows the
			// order of the icons list.
			this.grid.onCustomSort = new BetterList<Transform>.CompareFunc(this.GridSortCompareFunc);
			this.grid.animateSmoothly = true;
			this.grid.Reposition();
		}
		
		/// <summary>
		/// Orders grid children by their index in icons: ascending under a top pivot, so index 0 is
		/// laid out first, and descending under a bottom pivot. For example, indexes 0 and 2 give
		/// -2 with a top pivot and 2 with a bottom pivot.
		/// </summary>
		public int GridSortCompareFunc(Transform left, Transform right)
		{
			if (left == right)
			{
				return 0;
			}
			int leftIndex = this.GetIndexOfTransform(left);
			int rightIndex = this.GetIndexOfTransform(right);
			if (this.IsPivotTop)
			{
				return leftIndex - rightIndex;
			}
			return rightIndex - leftIndex;
		}
		
		private int GetIndexOfTransform(Transform trans)
		{
			// A transform that is not one of these icons gets -1, so it sorts before all icons
			// under a top pivot and after them under a bottom pivot.
			BattleStatusPartsAbnormalIcons.IconInstance iconInstance = this.icons.Find((BattleStatusPartsAbnormalIcons.IconInstance x) => x.sprite.transform == trans);
			if (iconInstance == null)
			{
				global::Debug.LogError(string.Format("failed to find transform [{0}] in this.icons", trans.name));
				return -1;
			}
			return this.icons.IndexOf(iconInstance);
		}
		
		// 現在の状態リストと一致するようにすべてを更新します
		public void UpdateAbnormalIconsAll(List<AbnormalStateID> currentStateList)
		{
			List<AbnormalStateID> removedStateIds = new List<AbnormalStateID>();
			foreach (object stateIdValue in Enum.GetValues(typeof(AbnormalStateID)))
			{
				AbnormalStateID stateID = (AbnormalStateID)stateIdValue;
				if (!currentStateList.Contains(stateID))
				{
					removedStateIds.Add(stateID);
				}
			}
			foreach (AbnormalStateID stateID in removedStateIds)
			{
				this.RemoveAbnormalIcon(stateID);
			}
			foreach (AbnormalStateID currentStateID in currentStateList)
			{
				this.AddAbnormalIcon(currentStateID);
			}
		}
		
		public void UpdateBufIconsAll(List<BufInfo> currentBufs)
		{
			// Reconciles buff icons in the same remove-then-add way as UpdateAbnormalIconsAll,
			// matching on BufInfo.bufID.
			List<BufID> removedBufIds = new List<BufID>();
			foreach (object bufIdValue in Enum.GetValues(typeof(BufID)))
			{
				BufID bufID = (BufID)bufIdValue;
				BufInfo matchingBuf = currentBufs.Find((BufInfo x) => x.bufID == bufID);
				if (matchingBuf == null)
				{
					removedBufIds.Add(bufID);
				}
			}
			foreach (BufID removedBufID in removedBufIds)
			{
				this.RemoveBufIcon(removedBufID);
			}
			foreach (BufInfo bufInfo in currentBufs)
			{
				this.AddBufIcon(bufInfo.bufID);
			}
		}
		
		private void Update()
		{
			// Rotation only runs while closed; while open, the timer stays frozen at its last
			// value.
			if (this.isOpen)
			{
				return;
			}
			this.UpdateIconsArrangment();
		}
		
		private void UpdateIconsArrangment()
		{
			// With one icon or none, rotating would change nothing, so the timer is not counted
			// down.
			if (this.icons.Count <= 1)
			{
				return;
			}
			this.restIconsArrangmentTime -= Time.deltaTime;
			if (this.restIconsArrangmentTime <= 0f)
			{
				this.PushForwardIconArrangment();
				this.restIconsArrangmentTime = PushFowardIconsArrangmentInterval;
			}
		}
		
		/// <summary>
		/// Moves the front icon to the back and re-adds the grid children in list order. For
		/// example, A,B,C becomes B,C,A with depths baseDepth, baseDepth-1 and baseDepth-2, so with
		/// equal base depths the new front icon draws on top.
		/// </summary>
		public void PushForwardIconArrangment()
		{
			if (this.icons.Count <= 1)
			{
				return;
			}
			BattleStatusPartsAbnormalIcons.IconInstance iconInstance = this.icons[0];
			this.icons.RemoveAt(0);
			this.icons.Add(iconInstance);
			BetterList<Transform> childList = this.grid.GetChildList();
			foreach (Transform child in childList)
			{
				// Detaching every child and re-adding them in the rotated list order hands them to
				// the grid in that order before Reposition.
				child.parent = null;
			}
			int index = 0;
			foreach (BattleStatusPartsAbnormalIcons.IconInstance instance in this.icons)
			{
				Transform iconTransform = instance.sprite.transform;
				instance.sprite.depth = instance.baseDepth - index;
				iconTransform.parent = this.grid.transform;
				this.grid.AddChild(iconTransform);
				index++;
			}
			this.grid.Reposition();
		}
	}
}
