/*
 * Exposes its inspector-assigned ItemIcon as read-only; this is the icon type that the reward
 * controllers' Initialize methods take.
 */
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpNextRewardIconController : GameBehaviour
    {
        [SerializeField]
        private ItemIcon itemIcon;

        public ItemIcon RewardItemIcon
        {
            get { return this.itemIcon; }
        }
    }
}
