/*
 * Shows the user's PvP points through a number counter, taking values from the IPvpUserStatus
 * given to Initialize, which must run first.
 */
using Landetix.GameComponent.Pvp.UI;
using UnityEngine;
using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpUserPointController : GameBehaviour
    {
        [SerializeField]
        private PvpNumberCounterUI numberCounterUI;

        private IPvpUserStatus userStatus;

        public void Initialize(IPvpUserStatus userStatus)
        {
            this.userStatus = userStatus;
            numberCounterUI.ResetNumber(0);
        }

        public void ShowCurrentPoint()
        {
            numberCounterUI.ResetNumber(userStatus.Point);
        }

        public void ShowLastPoint()
        {
            numberCounterUI.ResetNumber(userStatus.LastPoint);
        }

        /// <summary>
        /// Uses ChangeNumber rather than ResetNumber to move the counter to Point, so after
        /// ShowLastPoint it goes from LastPoint to the current value.
        /// </summary>
        public void UpdateCount()
        {
            numberCounterUI.ChangeNumber(userStatus.Point, null);
        }
    }
}
