/*
 * Drives the two war field command dispatchers with a command that runs for a set number of
 * frames, and checks that a battle's enemy log survives a save and a load. Each dispatcher test
 * puts an invoker and a dispatcher on one game object, initializing the invoker before handing it
 * to the dispatcher. It then registers commands under a phase type, dispatches, and steps the
 * engine loop frame by frame.
 */
using System.Collections;
using System.Linq;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Command;
using UnityEngine;
using Xunit;
using WarFieldModel = Landetix.GameComponent.WarField.Model;
using WarFieldCommand = Landetix.GameComponent.WarField.Model.Command;

namespace Landetix.Tests
{
    // The war field's phases: the dispatcher runs a phase's commands through the invoker; a battle's save data.
    [Collection("Engine loop")]
    public class WarFieldBattleTests
    {
        /// <summary>
        /// Implements both war fields' command interfaces so one type serves both dispatcher tests;
        /// it is a component, so Command makes it with AddComponent.
        /// </summary>
        private sealed class FramesCommand : WarFieldModel.ModelBase, ICommand, WarFieldCommand.ICommand
        {
            public int Frames;
            public bool IsProcessing { get; private set; }

            /// <summary>
            /// IsProcessing turns true at the first MoveNext and false only after the last yield is
            /// resumed; with Frames 0 it is false again in the same step.
            /// </summary>
            public IEnumerator Process()
            {
                IsProcessing = true;
                for (int i = 0; i < Frames; i++) yield return null;
                IsProcessing = false;
            }
        }

        private static FramesCommand Command(int frames)
        {
            var command = new GameObject("Command").AddComponent<FramesCommand>();
            command.Frames = frames;
            return command;
        }

        [Fact]
        public void APhaseRunsItsCommandsTogetherAndCallsBackWhenTheLastEnds()
        {
            PlayerLoop.Reset();
            var dispatcherObject = new GameObject("CommandDispatcher");
            var invoker = dispatcherObject.AddComponent<CommandInvoker>();
            invoker.Initialize();
            var dispatcher = dispatcherObject.AddComponent<CommandDispatcher>();
            dispatcher.Initialize(invoker);
            FramesCommand quick = Command(1), slow = Command(4);
            // Two commands under one phase: the phase's callback waits for both, so slow, with
            // four frames, decides when turns counts.
            dispatcher.RegisterCommand(CommandType.BeginTurn, subject => quick);
            dispatcher.RegisterCommand(CommandType.BeginTurn, subject => slow);

            int turns = 0, mains = 0;
            dispatcher.Dispatch(CommandType.BeginTurn, null, () => turns++);
            dispatcher.Dispatch(CommandType.BeginMain, null, () => mains++);
            // BeginMain has no command registered, so its callback has run within three frames
            // while BeginTurn still waits on slow.
            for (int i = 0; i < 3; i++) PlayerLoop.Step();
            Assert.Equal(1, mains);
            Assert.Equal(0, turns);
            Assert.False(quick.IsProcessing);
            Assert.True(slow.IsProcessing);

            for (int i = 0; i < 4; i++) PlayerLoop.Step();
            // A destroyed Unity object converts to false, so these assert both commands were
            // destroyed once the phase called back.
            Assert.Equal(1, turns);
            Assert.False(quick);
            Assert.False(slow);
        }

        // A battle saved with its enemy battle log (its result set), loaded, keeps the result and saves the log again, on either war field.
        [Fact]
        public void ABattlesLogKeepsItsResultThroughALoadAndTheNextSave()
        {
            var battle = new WarFieldModel.Battle.Battle();
            // The result is set before saving, so the 2 read after loading can only have come
            // through the save data.
            battle.EnemyBattleLog.result = 2;
            var loaded = new WarFieldModel.Battle.Battle();
            loaded.LoadSaveData(battle.ToSaveData(), null);
            Assert.Equal(2, loaded.EnemyBattleLog.result);
            // Saving the loaded battle again must still write the log, not just keep the result in
            // memory.
            Assert.True(loaded.ToSaveData().ContainsKey("Log"));

            var npcBattle = new Landetix.GameComponent.NPCWarField.Model.Battle.Battle();
            npcBattle.EnemyBattleLog.result = 1;
            var npcLoaded = new Landetix.GameComponent.NPCWarField.Model.Battle.Battle();
            npcLoaded.LoadSaveData(npcBattle.ToSaveData(), null);
            Assert.Equal(1, npcLoaded.EnemyBattleLog.result);
            Assert.True(npcLoaded.ToSaveData().ContainsKey("Log"));
        }

        [Fact]
        public void TheWarFieldsPhaseCallsBackOnceItsLastCommandEndsAndDropsTheCommands()
        {
            PlayerLoop.Reset();
            var dispatcherObject = new GameObject("CommandDispatcher");
            var invoker = dispatcherObject.AddComponent<WarFieldCommand.CommandInvoker>();
            invoker.Initialize();
            var dispatcher = dispatcherObject.AddComponent<WarFieldCommand.CommandDispatcher>();
            dispatcher.Initialize(invoker);
            // Frame counts 1 and 4 as in the other dispatcher test; each lambda captures its own
            // command, so each registration returns a different one.
            var commands = new[] { 1, 4 }.Select(Command).ToList();
            commands.ForEach(command => dispatcher.RegisterCommand(WarFieldCommand.CommandType.BeginRound, subject => command));

            int rounds = 0;
            dispatcher.Dispatch(WarFieldCommand.CommandType.BeginRound, null, () => rounds++);
            for (int i = 0; i < 3; i++) PlayerLoop.Step();
            Assert.Equal(0, rounds);
            Assert.True(commands[1].IsProcessing);

            for (int i = 0; i < 4; i++) PlayerLoop.Step();
            Assert.Equal(1, rounds);
            // The same destroyed-converts-to-false check, over every registered command.
            Assert.All(commands, command => Assert.False(command));
        }
    }
}
