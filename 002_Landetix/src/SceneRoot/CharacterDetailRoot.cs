/*
 * Shows the detail scene for one character by building its model from the ID in the scene
 * parameter, putting its name on a label and wiring a back button. Initialize starts
 * GetInitializer as a coroutine, which finishes its work synchronously before the coroutine's only
 * yield.
 */
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Hud;
using Landetix.Library;
using Landetix.Model.Character;
using Landetix.Model.SceneParameter;

namespace Landetix.SceneRoot {
public class CharacterDetailRoot : SceneRoot {

	[SerializeField]
	private GameObject characterNameLabel;
	[SerializeField]
	private GameObject previousSprite;

	private CharacterModel characterModel;

	private void Awake() {
		characterNameLabel.HasComponent<UILabel>();
		previousSprite.HasComponent<UISprite>();
	}

	protected override void Initialize() {

		base.Initialize();

		// コルーチンで初期化を走らせる.
		StartCoroutine(GetInitializer());
	}

	private IEnumerator GetInitializer() {

		HudManager.HideHeader();
		var parameter = GetSceneParameter();

		var characterBuilder = new CharacterBuilder();
		// SetCharacterNameLabel reads characterModel, so the model must be built first.
		characterModel = characterBuilder.BuildByCharacterID(parameter.CharacterID);

		SetCharacterNameLabel();

		EventDelegate.Add(previousSprite.GetComponent<UIButton>().onClick,
			() => {
				// A callback supplied by the caller takes precedence; the City scene is only the
				// fallback when no callback was given.
				if(parameter.Callback != null) {
					parameter.Callback();
				}
				else {
					SceneSwitcher.SwitchScene(Scenes.City);
				}
			}
		);

		yield break;
	}

	private void SetCharacterNameLabel() {
		characterNameLabel.GetComponent<UILabel>().text = characterModel.Name;
	}

	private CharacterDetailSceneParameter GetSceneParameter() {
		var parameter = SceneSwitcher.GetAndDestroyParam<CharacterDetailSceneParameter>();
		if(parameter == null) {
			// With no parameter passed, a fixed character ID and a null callback are used, so back
			// then leads to City.
			parameter = new CharacterDetailSceneParameter(10000001u, null);
		}
		return parameter;
	}
}

}
