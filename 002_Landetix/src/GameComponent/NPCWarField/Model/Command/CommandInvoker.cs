/*
 * Runs queued commands as coroutines on this component and calls each one's callback once it stops
 * processing. AddCommand only queues a command with its callback. Update, called once per frame by
 * Unity, first sweeps the commands already running and then starts those queued since, so a new
 * command starts on the next Update at the earliest. A finished command has its callback run and
 * its GameObject destroyed. Initialize creates both lists, so it must run before AddCommand.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.NPCWarField.Model.Command
{
    public class CommandInvoker : ModelBase,ICommandInvoker
    {
        private List<CommandContainer> addedCommands;
        private List<CommandContainer> processingCommands;

        public CommandInvoker()
        {
        }
        public void Initialize()
        {
            addedCommands = new List<CommandContainer>();
            processingCommands = new List<CommandContainer>();
        }

        public void AddCommand(ICommand command, System.Action callback)
        {
            addedCommands.Add(new CommandContainer(command,callback));
        }

        public virtual void Update()
        {
            if (processingCommands != null && processingCommands.Count > 0)
            {
                // Building a new list keeps ForEach from changing the list it iterates, and it
                // carries over only the commands still running.
                List<CommandContainer> processing = new List<CommandContainer>();
                processingCommands.ForEach((CommandContainer commandContainer) =>
                {
                    if (commandContainer.Command.IsProcessing)
                    {
                        processing.Add(commandContainer);
                    }
                    else
                    {
                        if (commandContainer.Callback != null)
                        {
                            commandContainer.Callback();
                        }
                        Destroy(commandContainer.Command.gameObject);
                    }
                });

                processingCommands = processing;
            }
            // The queue is swapped for a fresh list before the loop. A command added by a callback
            // during this pass therefore waits for the next Update and does not alter the list
            // being iterated.
            List<CommandContainer> added = addedCommands;
            if (added != null && added.Count > 0)
            {
                addedCommands = new List<CommandContainer>();
                added.ForEach((CommandContainer commandContainer) =>
                {
                    // StartCoroutine runs Process up to its first yield before it returns. A
                    // command that never yields is already finished here, and it completes in this
                    // same Update.
                    StartCoroutine(commandContainer.Command.Process());

                    if (commandContainer.Command.IsProcessing)
                    {
                        processingCommands.Add(commandContainer);
                    }
                    else
                    {
                        if (commandContainer.Callback != null)
                        {
                            commandContainer.Callback();
                        }
                        Destroy(commandContainer.Command.gameObject);
                    }
                });
            }
        }

        /// <summary>
        /// Pairs a command with the optional callback to run once it finishes.
        /// </summary>
        private class CommandContainer
        {
            public ICommand Command { get; set; }
            public System.Action Callback { get; private set; }

            public CommandContainer(ICommand command, System.Action callback)
            {
                Command = command;
                Callback = callback;
            }
        }
    }
}
