/*
 * Exposes PvpCharacterDetailController as an IPvpCharacterDetailHandler coroutine, which shows the
 * detail panel and ends in the same frame.
 */
using System.Collections;
using UnityEngine;
using Landetix.Model.Character;
using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller {
	public class PvpCharacterDetailHandler : GameBehaviour, IPvpCharacterDetailHandler {
		private PvpCharacterDetailController characterDetailController;

		public void Initialize() {
			// Must run before Execute, which dereferences this controller without a check.
			this.characterDetailController =
				GetComponentInChildren(typeof(PvpCharacterDetailController)) as PvpCharacterDetailController;
		}

		public IEnumerator Execute(ISpecialFeatureUserCharacter userCharacter) {
			this.characterDetailController.Show(userCharacter);
			yield break;
		}
	}
}
