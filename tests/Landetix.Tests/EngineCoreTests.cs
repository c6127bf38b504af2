using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Inventory.Utility;
using Landetix.GameComponent.RankMatch.BattleResult;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The game's scripts run by the engine stand-in's loop: lifecycle, coroutines, Instantiate.
    [Collection("Engine loop")]
    public class EngineCoreTests
    {
        /// <summary>
        /// A state whose enter and exit transitions each yield null frames times, so each spends
        /// that many frames; with 0 frames the coroutine finishes at once.
        /// </summary>
        private sealed class CountedState : InventoryStateBase
        {
            private readonly string name;
            private readonly int frames;

            public CountedState(string name, int frames) { this.name = name; this.frames = frames; }

            public override string StateName => name;

            public override IEnumerator OnEnterTransition()
            {
                for (int i = 0; i < frames; i++) yield return null;
            }

            public override IEnumerator OnExitTransition() => OnEnterTransition();
        }

        [Fact]
        public void StateSwitchRunsOverFramesAndStopsWithItsHost()
        {
            PlayerLoop.Reset();
            var host = new GameObject("Inventory").AddComponent<BattleBGClearColor>();
            var machine = new InventoryStateMachine();
            // ChangeState with no name lands on List, the state added with true.
            machine.AddState(new CountedState("List", 1), true);
            machine.AddState(new CountedState("Detail", 2));

            // The switch is flagged before any frame runs, because it runs as a coroutine on host.
            machine.ChangeState(host);
            Assert.True(machine.IsStateSwitching());
            PlayerLoop.Step();
            Assert.False(machine.IsStateSwitching());
            Assert.Equal("List", machine.CurrentState.StateName);

            // Exit "List" (1 frame), enter "Detail" (2 frames): done on the third frame.
            machine.ChangeState(host, "Detail");
            for (int i = 0; i < 2; i++) PlayerLoop.Step();
            // Two frames in, Detail's enter still has one yield left.
            Assert.True(machine.IsStateSwitching());
            PlayerLoop.Step();
            Assert.False(machine.IsStateSwitching());
            Assert.Equal("Detail", machine.CurrentState.StateName);

            // A switch whose host is deactivated stops where it is.
            machine.ChangeState(host, "List");
            // With its host deactivated the switch never advances, so the flag stays set and the
            // current state stays Detail even after ten frames.
            host.gameObject.SetActive(false);
            for (int i = 0; i < 10; i++) PlayerLoop.Step();
            Assert.True(machine.IsStateSwitching());
            Assert.Equal("Detail", machine.CurrentState.StateName);
        }

        [Fact]
        public void InstantiatedLayoutMovesItsOwnPanelsOnUpdate()
        {
            PlayerLoop.Reset();
            var prefab = new GameObject("Layout");
            var layout = prefab.AddComponent<PanelLayoutController>();
            GameObject Child(string name, float x)
            {
                var go = new GameObject(name);
                go.transform.SetParent(prefab.transform, false);
                go.transform.localPosition = new Vector3(x, 0f, 0f);
                return go;
            }
            // The fields the engine's editor fills in.
            void Set(string field, object value) =>
                typeof(PanelLayoutController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(layout, value);
            Set("panel1Object", Child("Panel1", 0f));
            Set("panel2Object", Child("Panel2", 0f));
            Set("panel3Object", Child("Panel3", 0f));
            // Layout2 positions are -100 and 100; layout3 positions are -200, 0 and 200.
            Set("layout2Object", new List<GameObject> { Child("A", -100f), Child("B", 100f) });
            Set("layout3Object", new List<GameObject> { Child("C", -200f), Child("D", 0f), Child("E", 200f) });
            // The original's update is off so only the copy moves panels; the last asserts check
            // the original kept Panel2 shown and Panel1 at 0.
            layout.isUpdate = false;
            var copy = Object.Instantiate(layout);
            copy.isUpdate = true;

            // One frame runs the copy's Update, which applies the two-slot layout: Panel1 to -100,
            // Panel3 to 100, Panel2 hidden.
            PlayerLoop.Step();

            var panels = copy.transform;
            Assert.Equal(-100f, copy.GetPanel1().transform.localPosition.x);
            Assert.Equal(100f, copy.GetPanel3().transform.localPosition.x);
            Assert.False(copy.GetPanel2().activeSelf);
            // The clone's fields point at its own children, not at the prefab's.
            Assert.Same(panels.Find("Panel2").gameObject, copy.GetPanel2());
            Assert.True(layout.GetPanel2().activeSelf);
            Assert.Equal(0f, layout.GetPanel1().transform.localPosition.x);
            Assert.Equal("Layout(Clone)", copy.name);
        }
    }
}
