/*
 * Coroutine for leaving the battle log. It hides the PvpBattleLogRootController found among its
 * children, waits frame by frame until the hide callback fires, then shows the PvP footer.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Scene;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpLeaveBattleLogHandler : GameBehaviour, IPvpLeaveBattleLogHandler
    {
        public IEnumerator Execute()
        {
			var hidden = false;
            var battleLogRootController = GetComponentInChildren(typeof(PvpBattleLogRootController)) as PvpBattleLogRootController;
            battleLogRootController.Hide( () => { hidden = true; } );

            while (!hidden)
            {
                yield return null;
            }

            HudManager.ShowFooter( HudMode.Pvp );

            // The back stack is popped only when it is non-empty and its top entry is this battle
            // log, so an unrelated entry is not removed.
            if ( 1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == battleLogRootController )
            {
                HistoryManager.PopBackableElem();
            }
        }
    }
}
