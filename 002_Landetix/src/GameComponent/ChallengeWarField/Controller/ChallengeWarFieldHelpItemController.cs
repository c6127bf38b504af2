/*
 * Controls one help item button. It holds the item's master entry and a selection flag, picks a
 * sprite from the item type and the selection state, and enables or disables the button by
 * comparing the item's cost with the remaining material passed in by the caller. A tap only raises
 * Tapped; the flag changes only through UpdateSelectedStatus, which the listener calls after
 * reading IsSelected.
 */
using System;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.ChallengeWarField.Controller
{
	public class ChallengeWarFieldHelpItemController : GameBehaviour
	{
		[SerializeField]
		private GameObject helpItemGO;

		[SerializeField]
		private UILabel resourceLabel;

		/// <summary>
		/// An empty default handler lets OnTap raise the event with no null check.
		/// </summary>
		public event Action<ChallengeWarFieldHelpItemController> Tapped = delegate(ChallengeWarFieldHelpItemController challengeWarFieldHelpItemController)
		{
		};

		private ChallengeWarFieldHelpItemMasterEntry challengeWarFieldHelpItemMaster;

		private bool isSelected;

		public ChallengeWarFieldHelpItemMasterEntry ChallengeWarFieldHelpItemMaster
		{
			get
			{
				return this.challengeWarFieldHelpItemMaster;
			}
			private set
			{
				this.challengeWarFieldHelpItemMaster = value;
			}
		}

		public bool IsSelected
		{
			get
			{
				return this.isSelected;
			}
		}

		public void Initialize(ChallengeWarFieldHelpItemMasterEntry challengeWarFieldHelpItemMaster, uint userResource)
		{
			this.challengeWarFieldHelpItemMaster = challengeWarFieldHelpItemMaster;
			this.UpdateView(userResource);
			this.resourceLabel.text = this.challengeWarFieldHelpItemMaster.Resource.ToString();
		}

		private string GetHelpItemSpriteName(uint helpItemType)
		{
			// Types 1 to 4 each have a sprite pair, with the suffix 2 used when selected; any
			// other type gives an empty sprite name.
			switch (helpItemType)
			{
			case 1u:
				return this.isSelected ? "BtnItemScore2" : "BtnItemScore1";
			case 2u:
				return this.isSelected ? "BtnItemLife2" : "BtnItemLife1";
			case 3u:
				return this.isSelected ? "BtnItemTurn2" : "BtnItemTurn1";
			case 4u:
				return this.isSelected ? "BtnItemDrop2" : "BtnItemDrop1";
			default:
				break;
			}
			return string.Empty;
		}

		public void UpdateView(uint userResouce)
		{
			this.helpItemGO.GetComponent<UISprite>().spriteName = this.GetHelpItemSpriteName(this.challengeWarFieldHelpItemMaster.Type);
			this.helpItemGO.GetComponent<GameButton>().SeOnClickBank = (this.isSelected ? "CommonUISE" : "CommonEffortSE");
			this.helpItemGO.GetComponent<GameButton>().SeOnClick = (this.isSelected ? "SelectDeck" : "Unselectable");
			// A button is disabled only if it is enabled, not selected, and costs more than what
			// remains: with 150 remaining, an item costing 200 fades to 0.7 alpha with a red cost
			// label. Selected items are never disabled here, because their cost has already been
			// taken from the remaining total.
			if (this.helpItemGO.GetComponent<UIButton>().enabled && !this.isSelected && userResouce < this.challengeWarFieldHelpItemMaster.Resource)
			{
				this.helpItemGO.GetComponent<AnimatedAlpha>().alpha = 0.7f;
				this.resourceLabel.color = Color.red;
				this.helpItemGO.GetComponent<UIButton>().enabled = false;
				this.helpItemGO.GetComponent<UIPlayAnimation>().enabled = false;
			}
			else if (!this.helpItemGO.GetComponent<UIButton>().enabled && userResouce >= this.challengeWarFieldHelpItemMaster.Resource)
			{
				this.helpItemGO.GetComponent<AnimatedAlpha>().alpha = 1f;
				this.resourceLabel.color = Color.black;
				this.helpItemGO.GetComponent<UIButton>().enabled = true;
				this.helpItemGO.GetComponent<UIPlayAnimation>().enabled = true;
			}
		}

		/// <summary>
		/// Only flips the flag; the sprite and click sounds change on the next UpdateView call.
		/// </summary>
		public void UpdateSelectedStatus()
		{
			if (this.isSelected)
			{
				this.isSelected = false;
				return;
			}
			this.isSelected = true;
		}

		public void OnTap()
		{
			this.Tapped(this);
		}
	}
}
