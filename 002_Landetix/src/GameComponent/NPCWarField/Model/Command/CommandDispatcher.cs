/*
 * Maps each command type to a list of builder functions, and on dispatch wraps the commands those
 * builders make for one subject into a single ParallelCommand on a child of this object's
 * GameObject, then queues it on the invoker given at Initialize. Initialize must run before
 * RegisterCommand or Dispatch, since it creates the builder map.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;
namespace Landetix.GameComponent.NPCWarField.Model.Command
{
    public class CommandDispatcher : ModelBase
    {
        /// <summary>
        /// Keyed by CommandType boxed as object. Each key keeps its builders in registration order,
        /// and registering the same builder twice makes it run twice per dispatch.
        /// </summary>
        private Dictionary<object, List<System.Func<IModelBase, ICommand>>> commandBuildersMap;
        private ICommandInvoker invoker;

        public CommandDispatcher()
        {
        }

        public void Initialize(ICommandInvoker invoker)
        {
            commandBuildersMap = new Dictionary<object, List<System.Func<IModelBase, ICommand>>>();
            this.invoker = invoker;
        }

        public void RegisterCommand(CommandType commandType,System.Func<IModelBase, ICommand> builder)
        {
            if (commandBuildersMap.ContainsKey(commandType))
            {
                commandBuildersMap[commandType].Add(builder);
            }
            else
            {
                commandBuildersMap.Add(commandType,new List<System.Func<IModelBase, ICommand>>(){builder});
            }
        }

        public void Dispatch(CommandType commandType,IModelBase subject,System.Action callback = null)
        {
            // A new child GameObject is made on every call, even when no builders are registered.
            // An unregistered type gives an empty ParallelCommand, which finishes as soon as the
            // invoker starts it.
            GameObject parallelCommandObj = new GameObject();
            parallelCommandObj.transform.parent = base.gameObject.transform;

            ParallelCommand parallelCommand = parallelCommandObj.AddComponent<ParallelCommand>();

            parallelCommandObj.name = parallelCommand.GetType().Name;

            // Initialize creates the command list, so it must come before AddCommand.
            parallelCommand.Initialize();
            
            if (commandBuildersMap.ContainsKey(commandType))
            {
                foreach(System.Func<IModelBase, ICommand> builder in commandBuildersMap[commandType])
                {
                    ICommand
                        command = builder.Invoke(subject);

                    parallelCommand.AddCommand(command);
                }
            }

            if (invoker != null)
            {
                // With no invoker, the ParallelCommand stays under this object unstarted and the
                // callback is not run.
                invoker.AddCommand(parallelCommand, callback);
            }
            else
            {
                Debug.Log("CommandInvoker is null");
            }
        }
    }
}
