/*
 * Plays a unit's disappear animation through its controller and finishes once that controller
 * reports completion through the callback.
 */
using System.Collections;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command.UnitCommand {
	/// <summary>
	/// Unit が消滅した。
	/// </summary>
	public class UnitDisappearedCommand : UnitCommandBase {
		public UnitDisappearedCommand() {
		}
		
		public override IEnumerator Execute() {
			var unit = Unit;
			var uc = WarFieldController.GetUnitControllerByUnit(unit);
			bool isDone = false;
			uc.Disappear(() => isDone = true);

			while (!isDone) {
				yield return null;
			}
		}
	}
}
