using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Command
{
	/// <summary>
	/// Runs all its child commands at once; it is done when every child has stopped processing,
	/// and then destroys the children's objects.
	/// </summary>
	public class ParallelCommand : ModelBase, ICommand
	{
		private List<ICommand> commands;

		public bool IsProcessing { get; private set; }

		public void Initialize()
		{
			commands = new List<ICommand>();
		}

		public void AddCommand(ICommand command)
		{
			commands.Add(command);
		}

		public IEnumerator Process()
		{
			IsProcessing = true;
			commands.ForEach(command => StartCoroutine(command.Process()));
			while (commands.Exists(command => command.IsProcessing))
			{
				yield return null;
			}
			commands.ForEach(command => Destroy(command.GetGameObject()));
			IsProcessing = false;
		}
	}
}
