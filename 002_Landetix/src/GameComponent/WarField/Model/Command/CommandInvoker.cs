using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Command
{
	/// <summary>
	/// Runs the commands handed to it: a command added during a frame starts on the next Update,
	/// and its callback runs once, when the command stops processing; the command's object is then
	/// destroyed.
	/// </summary>
	public class CommandInvoker : ModelBase, ICommandInvoker
	{
		private List<KeyValuePair<ICommand, Action>> addedCommands;
		private List<KeyValuePair<ICommand, Action>> processingCommands;

		public void Initialize()
		{
			addedCommands = new List<KeyValuePair<ICommand, Action>>();
			processingCommands = new List<KeyValuePair<ICommand, Action>>();
		}

		public void AddCommand(ICommand command, Action callback)
		{
			addedCommands.Add(new KeyValuePair<ICommand, Action>(command, callback));
		}

		public void Update()
		{
			if (processingCommands == null)
			{
				return;
			}
			List<KeyValuePair<ICommand, Action>> processing = processingCommands;
			processingCommands = new List<KeyValuePair<ICommand, Action>>();
			processing.ForEach(Advance);

			// Swapped out before the commands start, so one added by their callbacks waits a frame.
			List<KeyValuePair<ICommand, Action>> added = addedCommands;
			addedCommands = new List<KeyValuePair<ICommand, Action>>();
			added.ForEach(pair =>
			{
				StartCoroutine(pair.Key.Process());
				Advance(pair);
			});
		}

		private void Advance(KeyValuePair<ICommand, Action> pair)
		{
			if (pair.Key.IsProcessing)
			{
				processingCommands.Add(pair);
				return;
			}
			if (pair.Value != null)
			{
				pair.Value();
			}
			Destroy(pair.Key.GetGameObject());
		}
	}
}
