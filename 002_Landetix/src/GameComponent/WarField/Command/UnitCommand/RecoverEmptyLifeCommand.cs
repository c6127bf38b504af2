/*
 * Brings a unit with empty life back onto the field. It resumes the BGM and starts hiding the
 * recover button, then reactivates the unit's controller and attaches a voice player. If a unit is
 * currently selected, it clears the area, route and unit selection states. After that it plays the
 * appear effect, sound and voice alongside the unit's appear animation. It waits for each group of
 * callbacks in turn, and waits for the button hide last, so that hide runs in parallel with
 * everything else.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel;

using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command.UnitCommand {
	/// <summary>
	/// LifeがEmptyなLifePlateUnitを復活させる。
	/// </summary>
	public class RecoverEmptyLifeCommand : UnitCommandBase {
		public RecoverEmptyLifeCommand() {
		}
		
		public override IEnumerator Execute() {
			WarFieldController.GetComponent<WarFieldAudioController>().PlayBgm();

			IUnit recoveredUnit = Unit;

			// Recover EmptyLife ボタンを隠す
			// ここでの呼び出しはタップした直後の UI に反映させたいので WarFieldController ではなく、
			// UIRootController を直接呼び出す
			bool isRecoverEmptyLifeButtonHiding = true;
			WarFieldController.UIRootController.HideRecoverEmptyLife(recoveredUnit, () => isRecoverEmptyLifeButtonHiding = false);

			IWarField warField = WarField;
			IUnit attackingUnit = warField.AttackingUnit;
			IUnit defendingUnit = warField.DefendingUnit;
		
			// Appearの前にunitcontrollerをアクティブにしなければならない
			UnitController uc = WarFieldController.GetUnitControllerByUnit(recoveredUnit);
			// Unity cannot start coroutines on an inactive GameObject, and uc.StartCoroutine is
			// used below, so this activation must stay ahead of it.
			uc.gameObject.SetActive(true);

			//Appear前にVoicePlayerComponentを取得しておき復活時ボイスの再生準備を行う
			DeALAudioVoicePlayer voicePlayer = uc.gameObject.AddComponent<DeALAudioVoicePlayer>();
			// The voice player is set up with the main character's ID, so its audio bank can load
			// during the waits that follow.
			voicePlayer.Initialize((int)recoveredUnit.MainCharacter.CharacterID);

			// アニメーション同期のため、operate、selectable などの performing 状態が終わるのを待つ
			// このままだと、不正な状態のままで次のターンが始まり、行動不能状態になってしまう
			var player = WarField.GetCurrentPlayer();
			// The clean-up waits are skipped entirely when the current player has no current unit.
			if (player.Deck.CurrentUnit != null) {
				// Each hide call raises the counter before it starts and lowers it in its
				// callback. Route controllers are hidden without a callback and are not waited on.
				int waitCount = 0;

				waitCount++;
				WarFieldController.AreaSetController.HideSelectable(() => waitCount--);

				// 選択中の接続経路を消し、到着地点の選択肢を消す
				WarFieldController.ForEachAreaController(ac => {
					waitCount++;
					ac.HideSelectable(() => waitCount--);
					ac.GetConnectedRouteControllers().ForEach(rc => rc.HideSelectable());
				});

				// 現在行動している Unit の更新が止まるまで待つ
				waitCount++;
				WarFieldController.UnitSetController.HideCurrent(() => waitCount--);

				UnitController currentUnitController = WarFieldController.GetUnitControllerByUnit(player.Deck.CurrentUnit);
				// StopSelectable is started only when the current unit's object is active in the
				// hierarchy, and it runs on the recovered unit's controller.
				if (currentUnitController.gameObject.activeInHierarchy) {
					waitCount++;
					uc.StartCoroutine(currentUnitController.StopSelectable(() => waitCount--));
				}

				while (waitCount > 0) {
					yield return null;
				}
			}


			// エフェクトを生成する
			GameObject effectPrefab = ParticlePrefabManager.LoadPrefab("Prefabs/WarField/Effects/fx_corps_appear01");

			//サウンドバンクの読み込みを待つ
			if(voicePlayer != null){
				float wait = 3.0f;
				// Polls for the audio bank for at most about 3 seconds of scaled time, measured by
				// subtracting each frame's deltaTime. At 60 frames per second that is roughly 180
				// frames before it gives up.
				while(voicePlayer.AudioBank == null && wait > 0.0f){
					yield return null;
					wait -= Time.deltaTime;
				}
			}
			// 伝令マークが表示されるタイミングでエフェクトと復活サウンドを出す
			bool isRecoverEffectCompleted = false;
			AreaController areaController = WarFieldController.GetAreaControllerByAreaID(recoveredUnit.CurrentArea.ID);
			// The particle's own callback is empty. Completion of the effect is instead marked by
			// the fixed 1.8 second timer on the next line.
			WarFieldController.StartCoroutine(areaController.PlayParticle(effectPrefab, () => {}));
			WarFieldController.StartCoroutine(Wait(1.8f, () => isRecoverEffectCompleted = true));

			DeALAudio.Instance.Play("WarField3DSE", "AppearUnit");
			if (voicePlayer != null) {
				// The voice is played only if its bank arrived and is loaded, and the component is
				// removed when playback reports back. Otherwise it is destroyed at once, so it
				// never stays on the unit.
				if (voicePlayer.AudioBank != null && DeALAudio.Instance.IsBankLoaded(voicePlayer.AudioBank.BankName)) {
					voicePlayer.Play(16, (notice) => {
						GameObject.Destroy(voicePlayer);
					});
				} else {
					GameObject.Destroy(voicePlayer);
				}
			}

			bool isAppearRoutineCompleted = false;
			// Only the attacking unit uses the attacking appear animation. The defending unit and
			// any other unit share the plain Appear.
			if (attackingUnit == recoveredUnit) {
				WarFieldController.StartCoroutine(uc.AppearAttackingUnit(() => isAppearRoutineCompleted = true));
			} else if (defendingUnit == recoveredUnit) {
				WarFieldController.StartCoroutine(uc.Appear(() => isAppearRoutineCompleted = true));
			} else {
				WarFieldController.StartCoroutine(uc.Appear(() => isAppearRoutineCompleted = true));
			}

			// 演出が終わるのを待つ
			while (! (isAppearRoutineCompleted && isRecoverEffectCompleted)) {
				yield return null;
			}

			// Status icons are realigned only when the area holds no opponent units for the
			// recovered unit's player.
			List<IUnit> opponentUnits = recoveredUnit.CurrentArea.GetOpponentUnits(WarField.GetPlayerBySide(recoveredUnit.Side));
			if (opponentUnits.Count == 0) {
				bool isAligning = true;
				WarFieldController.StartCoroutine(uc.AlignStatusIcons(() => isAligning = false));
				while (isAligning) {
					yield return null;
				}
			}

			while (isRecoverEmptyLifeButtonHiding) {
				yield return null;
			}
		}

		/// <summary>
		/// Waits the given time, in scaled time, then invokes the callback. The callback must not
		/// be null.
		/// </summary>
		private IEnumerator Wait(float time, Action callback)
		{
			yield return new WaitForSeconds(time);
			callback();
		}
	}
}
