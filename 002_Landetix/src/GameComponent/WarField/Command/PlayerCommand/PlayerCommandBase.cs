/*
 * Base for player commands; keeps the command's subject as an IPlayer.
 */
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command.PlayerCommand
{
	public abstract class PlayerCommandBase : CommandBase
	{
		protected IPlayer Player { get; private set; }
		
		public override void Initialize(WarFieldController controller, ModelBase subject)
		{
			base.Initialize(controller, subject);
		}
		
		protected override void SetSubject(ModelBase subject)
		{
			// An as-cast, so a subject that is not an IPlayer leaves Player null.
			Player = subject as IPlayer;
		}
	}
}
