using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Controller {
	/// <summary>
	/// Plays the lost-battle sequence for this unit once it falls: red status icon, cut-in, icon
	/// fade, and the winner's advance when it takes the area.
	/// </summary>
	public class UnitDefeatAnimationController : GameBehaviour {
		private GameObject				statusIconGameObject;
		private UnitAppearanceController appearanceController;
		private WarFieldController		warFieldController;
		
		private Landetix.GameComponent.WarField.Model.IUnit	unit;
		
		
		public void Initialize (UnitController unitController, WarFieldController warFieldController) {
			unit				= unitController.Unit;
			statusIconGameObject				= unitController.StatusIcon;
			appearanceController = unitController.GetComponent<UnitAppearanceController>();
			this.warFieldController	= warFieldController;
		}

		/// <summary>
		/// The callback runs only after every step, including the opponent's advance and
		/// icon-follow, has finished.
		/// </summary>
		public void Play (UnitController opponentUnitController,  bool advanceAttackingUnit, System.Action callback) {
			base.StartCoroutine( this.PlayRoutine(opponentUnitController, advanceAttackingUnit, callback) );
		}
		
		private IEnumerator PlayRoutine (UnitController opponentUnitController,  bool advanceAttackingUnit, System.Action callback) {
			GameObject cutInPrefab = Resources.Load<GameObject>("Prefabs/WarField/CutIn/LostBattle");
			
			// Short pause before the sequence starts.
			yield return new WaitForSeconds(0.3f);

			// Starts true so the final wait does not block when the opponent is not advancing.
			bool isOpponentAdvanced = true;
			bool startStatusIconFollowingBody = false;
			// Since the condition in which the attacking unit is advancing is that there're no opponent units in the area,
			// this conditional branch includes another one instruction only for the attacking unit.
			if (opponentUnitController != null) {
				// Units still left in this unit's area that oppose the winner's player; zero means
				// the area is cleared.
				List<Landetix.GameComponent.WarField.Model.IUnit>	others	= this.unit.CurrentArea.GetOpponentUnits(warFieldController.WarField.GetPlayerBySide(opponentUnitController.Unit.Side));
				
				// Once this unit annihilates all of the unit in an area, it advances to the area.
				if (others.Count == 0 && advanceAttackingUnit) {
					startStatusIconFollowingBody = true;
					
					// if this unit attacked, and even so this unit advanced to the area in which it won,
					// that means the enemy unit has to evacuate.
					if (warFieldController.WarField.AttackingUnit == opponentUnitController.Unit && opponentUnitController.Unit.CurrentArea != opponentUnitController.Unit.LastArea) {
						// Reset before the coroutine starts so the final wait holds until the
						// advance callback fires.
						isOpponentAdvanced = false;
						opponentUnitController.StartCoroutine( opponentUnitController.AdvanceAfterBattle(delegate{
							isOpponentAdvanced = true;
						}));
					}
				}
			}

			// Change the color of status icon which represents the unit
			bool isStatusColorChanged = false;
			// Turns red over 4/30 s, about four frames at 30 fps.
			appearanceController.ChangeStatusIconColor(Color.red, 4.0f/30.0f, delegate{
				isStatusColorChanged = true;
			});
			while (isStatusColorChanged == false) {
				yield return null;
			}
			
			bool isStatusHidden = false;
			// Runs over 1 second alongside the cut-in; its completion is only awaited after the
			// cut-in ends.
			base.StartCoroutine( appearanceController.DisappearStatusIcon(delegate{
				isStatusHidden = true;
			}, 1.0f) );
			
			// Cut-in
			GameObject curInGameObject = NGUITools.AddChild(statusIconGameObject, cutInPrefab);
			LostBattleCutInController cutInController = curInGameObject.GetComponent<LostBattleCutInController>();
			// The cut-in is parented to the status icon so it appears where that icon is.
			cutInController.Initialize(false);
			
			bool isDone = false;
			cutInController.Play(delegate{
				isDone = true;
			});
			
			while (isDone == false) {
				yield return null;
			}

			// Removed before the final wait so the cut-in does not linger while the advance
			// finishes.
			NGUITools.Destroy(curInGameObject);
			
			// You need to wait till the each instructions for the attacking unit and for the opponent units.
			while (isStatusHidden == false || isOpponentAdvanced == false) {
				yield return null;
			}
			
			// if this unit attacked and advanced to the area in which it won,
			// this unit starts following of its status icon
			if (startStatusIconFollowingBody) {
				bool isFollowDone = false;
				// Only reached when opponentUnitController is non-null, since the flag is set
				// inside that branch.
				opponentUnitController.StartCoroutine( opponentUnitController.StartStatusIconFollowingBodyRoutine(delegate{
					isFollowDone = true;
				}));

				while (isFollowDone == false) {
					yield return null;
				}
			}
			
			if (callback != null) {
				callback();
			}
			yield break;
		}
		
	}
}
