/*
 * Aborts the war-field controller and completes immediately.
 */
using System.Collections;

namespace Landetix.GameComponent.WarField.Command
{
    public class FatalErrorCommand : CommandBase
	{
        public FatalErrorCommand() { }

		public override IEnumerator Execute()
		{
			WarFieldController.Abort();
            yield break;
        }
    }
}
