/*
 * Shows up to one item icon per preset placeholder for a group of characters and hides the whole
 * group when it is empty. Initialize must run first, because ChangeCharacters uses the icon list
 * that Initialize creates.
 */
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using UnityEngine;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.CharacterBanishment.AutoBanishment
{
	public class AutoBanishmentCharacterGroupUI : GameBehaviour
	{
		[SerializeField]
		private GameObject itemIconPrefab;

		[SerializeField]
		private List<UIWidget> characterPlaceholders;

		private List<ItemIcon> itemIcons;

		/// <summary>
		/// Runs only once, since a non-null icon list skips it. It creates one hidden icon under
		/// each placeholder and starts with the group hidden.
		/// </summary>
		public void Initialize()
		{
			if (this.itemIcons == null)
			{
				this.itemIcons = new List<ItemIcon>();
				this.characterPlaceholders.ForEach(placeholder =>
				{
					var iconObject = NGUITools.AddChild(placeholder.gameObject, this.itemIconPrefab);
					var itemIcon = iconObject.GetComponent<ItemIcon>();
					itemIcon.SetScale(ItemIcon.ScaleType.Size100);
					this.itemIcons.Add(itemIcon);
					itemIcon.gameObject.SetActive(false);
				});

				this.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Shows the first items in placeholder order and hides the rest. For example, with 3
		/// placeholders and 2 items, icons 0 and 1 are shown and icon 2 is hidden. Items beyond the
		/// number of placeholders are not shown.
		/// </summary>
		public void ChangeCharacters(List<IItem> characterItems)
		{
			if (characterItems.Count == 0)
			{
				this.gameObject.SetActive(false);
				return;
			}

			this.gameObject.SetActive(true);
			int index = 0;
			this.itemIcons.ForEach(itemIcon =>
			{
				if (characterItems.Count > index)
				{
					itemIcon.gameObject.SetActive(true);
					itemIcon.Initialize(characterItems[index], ItemIcon.ShowType.Opend);
				}
				else
				{
					itemIcon.gameObject.SetActive(false);
				}
				index++;
			});
		}
	}
}
