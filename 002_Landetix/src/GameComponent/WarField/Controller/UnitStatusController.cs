/*
 * Full-screen modal that shows one unit's characters in up to five detail slots. Initialize looks
 * for children named CharacterDetail1 to CharacterDetail5 under contentRoot and keeps those that
 * have a CharacterDetailController. Show stores the unit and a close callback, then PlayShow fills
 * the slots and waits for the dialog and slot animations. Closing hides the dialog and calls the
 * stored callback once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Controller.UnitDetail;

namespace Landetix.GameComponent.WarField.Controller {
public class UnitStatusController : FullScreenModalController {
	[SerializeField]
	private GameObject contentRoot;

	private System.Action onClickClose;

	private Model.IUnit currentUnit;
	/// <summary>
	/// Holds only the slots Initialize found, so missing children are skipped both there and in
	/// PlayShow.
	/// </summary>
	private Dictionary<byte, CharacterDetailController> characterDetailControllerByBySlotID;

	/// <summary>
	/// Slot IDs run from 1 to this value inclusive.
	/// </summary>
	private static byte maxSlotID = 5;

	protected override void Start() {
		base.Start();

		var that = gameObject;
		var closeButtonController = that.transform.Find("CloseButton").GetComponentInChildren<ButtonController>();
		closeButtonController.Click += OnClickClose;
		destroy += () => {
			closeButtonController.Click -= OnClickClose;
		};
	}

	public void Initialize(WarFieldController warFieldController) {
		characterDetailControllerByBySlotID = new Dictionary<byte, CharacterDetailController>();

		var characterDetails = contentRoot.transform;
		for (byte i = 1; i <= maxSlotID; i ++) {
			var detail = characterDetails.FindChild(string.Format("CharacterDetail{0}", i.ToString()));
			if (detail == null) {
				continue;
			}

			var characterDetailController = detail.GetComponent<CharacterDetailController>();
			if (characterDetailController == null) {
				continue;
			}

			characterDetailController.Initialize(warFieldController);
			characterDetailControllerByBySlotID.Add(i, characterDetailController);
		}

		BasicDialogAnimationController.TitleOrnamentShowAnimationName = "DialogSmallTitleOrnament@Show";
		BasicDialogAnimationController.TitleOrnamentHideAnimationName = "DialogSmallTitleOrnament@Hide";
	}

	public override void Back() {
		OnClickClose();
	}

	private void OnClickClose() {
		if (UIRootController.IsInputLocked) {
			return;
		}

		HideBackgroundOnHide = true;
		ShowHudAfterHide = true;
		ShowFooterAfterHide = true;
		DialogTransitionMode = DialogTransitionMode.Normal;
		Hide(() => {
			// Cleared before it runs, so a later close does not repeat it.
			var cb = onClickClose;
			onClickClose = null;
			if (cb != null) {
				cb();
			}
		});
	}

	public void Show(Model.IUnit unit, System.Action onClickClose, System.Action callback) {
		currentUnit = unit;
		this.onClickClose = onClickClose;
		Show(callback);
	}

	protected override IEnumerator PlayShow() {
		var characterBySlotID = new Dictionary<byte, Model.ICharacter>();
		var characterDetailAnimations = new List<Animation>();

		// Character type effects are refreshed only when some character has been killed.
		if (currentUnit.IsAnyKilled()) {
			currentUnit.UpdateCharacterTypeEffects(true);
		}

		// Dictionary.Add throws if two characters share a SlotID.
		currentUnit.Characters.ForEach((character) => {
			characterBySlotID.Add(character.SlotID, character);
		});

		for (byte i = 1; i <= maxSlotID; i ++) {
			if (!characterDetailControllerByBySlotID.ContainsKey(i)) {
				continue;
			}

			var characterDetailController = characterDetailControllerByBySlotID[i];
			if (characterBySlotID.ContainsKey(i)) {
				characterDetailController.Setup(characterBySlotID[i], currentUnit.Side);
				characterDetailAnimations.Add(characterDetailController.GetComponent<Animation>());
			} else {
				// Slots without a character are reset with null and side 0.
				characterDetailController.Setup(null, 0);
			}
		}

		RemoveOffset();

		var waitCount = 1;
		BasicDialogAnimationController.ShowWithoutContent(() => { waitCount--; });
		var characterDetailAnimName = "CharacterDetail@Show";
		characterDetailAnimations.ForEach((animation) => {
			animation.Play(characterDetailAnimName);
		});

		// Finished once the dialog callback has fired and no enabled slot animation is still
		// playing "CharacterDetail@Show"; disabled Animation components are not waited on.
		bool isCompleted = false;
		while(!isCompleted) {
			isCompleted = true;
			if (waitCount > 0) {
				isCompleted = false;
			} else {
				var playingCount = 0;
					characterDetailAnimations.ForEach((animation) => {
						if (animation.enabled && animation.IsPlaying(characterDetailAnimName)) {
							++ playingCount;
						}
					});

					if (playingCount > 0) {
						isCompleted = false;
					}
			}

			if (isCompleted) {
				break;
			}

			yield return null;
		}
	}

	protected override IEnumerator PlayHide() {
		var waitCount = 1;
		BasicDialogAnimationController.Hide(() => { waitCount--; });
		while (waitCount > 0) {
			yield return null;
		}
		ResetOffset();
	}
}
}
