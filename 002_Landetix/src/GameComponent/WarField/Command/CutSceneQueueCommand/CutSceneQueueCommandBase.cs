/*
 * Base for commands on a cut-scene queue: the subject given to Initialize is kept as the queue, or
 * as null when it is not an ICutSceneQueue.
 */
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command.CutSceneQueueCommand
{
	public abstract class CutSceneQueueCommandBase : CommandBase
	{
		protected CutSceneQueueCommandBase () { }

		protected ICutSceneQueue CutSceneQueue { get; private set; }

		public override void Initialize (WarFieldController controller, ModelBase subject)
		{
			base.Initialize (controller, subject);
		}

		protected override void SetSubject (ModelBase subject)
		{
			CutSceneQueue = subject as ICutSceneQueue;
		}
	}
}
