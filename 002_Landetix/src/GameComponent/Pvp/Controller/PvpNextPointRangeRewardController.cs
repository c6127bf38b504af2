/*
 * Shows the next point-range reward, which is the first gift that is not a trophy, together with
 * the points still needed. Initialize supplies the item icon and must run before UpdateReward.
 */
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Library;
using Landetix.Model.Inventory;
using UnityEngine;
using Landetix.Model.Item;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpNextPointRangeRewardController : GameBehaviour
    {
        [SerializeField]
        private UILabel remainingPointLabel;
        [SerializeField]
        private UIWidget rewardWidget;

        private ItemIcon rewardItemIcon;

        private IPvpNextPointRangeReward nextPointRangeReward;

        public void Initialize(ItemIcon rewardItemIcon)
        {
            this.rewardItemIcon = rewardItemIcon;
        }

        public void UpdateReward(IPvpNextPointRangeReward nextPointRangeReward)
        {
            this.nextPointRangeReward = nextPointRangeReward;
            List<AbstractGiftModel> giftsExceptTrophy = null;
            // A null reward, or one whose gifts are all trophies, reaches the else branch, which
            // clears the label and hides the icon and widget. For example, gifts of a trophy, item
            // A and item B show item A.
            if (nextPointRangeReward != null)
            {
                giftsExceptTrophy = nextPointRangeReward.Gifts.FindAll(gift => !(gift.ItemModel is TrophyItemData));
            }
            if (giftsExceptTrophy != null && 0 < giftsExceptTrophy.Count)
            {
                this.rewardItemIcon.gameObject.SetActive(true);
                this.rewardWidget.gameObject.SetActive(true);
                IItem item = giftsExceptTrophy[0].ItemModel;
                rewardItemIcon.Initialize(item, ItemIcon.ShowType.Opend);
                // A null RemainingPoint blanks only the label while the icon stays visible;
                // otherwise the number is passed through ConvertNarrowNumberToWideNumber.
                this.remainingPointLabel.text = this.nextPointRangeReward.RemainingPoint == null ? string.Empty :
                    this.nextPointRangeReward.RemainingPoint.Value.ToString().ConvertNarrowNumberToWideNumber();
            }
            else
            {
                this.remainingPointLabel.text = string.Empty;
                this.rewardItemIcon.gameObject.SetActive(false);
                this.rewardWidget.gameObject.SetActive(false);
            }
        }
    }
}
