/*
 * Runs grouped commands side by side. Process starts each command's coroutine on this component
 * and checks once per frame until none reports IsProcessing. It then destroys each child command's
 * GameObject and clears its own IsProcessing. Initialize creates the list, so it must come before
 * AddCommand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.NPCWarField.Model.Command
{
    public class ParallelCommand : ModelBase,ICommand
    {
        public bool IsProcessing { get; private set; }

        private List<ICommand> commands;

        public ParallelCommand()
        {
        }

        public void Initialize()
        {
            commands = new List<ICommand>();
        }

        public void AddCommand(ICommand command)
        {
            commands.Add(command);
        }

        public virtual IEnumerator Process()
        {
            IsProcessing = true;

            commands.ForEach((ICommand command) =>
            {
                StartCoroutine(command.Process());
            });

            // With no commands, isDone stays true and the loop exits before any yield, so Process
            // finishes inside the StartCoroutine call.
            while (true)
            {
                bool isDone = true;
                commands.ForEach((ICommand command) =>
                {
                    if (command.IsProcessing)
                    {
                        isDone = false;
                    }
                });

                if (isDone)
                {
                    break;
                }
                yield return null;
            }
            commands.ForEach((ICommand command) =>
            {
                Destroy(command.gameObject);
            });

            IsProcessing = false;
        }
    }
}
