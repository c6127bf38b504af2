/*
 * Base for commands aimed at one player. SetSubject casts the subject to IPlayer and stores it in
 * Player, which is null when the subject is not a player.
 */
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.NPCWarField.Command.PlayerCommand
{
	public abstract class PlayerCommandBase : CommandBase
	{
		protected Model.IPlayer Player
		{
			get;
			private set;
		}

		public override void Initialize(WarFieldController controller, IModelBase subject)
		{
			base.Initialize(controller, subject);
		}

		protected override void SetSubject(IModelBase subject)
		{
			this.Player = (subject as Model.IPlayer);
		}
	}
}
