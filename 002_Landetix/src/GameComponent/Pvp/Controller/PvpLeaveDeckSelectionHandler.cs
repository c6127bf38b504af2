/*
 * Coroutine for leaving deck selection. It hides the PvpDeckSelectionController found among its
 * children and waits frame by frame for the hide callback.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Scene;
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpLeaveDeckSelectionHandler : GameBehaviour, IPvpLeaveDeckSelectionHandler
    {
        public IEnumerator Execute()
        {
            var hidden = false;
            var backableController = gameObject.GetComponentInChildren<PvpDeckSelectionController>();
            backableController.Hide( () => { hidden = true; } );

            while (!hidden)
            {
                yield return null;
            }

            // The back stack is popped only when it is non-empty and its top entry is that same
            // controller.
            if ( 1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == backableController )
            {
                HistoryManager.PopBackableElem();
            }
        }
    }
}
