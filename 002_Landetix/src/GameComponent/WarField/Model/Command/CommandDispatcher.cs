/*
 * Keeps a map from command type to the builder functions registered for it. Dispatch turns one
 * type and subject into a single ParallelCommand on a new child GameObject, adding one sub-command
 * per builder in registration order. It then queues that command with the invoker along with the
 * callback. Initialize must run before RegisterCommand or Dispatch, since it creates the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Command {
	public class CommandDispatcher : ModelBase {
		private Dictionary<object, List<Func<ModelBase, ICommand>>> commandBuildersMap;
		private ICommandInvoker invoker;

		public CommandDispatcher () {
		}

		public void Initialize (ICommandInvoker invoker) {
			commandBuildersMap = new Dictionary<object, List<Func<ModelBase, ICommand>>> ();
			this.invoker = invoker;
		}

		/// <summary>
		/// Registering the same type again adds another builder, so each dispatch of that type runs
		/// all of them.
		/// </summary>
		public void RegisterCommand (CommandType commandType, Func<ModelBase, ICommand> builder) {
			if (commandBuildersMap.ContainsKey (commandType)) {
				commandBuildersMap [commandType].Add (builder);
			} else {
				commandBuildersMap.Add (commandType, new List<Func<ModelBase, ICommand>> () { builder });
			}
		}

		/// <summary>
		/// An unregistered type still yields an empty ParallelCommand. Without an invoker the
		/// command object stays under this object and the callback is never handed on.
		/// </summary>
		public void Dispatch (CommandType commandType, ModelBase subject, Action callback) {
			GameObject commandGameObject = new GameObject ();
			commandGameObject.transform.parent = gameObject.transform;
			ParallelCommand command = commandGameObject.AddComponent<ParallelCommand>();
			commandGameObject.name = command.GetType ().Name;
			command.Initialize ();
			if (commandBuildersMap.ContainsKey (commandType)) {
				foreach (Func <ModelBase, ICommand> builder in commandBuildersMap[commandType]) {
					ICommand subCommand = builder (subject);
					command.AddCommand (subCommand);
				}
			}
			if (invoker != null) {
				invoker.AddCommand (command, callback);
			} else {
				Debug.Log ("CommandInvoker is null");
			}
		}
	}
}
