/*
 * Animates a unit's life change to the value from LastTotalRemainingLife through its controller
 * and waits for the callback before the command finishes.
 */
using System.Collections;

using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command.UnitCommand {
	/// <summary>
	/// Unit の Life が回復した。
	/// </summary>
	public class RecoverLifeCommand : UnitCommandBase {
		public RecoverLifeCommand() {
		}
		
		public override IEnumerator Execute() {
			IUnit unit = Unit;
			UnitController uc = WarFieldController.GetUnitControllerByUnit(unit);

			bool isDone = false;
			// The second argument passes true into ChangeLife, and the loop polls the flag each
			// frame until the callback sets it.
			uc.ChangeLife(unit.LastTotalRemainingLife(), true, () => isDone = true);
			while(! isDone){
				yield return null;
			}
		}
	}
}
