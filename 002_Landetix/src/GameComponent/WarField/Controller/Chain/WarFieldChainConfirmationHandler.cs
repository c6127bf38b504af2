/*
 * Runs the chain confirmation step as a coroutine. Execute opens the confirmation dialog through
 * ShowChainConfirmationRoutine, polls a local flag every frame until the dialog reports the
 * player's choice, and calls ExitChain only when the choice was to leave. The dialog routine loads
 * the dialog prefab, attaches it under the chain's UIRoot, passes the player, score, life, round
 * and chain data to its controller, hides the round display and shows the dialog. Either button
 * destroys the dialog object before reporting back.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Score;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	/// <summary>
	/// WarField chain confirmation handler
	/// </summary>
	internal class WarFieldChainConfirmationHandler : GameBehaviour, IChainConfirmationHandler
	{
		public IEnumerator Execute(WarFieldChain warFieldChain, IPlayer userPlayer, IWarFieldScore score, Dictionary<byte, uint> lifeBeforeRecoveryBySlotID, Dictionary<byte, uint> lifeAfterRecoveryBySlotID, uint currentRemainingRound, uint nextRemainingRound, IWarFieldChainSetting chainSetting, uint currentChainCount, bool isLastChainLevel)
		{
			// The callback captures both locals. Either button clears waitingConfirmation, and
			// exit is set only when the callback receives false.
			bool waitingConfirmation = true;
			bool exit = false;
			
			StartCoroutine(ShowChainConfirmationRoutine(
                warFieldChain,
                userPlayer, 
                score,
                lifeBeforeRecoveryBySlotID, 
                lifeAfterRecoveryBySlotID,
                currentRemainingRound, 
                nextRemainingRound, 
                chainSetting,
                currentChainCount,
                isLastChainLevel,
                (chain) =>
                {
                    waitingConfirmation = false;
                    exit = (chain == false);
                }));

			// The dialog routine returns at once, so this loop is the real wait; it has no timeout
			// and lasts until a button is pressed.
			while (waitingConfirmation)
			{
				yield return null;
			}

			if (exit)
			{
				warFieldChain.ExitChain();
			}
			
			yield break;
		}

        private IEnumerator ShowChainConfirmationRoutine(
            WarFieldChain warFieldChain,
            IPlayer userPlayer,
            IWarFieldScore score,
            Dictionary<byte, uint> lifeBeforeRecoveryBySlotID,
            Dictionary<byte, uint> lifeAfterRecoveryBySlotID,
            uint currentRemainingRound,
            uint nextRemainingRound,
            IWarFieldChainSetting chainSetting,
            uint currentChainCount,
            bool isLastChainLevel,
            System.Action<bool> callback)
        {
            // UIRoot is searched under the chain object, so the dialog joins that UI hierarchy.
            var uiRoot = warFieldChain.GetComponentInChildren<UIRoot>();

            // The prefab is loaded from a Resources folder by path and instantiated as a child of
            // the UIRoot.
            GameObject prefab = Resources.Load<GameObject>("Prefabs/WarField/Chain/ChainConfirmationDialog");
            var go = NGUITools.AddChild(uiRoot.gameObject, prefab);
            var chainConfirmationDialogController = go.GetComponent<ChainConfirmationDialogController>();
            // Besides the forwarded arguments, the dialog also receives the chain's current level
            // and the shared resource cache.
            chainConfirmationDialogController.Initialize(
                userPlayer,
                score,
                lifeBeforeRecoveryBySlotID,
                lifeAfterRecoveryBySlotID,
                currentRemainingRound,
                nextRemainingRound,
                chainSetting,
                currentChainCount,
                warFieldChain.ChainLevel,
                isLastChainLevel,
                TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache);

            // The round display is hidden before the dialog is shown.
            UIRootController uiRootController = uiRoot.GetComponent<UIRootController>();
            uiRootController.HideRound();     

            // Each button destroys the dialog object and then reports the choice: true lets the
            // chain continue, and false makes Execute exit it.
            System.Action onOk = () =>
            {
                GameObject.Destroy(go);
                callback(true);
            };

            System.Action onExit = () =>
            {
                GameObject.Destroy(go);
                callback(false);
            };
            // The display flags are set before Show is called.
            chainConfirmationDialogController.ShowBackgroundOnShow = true;
            chainConfirmationDialogController.HideHudBeforeShow = false;
            chainConfirmationDialogController.HideFooterBeforeShow = true;
            chainConfirmationDialogController.DialogTransitionMode = DialogTransitionMode.Normal;
            chainConfirmationDialogController.Show(onOk, onExit);            

            // Ends right after Show; completion is reported only through callback.
            yield break;
        }
	}
}
