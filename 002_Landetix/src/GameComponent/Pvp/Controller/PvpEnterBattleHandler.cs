/*
 * Runs the enter-battle step by calling FinishDecideBattlePower on every PvpBattleButtonController
 * cached by Initialize, completing in the same frame.
 */
using Landetix.GameComponent.Pvp.Model;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpEnterBattleHandler : GameBehaviour, IPvpEnterBattleHandler
    {
        private PvpBattleButtonController[] battleButtonControllers;

        public void Initialize()
        {
            // Only buttons present and active under this object when Initialize runs are cached,
            // since GetComponentsInChildren skips inactive objects by default.
            this.battleButtonControllers = base.GetComponentsInChildren<PvpBattleButtonController>();
        }

        public IEnumerator Execute()
        {
            Debug.Log("Entering battle");
            Array.ForEach<PvpBattleButtonController>(this.battleButtonControllers, delegate (PvpBattleButtonController battleButtonController)
            {
                battleButtonController.FinishDecideBattlePower();
            });
            yield break;
        }
    }
}
