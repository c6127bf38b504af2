/*
 * Begins a player's turn. Talk cut scenes whose Turn equals the current round are played after
 * background talk is stopped. When there are none, background talk starts if it is the user's
 * turn. For a player that is not auto, it plays a drum sound on the user side. It then aligns
 * status icons in every area where that player has more than one movable unit, waiting for all
 * alignments to finish.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Command
{
	public class BeginTurnCommand : CommandBase
	{
		public BeginTurnCommand()
		{
		}

		public override IEnumerator Execute()
		{
			IPlayer currentPlayer = this.WarField.GetCurrentPlayer();
			List<ICutScene> cutScenes = this.WarField.GetCutScenes(WarFieldEventType.Talk, (global::Landetix.Dao.MasterData.WarFieldEventMasterEntry eventMaster) => eventMaster.Turn == this.WarField.CurrentRound);
			BackgroundCharacterTalkController backgroundCharacterTalkController = WarFieldController.GetComponent<BackgroundCharacterTalkController>();
			if (cutScenes.Count > 0) {
				bool isStoppingTalk = true;
				backgroundCharacterTalkController.Stop(delegate()
				{
					isStoppingTalk = false;
				});
				while (isStoppingTalk) {
					yield return null;
				}
				bool isPlayingCutScene = true;
				WarFieldController.PlayCutScene(cutScenes, delegate()
				{
					isPlayingCutScene = false;
				});
				while (isPlayingCutScene) {
					yield return null;
				}
			} else if (currentPlayer.Side == Side.User) {
				backgroundCharacterTalkController.Play(null);
			}
			if (!currentPlayer.IsAuto) {
				if (currentPlayer.Side == Side.User) {
					TeldaRel.Singleton<DeALAudio>.Instance.Play("Common3DSE", "Drum2", null);
				}
				// Groups the player's movable units by current area ID. For example, two movable
				// units in area 5 and one in area 7 give {5: 2 units, 7: 1 unit}.
				Dictionary<uint, List<IUnit>> unitsByAreaID = new Dictionary<uint, List<IUnit>>();
				currentPlayer.Deck.UnitsOnAnyArea().ForEach(delegate(IUnit unit)
				{
					if (unit.CanMove()) {
						if (!unitsByAreaID.ContainsKey(unit.CurrentArea.ID)) {
							unitsByAreaID.Add(unit.CurrentArea.ID, new List<IUnit>());
						}
						unitsByAreaID[unit.CurrentArea.ID].Add(unit);
					}
				});
				List<UnitController> unitControllers = new List<UnitController>();
				foreach (List<IUnit> unitsOnSameArea in unitsByAreaID.Values) {
					// Only areas with two or more movable units are aligned, through the
					// controller of the first unit listed there; a missing controller skips that
					// area.
					if (unitsOnSameArea.Count > 1) {
						UnitController uc = WarFieldController.GetUnitControllerByUnit(unitsOnSameArea[0]);
						if (uc != null) {
							unitControllers.Add(uc);
						}
					}
				}
				if (unitControllers.Count > 0) {
					WarFieldController.StartUnitAlignment();
					// Each alignment coroutine decrements the counter when it finishes, and the
					// turn continues only after all have reported back.
					int remaining = unitControllers.Count;
					foreach (UnitController uc in unitControllers) {
						uc.StartCoroutine(uc.AlignStatusIcons(delegate()
						{
							remaining--;
						}));
					}
					while (remaining > 0) {
						yield return null;
					}
				}
			}
			yield break;
		}
	}
}
