/*
 * Completes immediately without doing any work.
 */
using System.Collections;

namespace Landetix.GameComponent.NPCWarField.Command
{
	public class RestartUnitActionCommand : CommandBase
	{
		public override IEnumerator Execute()
		{
			yield break;
		}
	}
}
