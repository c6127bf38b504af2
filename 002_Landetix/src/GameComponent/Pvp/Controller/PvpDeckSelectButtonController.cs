/*
 * Forwards a deck select button tap to StartDeckSelection on the nearest parent IPvpBehaviour,
 * ignoring the tap when none is found; Initialize does nothing.
 */
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpDeckSelectButtonController : GameBehaviour
    {
        public void Initialize()
        {
        }

        public void OnClickButton()
        {
            IPvpBehaviour pvpBehaviour = base.gameObject.GetComponentInParent(typeof(IPvpBehaviour)) as IPvpBehaviour;
            if (pvpBehaviour == null)
            {
                return;
            }
            pvpBehaviour.StartDeckSelection();
        }
    }
}
