/*
 * Shows the deck cost over dialog for a PvP event and wires its two choices to scene switches.
 * Execute builds the dialog under the UI root's dialog panel, hands it a DeckOrganize action and a
 * City action, destroys it when it closes and opens it, all within a single frame. The
 * DeckOrganize path carries a callback that switches back to the Pvp scene in battle preparation
 * for the same opponentIndex.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.WorldMap.Dialog;
using Landetix.Model.SceneParameter;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpDeckCostOverHandler : GameBehaviour, IPvpDeckCostOverHandler
    {
        private readonly string touchGuardKey = "PvpDeckCostOverHandler.Execute";

        public IEnumerator Execute(int eventID, int opponentIndex)
        {
            // Guard and Unguard run in the same frame, as nothing yields between them.
            TouchGuardManager.Guard(this.touchGuardKey);
            HudManager.HideFooter(null, false);
            PvpUIRootController uiRootController = base.GetComponentInChildren<PvpUIRootController>();
            UIPanel dialogPanel = uiRootController.DialogPanel;
            GameObject deckCostOverPrefab = Resources.Load<GameObject>("Prefabs/Common/DeckCostOverDialog");
            GameObject deckCostOverGO = NGUITools.AddChild(dialogPanel.gameObject, deckCostOverPrefab);
            // Anchoring to the panel's transform makes the dialog follow the panel's rect.
            deckCostOverGO.GetComponent<UIWidget>().SetAnchor(dialogPanel.transform);
            Action callback = delegate
            {
                PvpSceneParameter returnSceneParameter = new PvpSceneParameter(PvpSceneParameter.InnerStateType.BattlePreparation, new int?(opponentIndex));
                SceneSwitcher.SwitchScene(Scenes.Pvp, returnSceneParameter, string.Empty);
            };
            // The deck organize scene gets the eventID as its only list entry plus the return
            // callback; the other arguments are null or false.
            DeckOrganizeSceneParameter nextSceneParameter = new DeckOrganizeSceneParameter(DeckOrganizeSceneParameter.InnerSceneType.Select, null, null, null, null, new List<int>
            {
                eventID
            }, false, callback, null);
            DeckCostOverDialogController controller = deckCostOverGO.GetComponentInChildren<DeckCostOverDialogController>();
            // The first action goes to DeckOrganize and the second to City; the third argument is
            // passed as true.
            controller.Initialize(delegate
            {
                SceneSwitcher.SwitchScene(Scenes.DeckOrganize, nextSceneParameter, string.Empty);
            }, delegate
            {
                SceneSwitcher.SwitchScene(Scenes.City, null, string.Empty);
            }, true);
            controller.OnDialogClosed += delegate
            {
                UnityEngine.Object.Destroy(deckCostOverGO);
            };
            TouchGuardManager.Unguard(this.touchGuardKey);
            controller.Open();
            // Execute ends without waiting for the player's choice; the scene switches happen
            // later from the dialog actions.
            yield break;
        }
    }
}
