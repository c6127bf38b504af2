/*
 * Opens the character detail panel for a special-feature user character as a child of this object,
 * drawn at panel depth 2000.
 */
using UnityEngine;
using Landetix.Model.Character;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller {
	public class PvpCharacterDetailController : GameBehaviour {
		[SerializeField] private GameObject characterDetailPrefab;

		public void Show(ISpecialFeatureUserCharacter userCharacter) {
			// A null character is ignored: no sound plays and no panel is created.
			if (userCharacter == null) {
				return;
			}

			DeALAudio.Instance.Play("CommonUISE", "Okay");

			GameObject characterDetailGO = NGUITools.AddChild(this.gameObject, this.characterDetailPrefab);
			UIPanel panel = characterDetailGO.GetComponent<UIPanel>();
			panel.depth = 2000;

			CharacterDetailController controller = characterDetailGO.GetComponent<CharacterDetailController>();
			controller.Initialize(userCharacter, 0);
			controller.Closing += () => {
			};
		}
	}
}
