/*
 * Passes a click to the nearest IPvpBehaviour on this object or its parents and asks it to leave
 * the battle log. If none is found, the click is ignored.
 */
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpLeaveBattleLogButtonController : GameBehaviour
    {
        public PvpLeaveBattleLogButtonController()
        {
        }

        public void Click()
        {
            UnityEngine.Component pvpBehaviour = gameObject.GetComponentInParent(typeof(IPvpBehaviour));

            if (null == pvpBehaviour)
            {
                return;
            }

            (pvpBehaviour as IPvpBehaviour).LeaveBattleLog();
        }
    }
}
