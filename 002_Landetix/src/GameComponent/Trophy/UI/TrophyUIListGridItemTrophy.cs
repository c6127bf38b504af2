using System;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using UnityEngine;

namespace Landetix.GameComponent.Trophy.UI
{
	/// <summary>
	/// One trophy slot of a trophy list row: its icon, reward name and event rank (the two labels
	/// blink in turn), its focus frame and a cover when it cannot be chosen.
	/// </summary>
	public class TrophyUIListGridItemTrophy : GameBehaviour
	{
		public event Action<TrophyUIListGridItemTrophy> Clicked = delegate { };

		[SerializeField]
		private TrophyItemIcon trophyItemIcon;
		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private UILabel rankLabel;
		[SerializeField]
		private GameObject focusObject;
		[SerializeField]
		private GameObject disabledCover;
		[SerializeField]
		private UIButton button;

		public IInventoryItemTrophy CurrentInventoryItemTrophy { get; private set; }

		/// <summary>
		/// Shows the trophy, or hides the slot for null.
		/// </summary>
		public void SetTrophy(IInventoryItemTrophy inventoryItemTrophy)
		{
			this.CurrentInventoryItemTrophy = inventoryItemTrophy;
			this.gameObject.SetActive(inventoryItemTrophy != null);
			if (inventoryItemTrophy == null) {
				return;
			}
			this.trophyItemIcon.Initialize(inventoryItemTrophy.TrophyItemData);
			this.nameLabel.text = inventoryItemTrophy.TrophyItemData.RewardName;
			this.SetRank(null);
		}

		/// <summary>
		/// The player's rank in the trophy's event, or none.
		/// </summary>
		public void SetRank(IUserRankingRank rank)
		{
			this.rankLabel.text = rank != null ? TeldaRel.Localize.Text.Get("rank_num", rank.Rank) : string.Empty;
			this.ChangeLabelAlpha(1.0f);
		}

		public void SetState(bool isDisabled, bool isClickEnabled, bool isFocused)
		{
			this.disabledCover.SetActive(isDisabled);
			this.button.isEnabled = isClickEnabled && !isDisabled;
			this.focusObject.SetActive(isFocused);
		}

		/// <summary>
		/// The name shows at alpha, the rank (when there is one) at the rest.
		/// </summary>
		public void ChangeLabelAlpha(float alpha)
		{
			bool hasRank = !string.IsNullOrEmpty(this.rankLabel.text);
			this.nameLabel.alpha = hasRank ? alpha : 1.0f;
			this.rankLabel.alpha = hasRank ? 1.0f - alpha : 0.0f;
		}

		public void OnClick()
		{
			this.Clicked(this);
		}
	}
}
