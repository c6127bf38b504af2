/*
 * Passes a new-battle-log flag to the notification controller under this object. Initialize takes
 * the first such controller, including ones on inactive children; when there is none, Execute
 * changes nothing.
 */
using System.Collections;
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpNewBattleLogHandler : GameBehaviour, IPvpNewBattleLogHandler
    {
        private PvpNewBattleLogNotificationController newBattleLogNotificationController;

        public void Initialize()
        {
            PvpNewBattleLogNotificationController[] controllers = gameObject.GetComponentsInChildren<PvpNewBattleLogNotificationController>(true);
            if (1 <= controllers.Length)
            {
                this.newBattleLogNotificationController = controllers[0];
            }
        }

        /// <summary>
        /// Finishes on its first step and does not wait for the animation.
        /// </summary>
        public IEnumerator Execute(bool notification)
        {
            if (this.newBattleLogNotificationController != null)
            {
                this.newBattleLogNotificationController.Notification = notification;
            }
            yield break;
        }
    }
}
