/*
 * Shows the single opponent icon on the result screen and plays its defeat cut-in. Initialize
 * prepares the icon and hides the layout, and Setup assigns the opponent with no user rating.
 * PlayDefeat adds a temporary cut-in component, waits for it to finish, removes it and then calls
 * back.
 */
using System;
using System.Collections;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpResultOpponentLayoutController : GameBehaviour
	{
		[SerializeField]
		private PvpOpponentUnitIconController opponentUnitIconController;

		[SerializeField]
		private GameObject opponentUnitIconFrameGameObject;

		public PvpOpponentUnitIconController OpponentUnitIconController {
			get { return opponentUnitIconController; }
		}

		public void Initialize(IResourceCache resourceCache)
		{
			opponentUnitIconController.Initialize(resourceCache);
			gameObject.SetActive(false);
		}

		public void Setup(IPvpOpponent opponent)
		{
			opponentUnitIconController.Setup(opponent, null);
		}

		public void Activate()
		{
			// The object is enabled before the icon activates, and is disabled only after the icon
			// inactivates and the widget turns transparent.
			gameObject.SetActive(true);
			opponentUnitIconController.Activate();
			GetComponent<UIWidget>().alpha = 1;
		}

		public void Inactivate()
		{
			opponentUnitIconController.Inactivate();
			GetComponent<UIWidget>().alpha = 0;
			gameObject.SetActive(false);
		}

		public void PlayDefeat(Action callback)
		{
			StartCoroutine(PlayDefeatRoutine(callback));
		}

		public IEnumerator PlayDefeatRoutine(Action callback)
		{
			// Each run adds its own cut-in component, placed using the icon frame's local
			// position, and destroys it before the callback.
			PvpUnitDefeatCutInController cutInController = gameObject.AddComponent<PvpUnitDefeatCutInController>();
			cutInController.Initialize(opponentUnitIconController.gameObject, opponentUnitIconFrameGameObject.transform.localPosition);

			bool playing = true;

			cutInController.Play(() => {
				playing = false;
			});

			while (playing) yield return null;

			Destroy(cutInController);

			if (callback != null) {
				callback();
			}
		}
	}
}
