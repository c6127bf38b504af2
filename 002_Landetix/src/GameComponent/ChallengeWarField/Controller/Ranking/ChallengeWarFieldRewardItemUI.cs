/*
 * Shows one reward entry: an item icon, the item's name and a count formatted through countFormat.
 * Initialize creates the icon under itemIconRoot once and leaves the entry hidden. Setup calls
 * Initialize itself before filling in the entry, so a caller may skip Initialize. A null item only
 * hides the entry.
 */
using UnityEngine;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using Landetix.HadoopLogs;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    public class ChallengeWarFieldRewardItemUI : GameBehaviour
    {
		[SerializeField] private GameObject itemIconRoot;
		[SerializeField] private GameObject itemIconPrefab;
		[SerializeField] private UILabel nameLabel;
		[SerializeField] private UILabel countLabel;
		[SerializeField] private string countFormat;
		[SerializeField] private UISprite bgSprite;
		
		private ItemIcon itemIcon;
        
		[SerializeField] private int itemIconDepthOffset = 50;
        
		public void Initialize()
		{
			// The icon is built only on the first call. Later calls, including the one every Setup
			// makes, do nothing, so an entry never gets a second icon.
			if (itemIcon == null)
			{
				var go = NGUITools.AddChild(itemIconRoot, itemIconPrefab);
				var icon = go.GetComponent<ItemIcon>();
                icon.SetScale(ItemIcon.ScaleType.Size90);

                // This runs only when the prefab holds a CharacterItemIcon somewhere under the
                // icon.
                var characterIcon = icon.GetComponentInChildren<CharacterItemIcon>();
                if (characterIcon != null)
                {
                    characterIcon.SyncAttributeScale();
                }

				// Passes itemIconDepthOffset to the icon's AddDepth. The offset is 50 unless it is
				// changed in the inspector.
				icon.AddDepth(itemIconDepthOffset);
                
				itemIcon = icon;
				// After creation the entry stays inactive until Setup receives a non-null item.
				gameObject.SetActive(false);
			}
        }

		public void Setup(IItem item, uint count)
        {
            if (item == null)
            {
				gameObject.SetActive(false);
                return;
            }

            Initialize();

			gameObject.SetActive(true);

			// report-statra の RewardItem と同じ見た目で表示にする必要があるため、
			// RewardItem のコード内の部分だけを切り取った
			itemIcon.Initialize(item, ItemIcon.ShowType.Opend);
            // The scale is applied again here, after the icon has been initialized with the item,
            // as well as once at creation.
            itemIcon.SetScale(ItemIcon.ScaleType.Size90);

			nameLabel.text = item.ItemName;
			// The count is passed as a string. For example, countFormat "x{0}" with count 3 gives
			// "x3".
			countLabel.text = string.Format(countFormat, count.ToString());
        }
    }
}
