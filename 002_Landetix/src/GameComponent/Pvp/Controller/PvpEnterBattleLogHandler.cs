/*
 * Opens the PvP battle log view: it hides the footer, hands the logs to the child
 * PvpBattleLogRootController and shows it. Once the show callback has fired, it registers the view
 * with HistoryManager as a backable element.
 */
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Pvp.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpEnterBattleLogHandler : GameBehaviour, IPvpEnterBattleLogHandler
    {
        public IEnumerator Execute(IList<IPvpListBattleLog> listBattleLogs)
        {
            HudManager.HideFooter(null, false);
            // Set by the show callback; the loop below yields each frame until it becomes true.
            bool shown = false;
            PvpBattleLogRootController battleLogRootController = this.GetComponentInChildren(typeof(PvpBattleLogRootController)) as PvpBattleLogRootController;
            battleLogRootController.BattleLogs = listBattleLogs;
            battleLogRootController.Show(delegate ()
            {
                shown = true;
            });
            while (!shown)
            {
                yield return null;
            }
            HistoryManager.PushBackableElem(battleLogRootController);
            yield break;
        }
    }
}
