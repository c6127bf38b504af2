using System;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using UnityEngine;

namespace Landetix.GameComponent.Trophy.UI
{
	/// <summary>
	/// One row of the trophy list: either a row of trophies drawn on a pooled cell, or a fixed
	/// object of its own (a header or a spacer; null for an empty row). A click on an enabled
	/// trophy selects its index and is reported with the slot.
	/// </summary>
	public class TrophyUIListGridItemContent : IScrollableGridContent
	{
		private readonly GameObject originalContent;
		private readonly List<IInventoryItemTrophy> trophies = new List<IInventoryItemTrophy>();
		private readonly List<ITrophyItemData> disabledTrophies = new List<ITrophyItemData>();
		private readonly Action<TrophyUIListGridItemContent, TrophyUIListGridItemTrophy> onClick;
		private Dictionary<int, IUserRankingRank> rankByEventID = new Dictionary<int, IUserRankingRank>();
		private bool isClickEnabled;
		private bool isFocusShown;
		private TrophyUIListGridItem gridItem;

		public TrophyUIListGridItemContent(GameObject originalContent)
		{
			this.originalContent = originalContent;
		}

		public TrophyUIListGridItemContent(List<IInventoryItemTrophy> trophies, List<ITrophyItemData> disabledTrophies, Action<TrophyUIListGridItemContent, TrophyUIListGridItemTrophy> onClick, bool isClickEnabled)
		{
			this.trophies.AddRange(trophies);
			this.disabledTrophies.AddRange(disabledTrophies);
			this.onClick = onClick;
			this.isClickEnabled = isClickEnabled;
		}

		/// <summary>
		/// The time (unix seconds) whose month the row is labelled with; by default the month of
		/// its first trophy.
		/// </summary>
		public long? FixedTime { get; set; }

		/// <summary>
		/// The index of the selected trophy of this row, if any.
		/// </summary>
		public int? SelectedIndex { get; set; }

		public bool HasOriginalContent { get { return this.originalContent != null; } }

		public GameObject OriginalContent { get { return this.originalContent; } }

		public void Initialize(GameObject gameObject)
		{
			this.gridItem = gameObject.GetComponent<TrophyUIListGridItem>();
			foreach (var slot in this.gridItem.Trophies) {
				slot.Clicked += this.OnSlotClicked;
			}
			this.Refresh();
		}

		public void BeforeDetach(GameObject gameObject)
		{
			foreach (var slot in this.gridItem.Trophies) {
				slot.Clicked -= this.OnSlotClicked;
			}
			this.gridItem = null;
		}

		public void AddDisabledTrophy(ITrophyItemData trophyItemData)
		{
			this.disabledTrophies.Add(trophyItemData);
			this.Refresh();
		}

		public void RemoveDisabledTrophy(ITrophyItemData trophyItemData)
		{
			this.disabledTrophies.Remove(trophyItemData);
			this.Refresh();
		}

		public void ClearDisabledTrophies()
		{
			this.disabledTrophies.Clear();
			this.Refresh();
		}

		public void EnableClick(bool enabled)
		{
			this.isClickEnabled = enabled;
			this.Refresh();
		}

		public void UpdateEventRanking(Dictionary<int, IUserRankingRank> rankByEventID)
		{
			this.rankByEventID = rankByEventID;
			this.Refresh();
		}

		public int? GetIndexOfInventoryItemTrophy(IInventoryItemTrophy inventoryItemTrophy)
		{
			int index = this.trophies.IndexOf(inventoryItemTrophy);
			return index >= 0 ? (int?)index : null;
		}

		public void ShowFocus(int index)
		{
			this.SelectedIndex = index;
			this.isFocusShown = true;
			this.Refresh();
		}

		public void HideFocus()
		{
			this.isFocusShown = false;
			this.Refresh();
		}

		private void OnSlotClicked(TrophyUIListGridItemTrophy slot)
		{
			int? index = this.GetIndexOfInventoryItemTrophy(slot.CurrentInventoryItemTrophy);
			if (!this.isClickEnabled || index == null || this.disabledTrophies.Contains(slot.CurrentInventoryItemTrophy.TrophyItemData)) {
				return;
			}
			this.SelectedIndex = index;
			this.onClick(this, slot);
		}

		/// <summary>
		/// Draws the row on its cell while it has one.
		/// </summary>
		private void Refresh()
		{
			if (this.gridItem == null) {
				return;
			}
			var slots = this.gridItem.Trophies;
			for (int i = 0; i < slots.Length; i++) {
				var trophy = i < this.trophies.Count ? this.trophies[i] : null;
				slots[i].SetTrophy(trophy);
				if (trophy == null) {
					continue;
				}
				IUserRankingRank rank;
				this.rankByEventID.TryGetValue(trophy.TrophyItemData.EventID, out rank);
				slots[i].SetRank(rank);
				slots[i].SetState(this.disabledTrophies.Contains(trophy.TrophyItemData), this.isClickEnabled, this.isFocusShown && this.SelectedIndex == i);
			}
			if (this.gridItem.MonthLabel != null) {
				this.gridItem.MonthLabel.text = this.GetMonthText();
			}
		}

		private string GetMonthText()
		{
			if (this.FixedTime.HasValue) {
				var date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(this.FixedTime.Value).ToLocalTime();
				return TeldaRel.Localize.Text.Get("year_month", date.Year, date.Month);
			}
			if (this.trophies.Count == 0) {
				return string.Empty;
			}
			return TeldaRel.Localize.Text.Get("year_month", this.trophies[0].TrophyItemData.Year, this.trophies[0].TrophyItemData.Month);
		}
	}
}
