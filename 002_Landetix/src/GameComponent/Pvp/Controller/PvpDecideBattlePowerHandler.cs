/*
 * Runs the battle-power-decided step: it hides the recover time on the battle preparation power
 * display, stops the BGM through the PvpAudioController on the same GameObject with an argument of
 * 1, then waits one second before the coroutine ends. Initialize must run first to cache the child
 * controller, or Execute throws on the null field.
 */
using Landetix.GameComponent.Pvp.Model;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpDecideBattlePowerHandler : GameBehaviour, IPvpDecideBattlePowerHandler
    {
        private PvpBattlePreparationBattlePowerController battlePreparationBattlePowerController;

        public void Initialize()
        {
            this.battlePreparationBattlePowerController = (this.GetComponentInChildren(typeof(PvpBattlePreparationBattlePowerController)) as PvpBattlePreparationBattlePowerController);
        }

        public IEnumerator Execute()
        {
            this.battlePreparationBattlePowerController.HideRecoverTime = true;
            base.GetComponent<PvpAudioController>().StopBgm(new float?(1f));
            Debug.Log("Battle power decided");
            // Callers that wait on Execute are held for this one-second pause.
            yield return new WaitForSeconds(1f);
            yield break;
        }
    }
}
