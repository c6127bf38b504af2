/*
 * On the last round (RemainingRound 1 or less), shows the round as 0 and waits for that update;
 * otherwise it does nothing.
 */
using System.Collections;

namespace Landetix.GameComponent.WarField.Command
{
	public class EndRoundCommand : CommandBase
	{
		public EndRoundCommand () { }

		public override IEnumerator Execute ()
		{
			if (WarField.RemainingRound <= 1) {
				bool isUpdatingRound = true;
				WarFieldController.UIRootController.UpdateRound (0, () => { isUpdatingRound = false; });
				while (isUpdatingRound)
					yield return null;
			}
		}
	}
}
