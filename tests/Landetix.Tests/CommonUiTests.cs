/*
 * Tests for the shared UI and engine-side components, each driven through a stepped player loop.
 * Every test resets the loop, builds its GameObjects, calls the component's API, advances a set
 * number of frames and checks the result. HistoryManager, TouchGuardManager and the singletons are
 * static state shared between tests, so the dialog tests empty the back key history first.
 * Membership in the "Engine loop" collection keeps xUnit from running these tests in parallel with
 * the others in that collection.
 */
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.InformationBarContents;
using TeldaRel;
using TeldaRel.Scene;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The common UI: dialogs through their base and the back key history, the touch guard, scene switching.
    [Collection("Engine loop")]
    public class CommonUiTests
    {
        /// <summary>
        /// Has no members; it exists only so Assert.Same can show that the very instance handed to
        /// the switcher comes back.
        /// </summary>
        private sealed class SceneParam { }

        [Fact]
        public void DialogOpensOnTheBackKeyHistoryAndTheBackKeyClosesIt()
        {
            PlayerLoop.Reset();
            // Clears elements left by earlier tests, so PeekBackableElem can only ever see this
            // dialog.
            HistoryManager.PopAllBackableElem();
            var dialog = new GameObject("Dialog").AddComponent<GameDialogBase>();
            bool opened = false, closed = false;
            dialog.OnDialogOpened += () => opened = true;
            dialog.OnDialogClosed += () => closed = true;

            dialog.Open();
            // Two frames pass before the checks, so an open that completes after Open returns
            // still counts.
            for (int i = 0; i < 2; i++) PlayerLoop.Step();
            Assert.True(opened);
            Assert.True(dialog.IsOpen);
            // Open pushes the dialog onto the back key history. The accounts test disables this
            // push through IsStackOnBackKeyHistory.
            Assert.Same(dialog, HistoryManager.PeekBackableElem());
            Assert.False(TouchGuardManager.IsNGUIGuarded);

            // The back key acts on the top history element and closes it. That element is removed,
            // so the history ends up empty again.
            HistoryManager.ProcessBackKey();
            for (int i = 0; i < 2; i++) PlayerLoop.Step();
            Assert.True(closed);
            Assert.False(dialog.IsOpen);
            Assert.Null(HistoryManager.PeekBackableElem());
            Assert.False(TouchGuardManager.IsNGUIGuarded);
        }

        [Fact]
        public void TouchGuardHoldsAKeyUntilAsManyUnguardsAndTurnsTheUiCamerasOff()
        {
            PlayerLoop.Reset();
            var uiCamera = new GameObject("UICamera").AddComponent<UICamera>();

            // Guards are counted per key: two guards on "a" need two unguards. After the first
            // unguard the count is 1, "a" is still held in both the NGUI and back key sets, and
            // the UI camera stays off.
            TouchGuardManager.Guard("a");
            TouchGuardManager.Guard("a");
            TouchGuardManager.Unguard("a");
            Assert.True(TouchGuardManager.ContainsNGUIKey("a"));
            Assert.True(TouchGuardManager.ContainsBackKeyKey("a"));
            Assert.False(uiCamera.enabled);

            // The second unguard brings the count to 0, which lifts the guard and turns the camera
            // back on.
            TouchGuardManager.Unguard("a");
            Assert.False(TouchGuardManager.IsNGUIGuarded);
            Assert.True(uiCamera.enabled);

            TouchGuardManager.Guard("b");
            TouchGuardManager.GuardNGUI("b");
            // Clears "b" from the NGUI and touch manager sets in one call, even though it was
            // guarded twice through different methods.
            TouchGuardManager.UnguardAllIfNecessary("b");
            Assert.False(TouchGuardManager.ContainsNGUIKey("b"));
            Assert.False(TouchGuardManager.ContainsTouchManagerKey("b"));
            Assert.True(uiCamera.enabled);
        }

        [Fact]
        public void SceneSwitchLoadsTheSceneAndHandsItsParameterOnOnce()
        {
            PlayerLoop.Reset();
            var param = new SceneParam();

            // Back to a scene with no root of its own (every Scenes member has one), so nothing but the test takes the parameter.
            HistoryManager.PushLevel("CommonUiTestScene");
            // Pops the level pushed just above and hands the parameter along with the switch.
            SceneSwitcher.PopScene(param, string.Empty);
            // Scene loading runs across frames, so twenty are stepped before checking the loaded
            // level.
            for (var frame = 0; frame < 20; frame++) PlayerLoop.Step();

            Assert.Equal("CommonUiTestScene", Application.loadedLevelName);
            Assert.Same(param, SceneSwitcher.GetAndDestroyParam<SceneParam>());
            // The first call returns the parameter and destroys it, so a second call gets null.
            Assert.Null(SceneSwitcher.GetAndDestroyParam<SceneParam>());
        }
            [Fact]
        public void SoundBankLoadsPlaysAndUnloadsThroughTheAudioProject()
        {
            PlayerLoop.Reset();
            var audio = Singleton<DeALAudio>.Instance;

            audio.LoadBank("CommonUiTestSE");
            // The bank loads asynchronously, so ten frames pass before IsBankLoaded is checked.
            PlayerLoop.Run(10);
            Assert.True(audio.IsBankLoaded("CommonUiTestSE"));
            Assert.NotNull(audio.Play("CommonUiTestSE", "Okay"));

            // Nothing is stepped after unloading: IsBankLoaded reports false right away. A bank
            // name that was never loaded also reports false.
            audio.UnloadBank("CommonUiTestSE");
            Assert.False(audio.IsBankLoaded("CommonUiTestSE"));
            Assert.False(audio.IsBankLoaded("NeverLoaded"));
        }

        [Fact]
        public void AsynchronousResourceRequestsWaitWhileLoadingIsSuspendedAndAreDroppedWithTheQueue()
        {
            PlayerLoop.Reset();
            var manager = Singleton<CachedResourceManager>.Instance;
            var cache = manager.ResourceCache;
            // Puts an entry straight into the cache, so the later request for it needs no load.
            cache.SetResouce("Texts/Kept.json", "kept");
            int calls = 0;

            // While loading is suspended, a queued request does not reach its callback, even after
            // a frame.
            manager.SuspendLoading();
            cache.GetResourceAsync<object>("Textures/Waiting.png", _ => calls++);
            PlayerLoop.Step();
            Assert.Equal(0, calls);
            // After resuming, one step delivers the waiting request, so calls goes from 0 to 1.
            manager.ResumeLoading();
            PlayerLoop.Step();
            Assert.Equal(1, calls);

            manager.SuspendLoading();
            cache.GetResourceAsync<object>("Textures/Dropped.png", _ => calls++);
            // Disposing the queue drops the pending request, so resuming and stepping leaves calls
            // at 1.
            manager.DisposeAllQueue();
            manager.ResumeLoading();
            PlayerLoop.Step();
            Assert.Equal(1, calls);

            string kept = null;
            // A cached path reaches its callback within the call itself, which is why kept is
            // checked without a step.
            cache.GetResourceAsync<string>("Texts/Kept.json", r => kept = r);
            Assert.Equal("kept", kept);
            manager.DisposeResource("Texts/Kept.json");
            // DisposeResource removes the entry from the cache as well.
            Assert.False(cache.HasCacheOf("Texts/Kept.json"));
        }
            [Fact]
        public void InformationBarShowsTheFirstPriorityAndDropsAContentThatDisposesItself()
        {
            PlayerLoop.Reset();
            var manager = new InformationBarContentManager();
            var later = new PvpOpponentsUpdated("later");
            var first = new PvpOpponentsUpdated("first");
            manager.Add(2, later);
            // The smaller priority number ranks first: first, added second with 1, beats later,
            // added with 2.
            manager.Add(1, first);
            Assert.Same(first, manager.GetMostHighPriorityActiveContent());

            // Steps and updates the first content until it disposes itself. The 200-frame limit
            // ends the loop if that never happens. When first is gone, later becomes the top.
            for (int i = 0; i < 200 && manager.GetMostHighPriorityActiveContent() == first; i++)
            {
                PlayerLoop.Step();
                first.Update();
            }
            Assert.Same(later, manager.GetMostHighPriorityActiveContent());

            // RemoveAll leaves no active content, so the query returns null.
            manager.RemoveAll();
            Assert.Null(manager.GetMostHighPriorityActiveContent());
        }

        [Fact]
        public void BattlePowerRecoveryLabelShowsTheTimeLeftToTheNextPoint()
        {
            PlayerLoop.Reset();
            using (new ModelJobTests.Heap(ModelJobTests.Player(), ModelJobTests.Ranks(), ModelJobTests.StaminaInterval(100000)))
            {
                // One point spent from full: the next comes back in half an hour.
                var battlePower = Landetix.Model.ModelFacade.Get<Landetix.Model.UserModel>().BattlePower;
                battlePower.RecoverFully();
                battlePower.Reduce(1);
                var label = new GameObject("Label").AddComponent<UILabel>();
                label.gameObject.AddComponent<UIBattlePowerRecoveryTimeLabel>();
                PlayerLoop.Step();

                // Accepts 29:59 because a second can pass between Reduce and the label's first
                // update.
                Assert.Matches("^あと (30:00|29:59)$", label.text);
                // Refills the power before the heap is disposed.
                battlePower.RecoverFully();
            }
        }

        [Fact]
        public void FullBodyStillGivenANewSizeCentresTheFaceByThatSize()
        {
            using (TutorialJobTests.NewPlayer())
            {
                var still = new GameObject("Still").AddComponent<CharacterFullBodyStill>();
                var texture = new GameObject("Texture").AddComponent<UITexture>();
                // Sets the private characterTexture field by reflection, so SetTexture places this
                // UITexture.
                typeof(CharacterFullBodyStill).GetField("characterTexture", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(still, texture);
                // 10200022's face pivot is (0, 0), the image's lower left corner: half the new size away from the centre.
                still.SetTexture(10200022, new Vector2(400f, 800f));
                // x = 400 / 2 = 200 and y = −(800 / 2) = −400: the size halved, with the y half
                // negated.
                Assert.Equal(new Vector3(200f, -400f, 0f), texture.transform.localPosition);
            }
        }

        [Fact]
        public void CommonButtonTakesTheSpriteOfItsType()
        {
            PlayerLoop.Reset();
            var go = new GameObject("Button");
            go.AddComponent<BoxCollider>();
            go.AddComponent<UISprite>();
            go.AddComponent<UIButton>();
            // The collider, sprite and button sit on the same object before UICommonButton is
            // added.
            var button = go.AddComponent<UICommonButton>();

            button.Type = UICommonButton.ButtonType.Close;
            // Setting Close gives the UIButton the normal sprite "ButtonClose".
            Assert.Equal("ButtonClose", go.GetComponent<UIButton>().normalSprite);
        }

        [Fact]
        public void SystemMessagePlaysItsSpriteFramesThenFadesItsTextInAndCallsBack()
        {
            PlayerLoop.Reset();
            var label = new GameObject("Text").AddComponent<UILabel>();
            var go = new GameObject("SystemMessage");
            var sprite = go.AddComponent<UISprite>();
            var animation = go.AddComponent<SpriteAnimationController>();
            // Gives the animation its two frames by reflection. The sprite should end on the last
            // frame, "Open2".
            typeof(SpriteAnimationController).GetField("spriteNames", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(animation, new[] { "Open1", "Open2" });
            var message = go.AddComponent<SystemMessageController>();
            typeof(SystemMessageController).GetField("textLabel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(message, label);
            bool shown = false;

            message.Initialize(new GameObject("Anchor"), "Tap here", SystemMessageController.PositionType.Top);
            // Initialize sets the text at once. The fade-in happens only after Show.
            Assert.Equal("Tap here", label.text);
            message.Show(() => shown = true);
            // 120 frames allow for both the sprite frames and the fade. The callback, the final
            // frame and an alpha of 1 to two decimals are checked afterwards.
            PlayerLoop.Run(120);

            Assert.True(shown);
            Assert.Equal("Open2", sprite.spriteName);
            Assert.Equal(1f, label.alpha, 2);
        }

        [Fact]
        public void AccountLinkageDialogHidesItsCheckboxOnceLinkedAndReportsTheBoxWhenCancelled()
        {
            PlayerLoop.Reset();
            HistoryManager.PopAllBackableElem();
            var go = new GameObject("AccountLinkageDialog");
            var toggle = new GameObject("Checkbox").AddComponent<UIToggle>();
            toggle.transform.parent = go.transform;
            var dialog = go.AddComponent<AccountLinkageDialog>();
            bool? reported = null;
            bool cancelled = false;
            dialog.CloseDialogWithToggle += isOn => reported = isOn;
            dialog.OnCancelLinkageAction += () => cancelled = true;

            dialog.Initialize(false, false, true);
            // With the push turned off, opening the dialog leaves the back key history empty.
            dialog.IsStackOnBackKeyHistory = false;
            dialog.Open();
            PlayerLoop.Run(10);
            Assert.True(toggle.gameObject.activeSelf);
            Assert.Null(HistoryManager.PeekBackableElem());

            // Cancelling fires the cancel action and reports true through CloseDialogWithToggle.
            // After ten frames the dialog is closed.
            dialog.OnCancelLinkage();
            PlayerLoop.Run(10);
            Assert.True(cancelled);
            Assert.True(reported);
            Assert.False(dialog.IsOpen);

            // Initializing with a first argument of true hides the checkbox.
            dialog.Initialize(true, false);
            Assert.False(toggle.gameObject.activeSelf);
        }

        /// <summary>
        /// The override returns Holding, so the test decides whether the dialog sees another finish
        /// animation as still playing.
        /// </summary>
        private sealed class HeldDialog : GameDialogBase
        {
            public bool Holding;

            protected override bool CheckOtherFinishAnimationPlaying()
            {
                return Holding;
            }
        }

        [Fact]
        public void LateOpenOpensAFrameLaterUnderAGuardAndCloseWaitsForTheOtherAnimation()
        {
            PlayerLoop.Reset();
            HistoryManager.PopAllBackableElem();
            var dialog = new GameObject("Held").AddComponent<HeldDialog>();
            bool closed = false;
            dialog.OnDialogClosed += () => closed = true;

            // LateOpen raises the NGUI guard at once and leaves the dialog closed until later
            // frames. Once the dialog opens, the guard is released.
            dialog.LateOpen();
            Assert.False(dialog.IsOpen);
            Assert.True(TouchGuardManager.IsNGUIGuarded);
            PlayerLoop.Run(5);
            Assert.True(dialog.IsOpen);
            Assert.False(TouchGuardManager.IsNGUIGuarded);

            dialog.Holding = true;
            // While Holding is true, five frames pass without OnDialogClosed. After Holding is
            // cleared, the close goes through.
            dialog.Close();
            PlayerLoop.Run(5);
            Assert.False(closed);
            dialog.Holding = false;
            PlayerLoop.Run(5);
            Assert.True(closed);
        }

        /// <summary>
        /// Waits count frames and then records count, so the order of the list shows the order in
        /// which routines ended.
        /// </summary>
        private static IEnumerator Frames(int count, List<int> ended)
        {
            for (int i = 0; i < count; i++) yield return null;
            ended.Add(count);
        }

        [Fact]
        public void CoroutineManagerCallsBackOnceEveryParallelRoutineHasEnded()
        {
            PlayerLoop.Reset();
            var ended = new List<int>();
            int calls = 0;

            // Frames(1) ends before Frames(3), so ended becomes [1, 3]. The callback adds
            // ended.Count, so calls is 2 only when it runs exactly once, after both routines have
            // ended. An early run would give 1; two runs would give 4.
            CoroutineManager.Instance.StartCoroutineParallelly(new[] { Frames(3, ended), Frames(1, ended) }, () => calls += ended.Count);
            PlayerLoop.Run(10);

            Assert.Equal(new[] { 1, 3 }, ended);
            Assert.Equal(2, calls);
        }

        [Fact]
        public void ProjectileFliesToItsTargetDealsTheDamageOnceAndCountsItselfOut()
        {
            PlayerLoop.Reset();
            int live = 0, hits = 0;
            object dealt = null;
            var projectile = new GameObject("Arrow").AddComponent<ParticleBattleProjectile>();
            // The spawn and destroy actions keep live as a count of live projectiles.
            projectile.spawnAndDestroyAction = new ParticleBattleProjectile.SpawnAndDestroyAction(() => live++, () => live--);
            var target = new Bounds(new Vector3(0f, 0f, 5f), Vector3.one);
            var info = new object();
            // One step spawns the projectile, so live is 1.
            PlayerLoop.Step();
            Assert.Equal(1, live);

            projectile.Shoot(
                new ParticleBattleProjectile.TargetInfo(
                    (start, dest) => dest.z >= 4.5f ? Mathf.Max(0f, 4.5f - start.z) : -1f,
                    () => target,
                    (damage, dir) => { hits++; dealt = damage; }),
                new ParticleBattleProjectile.DamageInfo(info, Vector3.forward));
            // After sixty frames the damage has been dealt exactly once, with the DamageInfo
            // object, and the destroy action has brought live back to 0.
            for (int i = 0; i < 60; i++) PlayerLoop.Step();

            Assert.Equal(1, hits);
            Assert.Same(info, dealt);
            Assert.Equal(0, live);
        }

        /// <summary>
        /// Moves the bone by (1, 0.5, 2) every frame, as a playing clip would.
        /// </summary>
        private sealed class ClipPose : MonoBehaviour
        {
            public Transform Bone;

            private void Update()
            {
                Bone.localPosition += new Vector3(1f, 0.5f, 2f);
            }
        }

        [Fact]
        public void RootMotionHandsOnTheGroundMoveAndHoldsTheBoneWhileIgnoredChannelsStayPut()
        {
            PlayerLoop.Reset();
            var pawn = new GameObject("Pawn");
            var bone = new GameObject("Root").transform;
            bone.parent = pawn.transform;
            pawn.AddComponent<ClipPose>().Bone = bone;
            var rootMotion = pawn.AddComponent<RootMotionForLegacyAnimation>();
            rootMotion.SwitchRootBone(bone);
            rootMotion.positionType = RootPositionType.XZ_only;

            // A 0.25-second step: the moved X and Z become the velocity (1/0.25, 0, 2/0.25) = (4,
            // 0, 8). The bone keeps only its Y of 0.5, because XZ_only hands on the ground move.
            PlayerLoop.Step(0.25f);
            Assert.Equal(new Vector3(4f, 0f, 8f), rootMotion.rootVelocity);
            Assert.Equal(new Vector3(0f, 0.5f, 0f), bone.localPosition);

            rootMotion.enabled = false;
            var ignore = pawn.AddComponent<MotionIgnoreForLegacyAnimaiton>();
            var ignored = new IgnoreBoneForRegacyAnimation { targetBone = bone };
            ignore.AddIgnoreBone(ignored);
            // With root motion off, TransY is ignored on the bone. A step moves X and Z to 1 and
            // 2, while Y stays at 0.5.
            ignored.SetIgnore(MotionIgnoreTargetFlag.TransY);
            Assert.Same(ignored, ignore.GetIgnoreBone("Root"));
            PlayerLoop.Step(0.25f);
            Assert.Equal(new Vector3(1f, 0.5f, 2f), bone.localPosition);

            // Once the ignore is cleared, the full move applies again: (1, 0.5, 2) becomes (2, 1,
            // 4).
            ignore.ClearIgnoreAll();
            PlayerLoop.Step(0.25f);
            Assert.Equal(new Vector3(2f, 1f, 4f), bone.localPosition);
        }
    }
}
