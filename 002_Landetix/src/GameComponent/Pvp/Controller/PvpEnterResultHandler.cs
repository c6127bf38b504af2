/*
 * Shows the battle result dialog after a PvP battle. Execute hides the opponent selection header
 * and footer, instantiates a win or lose dialog prefab under the UI root, builds its model and
 * wires its buttons. The close button calls FinishResult and the replay button calls ReplayBattle
 * on the child IPvpBehaviour, and each then destroys the dialog. Execute yields nothing, so all of
 * this happens on its first step and the rest is driven by button callbacks.
 */
using System;
using System.Collections;
using UnityEngine;

using TeldaRel;
using Landetix.Library.Resource;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp;
using Landetix.GameComponent.Pvp.Controller;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Pvp.BattleResult;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpEnterResultHandler : GameBehaviour, IPvpEnterResultHandler
	{
		PvpOpponentSelectionHeaderController opponentSelectionHeaderController;
		PvpOpponentSelectionFooterController opponentSelectionFooterController;

		IPvpUserSetting userSetting;

		/// <summary>
		/// Must run before Execute, and userSetting is read on the lose path.
		/// </summary>
		public void Initialize()
		{
			opponentSelectionFooterController = GetComponentInChildren(typeof(PvpOpponentSelectionFooterController)) as PvpOpponentSelectionFooterController;
			opponentSelectionHeaderController = GetComponentInChildren<PvpOpponentSelectionHeaderController>();
			userSetting = GetComponentInChildren(typeof(IPvpUserSetting)) as IPvpUserSetting;
		}

		public IEnumerator Execute(bool didUserWin, IPvpOpponent lastOpponent, IPvpPointReward pointReward, IPvpPointRangeReward pointRangeReward, IPvpNextPointRangeReward nextPointRangeReward)
		{
			opponentSelectionHeaderController.Active = false;
			opponentSelectionFooterController.Active = false;

			var uiRootController = GetComponentInChildren<PvpUIRootController>();

			Debug.Log("PvpEnterResultHandler:Execute");

			// Both actions look up the IPvpBehaviour when a button is pressed, not when Execute
			// runs.
			System.Action finishResult = () => (gameObject.GetComponentInChildren(typeof(IPvpBehaviour)) as IPvpBehaviour).FinishResult();
			System.Action replay = () => (gameObject.GetComponentInChildren(typeof(IPvpBehaviour)) as IPvpBehaviour).ReplayBattle();

			if (didUserWin)
			{
				var prefab = Resources.Load("Prefabs/Pvp/BattleResult/WinDialog") as GameObject;
				var go = NGUITools.AddChild(uiRootController.gameObject, prefab);
				var winController = go.GetComponent<PvpBattleResultWinController>();
				var builder = new PvpBattleResultWinModelBuilder();
				PvpBattleResultWinModel model = builder.BuildByModel(lastOpponent, pointReward, pointRangeReward, nextPointRangeReward);
				// On a win, replay is passed as off and only the close handler is subscribed. On a
				// loss, replay follows IsSkipBattleEnabled.
				var replayEnabled = false;
				winController.Initialize(model, replayEnabled);
				winController.gameObject.SetActive(true);
				winController.pushCloseButton += () =>
				{
					finishResult();
					GameObject.Destroy(go);
				};

				if (replayEnabled)
				{
					winController.pushReplayButton += () =>
					{
						replay();
						GameObject.Destroy(go);
					};
				}

				// The background changes once the win dialog's open callback fires, while the lose
				// dialog opens without a callback.
				winController.Open(() =>
					{
						var backgroundUIRootController = GetComponentInChildren<PvpBackgroundUIRootController>();
						backgroundUIRootController.ChangeBackground();
					});
			}
			else
			{
				var prefab = Resources.Load("Prefabs/Pvp/BattleResult/LoseDialog") as GameObject;
				var go = NGUITools.AddChild(uiRootController.gameObject, prefab);
				var loseController = go.GetComponent<PvpBattleResultLoseController>();
				var builder = new PvpBattleResultLoseModelBuilder();
				PvpBattleResultLoseModel model = builder.Build();
				var replayEnabled = userSetting.IsSkipBattleEnabled;
				loseController.Initialize(model, replayEnabled);
				loseController.pushCloseButton += () =>
				{
					finishResult();
					GameObject.Destroy(go);
				};

				if (replayEnabled)
				{
					loseController.pushReplayButton += () =>
					{
						replay();
						GameObject.Destroy(go);
					};
				}

				loseController.Open();
			}

			yield break;
		}
	}
}
