/*
 * Forwards a click on an opponent icon to the nearest parent IPvpBehaviour, asking it to select
 * the opponent last passed to AssignOpponent.
 */
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpOpponentIconController : GameBehaviour
    {
        public IPvpOpponent CurrentOpponent { get; private set; }

        public void Initialize()
        {
        }

        public void AssignOpponent(IPvpOpponent opponent)
        {
            CurrentOpponent = opponent;
        }

        public void OnClick()
        {
            // Searches this object and its ancestors; with none found the click is ignored
            // silently, and a refused selection only logs a warning.
            var pvpBehaviourComponent = gameObject.GetComponentInParent(typeof(IPvpBehaviour));
            if (pvpBehaviourComponent == null)
            {
                return;
            }
            var pvpBehaviour = pvpBehaviourComponent as IPvpBehaviour;
            if (!pvpBehaviour.SelectOpponent(CurrentOpponent))
            {
                Debug.LogWarning("Can't select opponent");
            }
        }
    }
}
