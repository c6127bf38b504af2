/*
 * Tests of several game components driven frame by frame through a stepped engine loop. Each test
 * resets PlayerLoop, builds GameObjects and components, advances frames with Steps or
 * PlayerLoop.Step, and asserts on the state that results. Nested fakes (RecordingState,
 * WinBonusStatus, DeckPickingPvp) stand in for collaborators and record what the code under test
 * did to them. The helpers Inactive and SetFields build objects inactive and write their private
 * fields by reflection before the objects wake. Master data added to the heap is removed in a
 * finally block so later tests in the "Engine loop" collection don't see it; tests in one xUnit
 * collection never run in parallel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.AdventCalendar.State;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Pvp.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Deck.Controller;
using Landetix.Dao.PlayerData;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using System.Reflection;
using Landetix.GameComponent.RankMatch;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The events: the advent calendar's state machine, the rank match camera moving between its preset points,
    // the rank match torches showing the battle power, a pvp opponent's reward and its resume.
    [Collection("Engine loop")]
    public class EventsTests
    {
        /// <summary>
        /// A state component that writes "enter X" and "exit X" into a shared Log and counts its
        /// OnUpdate calls. The test uses these to check the order of transitions and which state is
        /// being updated. Log must be assigned before the machine enters the state, because Log.Add
        /// would throw on null.
        /// </summary>
        private sealed class RecordingState : GameBehaviour, IState<AdventCalendarState>
        {
            public AdventCalendarState Value;
            public List<string> Log;
            public int Updates;

            public AdventCalendarState State => Value;

            public void Initialize(IStateManager<AdventCalendarState> stateManager) { }

            /// <summary>
            /// The coroutine logs and then yields once, so entering a state takes at least one
            /// frame to finish. That is why the test steps several frames before it checks the
            /// state.
            /// </summary>
            public IEnumerator OnEnter()
            {
                Log.Add("enter " + Value);
                yield return null;
            }

            public void OnUpdate() => Updates++;

            public IEnumerator OnExit()
            {
                Log.Add("exit " + Value);
                yield return null;
            }
        }

        /// <summary>
        /// Advances the engine loop by exactly n frames; a value of zero or less runs nothing.
        /// </summary>
        private static void Steps(int n)
        {
            for (int i = 0; i < n; i++) PlayerLoop.Step();
        }

        [Fact]
        public void CalendarStateMachineLeavesTheOldStateBeforeEnteringTheNewOneUnderATouchGuard()
        {
            // Clears objects and coroutines left over from earlier tests in the collection, so
            // frame counts start fresh.
            PlayerLoop.Reset();
            var log = new List<string>();
            var go = new GameObject("AdventCalendar");
            // Both states sit on the machine's own GameObject. The test expects the machine to
            // find each one by its State value, which the Assert.Same check below confirms.
            var machine = go.AddComponent<AdventCalendarStateController>();
            var open = go.AddComponent<RecordingState>();
            open.Value = AdventCalendarState.Open;
            open.Log = log;
            var wait = go.AddComponent<RecordingState>();
            wait.Value = AdventCalendarState.WaitInput;
            wait.Log = log;

            machine.Initialize();
            machine.Open();
            // Open's OnEnter yields once, so two frames are enough for its entry to complete.
            Steps(2);
            Assert.Equal(AdventCalendarState.Open, machine.State);
            Assert.Same(wait, machine.GetStateController(AdventCalendarState.WaitInput));

            machine.Change(AdventCalendarState.WaitInput);
            // The guard is checked straight after Change, before any frame runs, so it must be
            // raised synchronously. It is dropped once the transition finishes, as the check after
            // the four steps shows.
            Assert.True(TouchGuardManager.IsNGUIGuarded);
            // Takes a snapshot of Open's update count. Once the change has run, Open gets no
            // further OnUpdate calls while WaitInput gets at least one.
            int openUpdates = open.Updates;
            Steps(4);
            Assert.Equal(new[] { "enter Open", "exit Open", "enter WaitInput" }, log);
            Assert.Equal(AdventCalendarState.WaitInput, machine.State);
            Assert.False(TouchGuardManager.IsNGUIGuarded);
            Assert.Equal(openUpdates, open.Updates);
            Assert.True(wait.Updates > 0);

            // A state with no component is ignored.
            machine.Change(AdventCalendarState.ShowHelp);
            // ShowHelp has no component. After two frames the state is still WaitInput and the log
            // still has three entries, so WaitInput was not exited either.
            Steps(2);
            Assert.Equal(AdventCalendarState.WaitInput, machine.State);
            Assert.Null(machine.GetStateController(AdventCalendarState.ShowHelp));
            Assert.Equal(3, log.Count);
        }

        [Fact]
        public void RankMatchCameraEasesToThePresetPointAndIgnoresAnUnknownIndex()
        {
            PlayerLoop.Reset();
            var go = new GameObject("Rmc3DCamera");
            var player = go.AddComponent<Rmc3DCameraAnimePlayer>();
            // The test expects adding the player to have put a Camera on the same GameObject.
            var camera = go.GetComponent<Camera>();
            camera.transform.position = Vector3.zero;
            camera.fieldOfView = 60f;
            // Points are matched by their index field, not by array position. Play(1) targets the
            // first point, and 99 matches no point.
            player.Initialize(new[]
            {
                new Rmc3DCameraPoint { index = 1, position = new Vector3(0f, 10f, 0f), fov = 30f },
                new Rmc3DCameraPoint { index = 2, position = new Vector3(5f, 0f, 0f), fov = 40f },
            });

            // The move lasts 0.3 seconds. After two frames both y and field of view lie strictly
            // between start and target, for example fov between 60 and 30. After 12 more frames
            // both sit exactly on the target.
            player.Play(1, 0.3f);
            Steps(2);
            Assert.InRange(camera.transform.position.y, 0.01f, 9.99f);
            Assert.InRange(camera.fieldOfView, 30.01f, 59.99f);
            Steps(12);
            Assert.Equal(new Vector3(0f, 10f, 0f), camera.transform.position);
            Assert.Equal(30f, camera.fieldOfView);

            // An index with no point leaves the camera where it is, even after three frames.
            player.Play(99);
            Steps(3);
            Assert.Equal(new Vector3(0f, 10f, 0f), camera.transform.position);

            // A zero duration puts the camera on the target within a single frame.
            player.Play(2, 0f);
            Steps(1);
            Assert.Equal(new Vector3(5f, 0f, 0f), camera.transform.position);
            Assert.Equal(40f, camera.fieldOfView);
        }

        [Fact]
        public void RankMatchTorchesBurnLeftToRightUpToTheBattlePowerOnlyWhileShown()
        {
            PlayerLoop.Reset();
            var objs = new List<GameObject>();
            // The torches are created in x order 20, 0, 10. The assertions read index 0 as Torch0,
            // 1 as Torch10 and 2 as Torch20, so the container orders them left to right by x
            // position and not by list order.
            foreach (float x in new[] { 20f, 0f, 10f })
            {
                var torch = new GameObject("Torch" + x);
                torch.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
                torch.transform.position = new Vector3(x, 0f, 0f);
                objs.Add(torch);
            }
            var container = new GameObject("Torches").AddComponent<Rmc3DTorchContainer>();
            container.Initialize(objs);
            // Reads an Rmc3DTorch component that the test never adds to the torches itself.
            Func<int, bool> firing = i => container.GetTorchGameObject(i).GetComponent<Rmc3DTorch>().Firing;

            container.UpdateDisplayByBattlePowerNum(2);
            Steps(30);
            // Before Show, a battle power update lights nothing, even after 30 frames.
            Assert.Null(container.GetTorchGameObjectLastBurned());

            container.Show(0f);
            container.UpdateDisplayByBattlePowerNum(2);
            // Torches light one at a time. Two frames after Show(0) only the leftmost fires; 30
            // frames later the first two fire, matching a power of 2.
            Steps(2);
            Assert.True(firing(0));
            Assert.False(firing(1));
            Steps(30);
            Assert.Equal(new[] { true, true, false }, new[] { firing(0), firing(1), firing(2) });
            Assert.Equal("Torch10", container.GetTorchGameObjectLastBurned().name);

            // A power of 9 is more than the three torches, so it stops at all three and the last
            // one burned is the rightmost, Torch20.
            container.UpdateDisplayByBattlePowerNum(9);
            Steps(40);
            Assert.Equal("Torch20", container.GetTorchGameObjectLastBurned().name);
            // A power of 0 puts out every torch.
            container.UpdateDisplayByBattlePowerNum(0);
            Steps(40);
            Assert.Equal(new[] { false, false, false }, new[] { firing(0), firing(1), firing(2) });
        }

        /// <summary>
        /// A status in which only the win streak (3) and its money bonus rate (0.25) are non-zero,
        /// so the opponent's bonus depends on these two values alone.
        /// </summary>
        private sealed class WinBonusStatus : IPvpUserStatus
        {
            public int Point => 0;
            public int LastPoint => 0;
            public int BattleCount => 0;
            public int WinCount => 0;
            public int ConsecutiveWinCount => 3;
            public double ConsecutiveWinCountMoneyBonusRate => 0.25;
            public bool HasPurgedOldBattleLog => false;
            public long? FirstBattleAt => null;
            public void PurgedOldBattleLog() { }
            public void FinishBattle(bool didUserWin, IPvpOpponent opponent) { }
            public void FinishTutorial(int tutorialType) { }
            public bool IsTutorialFinished(int tutorialType) => false;
            public int GetCurrentPointRange() => 0;
            public int GetPointRangeByPoint(int point) => 0;
        }

        [Fact]
        public void PvpOpponentTakesItsGradesRewardWithTheWinBonusRoundedDownAndResumesFromItsSaveData()
        {
            PlayerLoop.Reset();
            // The master is stored under its type name, and the same key removes it in the finally
            // block.
            string key = typeof(PvpEventRatingRewardMappingMaster).ToString();
            // Both rows have grade "A". The row for event 8 must be skipped, because the opponent
            // below belongs to event 7 and takes 30 points and 1001 money.
            TeldaRel.Transaction.HeapManager.Add(key, new PvpEventRatingRewardMappingMaster(new ArrayList
            {
                new Hashtable { { "id", 1 }, { "event_id", 8 }, { "money", 9 }, { "point", 9 }, { "rating_grade", "A" } },
                new Hashtable { { "id", 2 }, { "event_id", 7 }, { "money", 1001 }, { "point", 30 }, { "rating_grade", "A" } },
            }));
            try
            {
                var go = new GameObject("Opponent");
                var unit = new GameObject("Unit");
                unit.transform.parent = go.transform;
                // A PvpUnit child with an empty character list, which gives the opponent no main
                // character.
                unit.AddComponent<PvpUnit>().Initialize(1, new List<IPvpCharacter>());
                var opponent = go.AddComponent<PvpEventOpponent>();
                // Worked number: 1001 × 0.25 = 250.25, rounded down to a bonus of 250, and 1001 +
                // 250 = 1251 available money.
                opponent.Initialize(7, 2, 42u, 3, 1500, 1400, "A", 1450, 1350, new WinBonusStatus());
                Assert.Equal(30, opponent.AvailablePoint);
                Assert.Equal(250, opponent.ConsecutiveWinCountBonusMoney);
                Assert.Equal(1251, opponent.AvailableMoney);
                // No main character: three of the four sub slots 2..5 are disclosed.
                Assert.Equal(3, opponent.DisclosedSlots.Count);
                Assert.All(opponent.DisclosedSlots, slot => Assert.InRange(slot, 2, 5));

                var resumed = new GameObject("Resumed").AddComponent<PvpEventOpponent>();
                // Builds a second opponent from the first one's save data. Index, user id, rank,
                // money, bonus, rating and disclosed slots must all survive the round trip.
                resumed.Initialize(opponent.ToSaveData());
                Assert.Equal((2, 42u, 3, 1251, 250, 1400), (resumed.Index, resumed.UserID, resumed.Rank, resumed.AvailableMoney, resumed.ConsecutiveWinCountBonusMoney, resumed.Rating));
                Assert.Equal(opponent.DisclosedSlots, resumed.DisclosedSlots);

                // An unknown grade earns nothing, and a zero bonus is left out of the save data.
                opponent.Initialize(7, 2, 42u, 3, 1500, 1400, "Z", 1450, 1350, new WinBonusStatus());
                // With grade "Z" no row matches, so both points and money are zero. The bonus 0 ×
                // 0.25 is then zero too, and the next check shows it is left out of the save data.
                Assert.Equal((0, 0), (opponent.AvailablePoint, opponent.AvailableMoney));
                Assert.False(opponent.ToSaveData().ContainsKey("ConsecutiveWinCountBonusMoney"));
            }
            finally
            {
                TeldaRel.Transaction.HeapManager.Remove(key);
            }
        }
        /// <summary>
        /// A pvp behaviour whose only effect is to record deck selection calls. Every other member
        /// is a no-op that returns false.
        /// </summary>
        private sealed class DeckPickingPvp : GameBehaviour, IPvpBehaviour
        {
            public List<string> Calls = new List<string>();
            public void Run(Action onAfterEnterLaunchFinished) { }
            public bool SelectOpponent(IPvpOpponent opponent) => false;
            public bool DeselectOpponent() => false;
            public bool DecideOpponentSelection() => false;
            public bool CancelOpponent() => false;
            public bool DecideBattlePower(int battlePower) => false;
            public void FinishBattle(Landetix.Model.Battle.BattleResult battleResult) { }
            public bool FinishResult() => false;
            public void StartDeckSelection() { }
            public void CancelDeckSelection() => Calls.Add("cancel");
            public void DeckSelected(byte deckID) => Calls.Add("selected " + deckID);
            public void TransitToDeckOrganize(byte deckID) { }
            public void StartBattleLog() { }
            public void LeaveBattleLog() { }
            public bool ReplayBattle() => false;
            public void ShowCharacterDetail(Landetix.Model.Character.ISpecialFeatureUserCharacter userCharacter) { }
        }

        /// <summary>
        /// Creates the object already inactive and only then sets its parent. Components added
        /// afterwards don't wake until the object is activated, which leaves room for SetFields.
        /// </summary>
        private static GameObject Inactive(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.parent = parent;
            return go;
        }

        /// <summary>
        /// Takes name/value pairs and sets private instance fields declared on the target's runtime
        /// type. A misspelled name makes GetField return null, which throws, and an odd-length list
        /// throws on the missing value.
        /// </summary>
        private static void SetFields(object target, params object[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
                target.GetType().GetField((string)pairs[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, pairs[i + 1]);
        }

        [Fact]
        public void AWarFieldCellCallsBackFromDisplaySubItemWithNoGradeAndWhileItsClickPlays()
        {
            PlayerLoop.Reset();
            // Runs the same check for a cell with no grade and for a cell graded S.
            foreach (var grade in new[] { WarFieldEvaluation.NotEvaluated, WarFieldEvaluation.S })
            {
                var go = new GameObject("WarFieldCell");
                var anim = go.AddComponent<Animation>();
                anim.AddClip(new AnimationClip { length = 1f }, "ShowSubItem");
                anim.AddClip(new AnimationClip { length = 1f }, "WarFieldClicked");
                // The click animation is playing when DisplaySubItem is called, which is the other
                // case the test name covers.
                anim.Play("WarFieldClicked");
                var cell = go.AddComponent<Landetix.GameComponent.WorldMap.WarFieldCellController>();
                // The cell stays disabled so its own frame methods don't run. The callback must
                // come from DisplaySubItem itself, because the test asserts right after the call
                // without stepping.
                cell.enabled = false;
                var played = new Landetix.Model.WarField.UserWarFieldModel(new UserWarFieldDataEntry { MaxEval = (uint)grade });
                // Only the played-data argument is given; every other model input is null or
                // default.
                var model = new Landetix.Model.WarField.WarFieldModel(null, null, played, null, null, null, null, null, null, default, null, null);
                SetFields(cell, "viewModel", new Landetix.Model.WorldMap.Regular.RegularWarFieldViewModel(model), "anim", anim, "gradeBase", new GameObject("Grade"));
                bool called = false;
                cell.DisplaySubItem(() => called = true);
                Assert.True(called);
            }
        }

        [Fact]
        public void PvpBgmAskedForDuringAnotherOnesFadeGivesWayToTheLaterOneWhichStillStops()
        {
            PlayerLoop.Reset();
            TeldaRel.Singleton<Landetix.GameComponent.Common.Sound.DeALAudio>.Instance.LoadBank("PvpBGM");
            TeldaRel.Singleton<Landetix.GameComponent.Common.Sound.DeALAudio>.Instance.LoadBank("NPCWarFieldBGM");
            PlayerLoop.Run(10);
            // The root stays inactive until the controller's bank loader field is set, and is
            // activated afterwards.
            var root = Inactive("PvpRoot");
            var audio = root.AddComponent<PvpAudioController>();
            SetFields(audio, "audioBankLoader", root.AddComponent<Landetix.GameComponent.Common.Sound.DeALAudioBankLoader>());
            root.SetActive(true);
            // Reads the controller's private current BGM event, to see which event it holds after
            // each request.
            var field = typeof(PvpAudioController).GetField("bgmAudioEvent", BindingFlags.NonPublic | BindingFlags.Instance);
            TeldaRel.DeAL.AudioEvent Bgm() => (TeldaRel.DeAL.AudioEvent)field.GetValue(audio);

            // The event's BGM (the device's sounds play on while paused), a fade from it to the battle's BGM, and
            // halfway through the fade another BGM asked for at once.
            audio.PlayBgm("PvpBGM", "BGM");
            Bgm().Pause();
            audio.PlayBgm("NPCWarFieldBGM", "BGMBeforeBattle", 1f);
            // Half a second into the 1-second fade.
            PlayerLoop.Step(0.5f);
            audio.PlayBgm("NPCWarFieldBGM", "MapBGM");
            // The event that the immediate request created; the test pauses it like the first one.
            var last = Bgm();
            last.Pause();
            // Forty steps of 0.1 seconds give 4 seconds, well past the fade. The later event must
            // still be the one held, so the earlier fade did not replace it when it ended.
            for (int i = 0; i < 40; i++) PlayerLoop.Step(0.1f);

            Assert.Same(last, Bgm());
            audio.StopBgm();
            // StopBgm reaches the later event, whose IsEternalStatus then reads true.
            Assert.True(last.IsEternalStatus);
        }

        [Fact]
        public void PvpDeckSelectionOpensOnTheDeckAndSendsTheDeckTheCarouselSnappedTo()
        {
            PlayerLoop.Reset();
            // The carousel's pages come from the page prefab the resources hold.
            var page = Resources.Load<GameObject>("Prefabs/NPCWarField/Deck/DeckSelectDeckPage");
            // The prefab is deactivated while its widget and deck unit field are patched, and
            // reactivated afterwards.
            page.SetActive(false);
            page.AddComponent<UIWidget>();
            // Reuses the prefab's own controller when it has one, and adds one otherwise.
            SetFields(page.GetComponent<SpecialFeatureUserDeckBaseController>() ?? page.AddComponent<SpecialFeatureUserDeckBaseController>(),
                "deckUnitPrefab", new GameObject("DeckUnit").AddComponent<UIWidget>().gameObject);
            page.SetActive(true);

            var root = Inactive("PvpRoot");
            var pvp = root.AddComponent<DeckPickingPvp>();
            var enter = root.AddComponent<PvpEnterDeckSelectionHandler>();
            var leave = root.AddComponent<PvpLeaveDeckSelectionHandler>();
            var scroll = Inactive("Scroll", root.transform);
            scroll.AddComponent<UIPanel>();
            var grid = new GameObject("Grid");
            grid.AddComponent<UIGrid>();
            grid.transform.parent = scroll.transform;
            var carousel = Inactive("Decks", root.transform);
            carousel.AddComponent<UIWidget>();
            var deckSelect = carousel.AddComponent<SimpleSpecialFeatureDeckSelectController>();
            SetFields(deckSelect, "uiScrollPanel", scroll.GetComponent<UIPanel>(), "deckScrollViewSnapper", scroll.AddComponent<UIScrollViewSnapper>(),
                "deckBaseGrid", grid, "deckScrollView", scroll.AddComponent<UIScrollView>());
            var selection = Inactive("DeckSelection", root.transform).AddComponent<PvpDeckSelectionController>();
            var nameLabel = new GameObject("Name").AddComponent<UILabel>();
            var deckName = new GameObject("DeckName").AddComponent<DeckNameController>();
            SetFields(deckName, "deckNameLabel", nameLabel);
            var button = new GameObject("Select").AddComponent<UIButton>();
            button.gameObject.AddComponent<BoxCollider>();
            SetFields(selection, "simpleDeckSelectController", deckSelect, "deckSelectButton", button, "deckNameController", deckName);
            // Each named part gets a GameObject with an Animation, written into the selection's
            // private field of the same name.
            foreach (var part in new[] { "header", "footer", "background", "decks", "deckOrganizeButton" })
            {
                var go = new GameObject(part);
                go.AddComponent<Animation>();
                SetFields(selection, part, go);
            }
            root.SetActive(true);
            // Each child was created inactive, so activating the root alone would leave it off.
            foreach (Transform child in root.transform) child.gameObject.SetActive(true);
            PlayerLoop.Step();

            // The pages' cost badges read the user's model: a new player and the masters it needs.
            using (new ModelJobTests.Heap(new UserData(new ArrayList()), new RankMaster(new ArrayList()), ModelJobTests.StaminaInterval(300)))
            {
                var deckMap = new Dictionary<byte, SpecialFeatureUserDeckModel>();
                // Decks are added as 3, 1, 2, and the grid is expected to list them as 1, 2, 3, so
                // pages are ordered by deck id.
                foreach (byte id in new byte[] { 3, 1, 2 })
                    deckMap[id] = new SpecialFeatureUserDeckModel(new UserDeckDataEntry(id) { Name = "deck " + id }, id, 0, new List<SpecialFeatureUserDeckUnitModel>());
                var verifier = root.AddComponent<PvpDeckVerifier>();
                verifier.Initialize(1);
                selection.StartCoroutine(selection.InitializeRoutine(deckMap, verifier));
                Steps(5);
                Assert.Equal(new byte[] { 1, 2, 3 }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(
                    grid.GetComponentsInChildren<SpecialFeatureUserDeckBaseController>(), b => b.DeckModel.DeckID)));

                // Opening on deck 2 puts the selection on top of the back history and shows that
                // deck's name.
                enter.StartCoroutine(enter.Execute(2));
                Steps(60);
                Assert.Same(selection, TeldaRel.Scene.HistoryManager.PeekBackableElem());
                Assert.Equal("deck 2", nameLabel.text);
                selection.OnDeckSelectButtonTapped();
                // The select tap sends DeckSelected(2) and Back sends CancelDeckSelection,
                // recorded in that order.
                selection.Back();
                Assert.Equal(new[] { "selected 2", "cancel" }, pvp.Calls);

                // Leaving takes the selection off the back history.
                leave.StartCoroutine(leave.Execute());
                Steps(5);
                Assert.DoesNotContain(selection, TeldaRel.Scene.HistoryManager.BackableElemStack);
            }
        }
    }
}
