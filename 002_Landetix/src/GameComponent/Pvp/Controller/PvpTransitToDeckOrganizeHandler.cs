/*
 * Leaves the PvP scene for deck organizing in Select mode for the given deck and event. It passes
 * a callback that returns to the PvP scene in its battle-preparation state for the same opponent
 * index. The coroutine switches scenes on its first step and ends immediately.
 */
using Landetix.GameComponent.Common;
using Landetix.Model.SceneParameter;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpTransitToDeckOrganizeHandler : GameBehaviour, Model.IPvpTransitToDeckOrganizeHandler
    {
        public IEnumerator Execute(int opponentIndex, byte deckID, int eventID)
        {
            Action callback = new Action(() =>
            {
                var pvpSceneParameter = new PvpSceneParameter(PvpSceneParameter.InnerStateType.BattlePreparation, opponentIndex);
                SceneSwitcher.SwitchScene(Scenes.Pvp, pvpSceneParameter, string.Empty);
            });
            var sceneParameter = new DeckOrganizeSceneParameter(
                DeckOrganizeSceneParameter.InnerSceneType.Select, deckID, default(byte?), default(byte?),
                default(Vector3?), new System.Collections.Generic.List<int>() { eventID }, false, callback, null);
            SceneSwitcher.SwitchScene(Scenes.DeckOrganize, sceneParameter, string.Empty);
            yield break;
        }
    }
}
