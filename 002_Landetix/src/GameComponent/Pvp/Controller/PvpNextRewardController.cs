/*
 * Shows the single next point reward and the points that remain, and hides the icon, widget and
 * label when there is no reward. Initialize must supply the item icon before UpdateReward.
 */
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Library;
using Landetix.Model.Inventory;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpNextRewardController : GameBehaviour
    {
        [SerializeField]
        private UILabel remainingPointLabel;
        [SerializeField]
        private UIWidget rewardWidget;

        private ItemIcon rewardItemIcon;

        private IPvpNextPointReward nextPointReward;

        public void Initialize(ItemIcon rewardItemIcon)
        {
            this.rewardItemIcon = rewardItemIcon;
        }

        public void UpdateReward(IPvpNextPointReward nextPointReward)
        {
            this.nextPointReward = nextPointReward;
            if (nextPointReward == null)
            {
                this.remainingPointLabel.text = string.Empty;
                this.rewardItemIcon.gameObject.SetActive(false);
                this.rewardWidget.gameObject.SetActive(false);
            }
            else
            {
                // The gift is shown as it is, whether or not it is a trophy. A null RemainingPoint
                // blanks only the label; otherwise the number goes through
                // ConvertNarrowNumberToWideNumber.
                this.rewardItemIcon.gameObject.SetActive(true);
                this.rewardWidget.gameObject.SetActive(true);
                IItem item = nextPointReward.Gift.ItemModel;
                rewardItemIcon.Initialize(item, ItemIcon.ShowType.Opend);
                this.remainingPointLabel.text = this.nextPointReward.RemainingPoint == null ? string.Empty :
                this.nextPointReward.RemainingPoint.Value.ToString().ConvertNarrowNumberToWideNumber();
            }
        }
    }
}
