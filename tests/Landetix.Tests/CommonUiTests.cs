using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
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
        private sealed class SceneParam { }

        [Fact]
        public void DialogOpensOnTheBackKeyHistoryAndTheBackKeyClosesIt()
        {
            PlayerLoop.Reset();
            HistoryManager.PopAllBackableElem();
            var dialog = new GameObject("Dialog").AddComponent<GameDialogBase>();
            bool opened = false, closed = false;
            dialog.OnDialogOpened += () => opened = true;
            dialog.OnDialogClosed += () => closed = true;

            dialog.Open();
            for (int i = 0; i < 2; i++) PlayerLoop.Step();
            Assert.True(opened);
            Assert.True(dialog.IsOpen);
            Assert.Same(dialog, HistoryManager.PeekBackableElem());
            Assert.False(TouchGuardManager.IsNGUIGuarded);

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

            TouchGuardManager.Guard("a");
            TouchGuardManager.Guard("a");
            TouchGuardManager.Unguard("a");
            Assert.True(TouchGuardManager.ContainsNGUIKey("a"));
            Assert.True(TouchGuardManager.ContainsBackKeyKey("a"));
            Assert.False(uiCamera.enabled);

            TouchGuardManager.Unguard("a");
            Assert.False(TouchGuardManager.IsNGUIGuarded);
            Assert.True(uiCamera.enabled);

            TouchGuardManager.Guard("b");
            TouchGuardManager.GuardNGUI("b");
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

            SceneSwitcher.SwitchScene(Scenes.Title, param, string.Empty);
            for (var frame = 0; frame < 20; frame++) PlayerLoop.Step();

            Assert.Equal("Title", Application.loadedLevelName);
            Assert.Same(param, SceneSwitcher.GetAndDestroyParam<SceneParam>());
            Assert.Null(SceneSwitcher.GetAndDestroyParam<SceneParam>());
        }
            [Fact]
        public void SoundBankLoadsPlaysAndUnloadsThroughTheAudioProject()
        {
            PlayerLoop.Reset();
            var audio = Singleton<DeALAudio>.Instance;

            audio.LoadBank("CommonUiTestSE");
            PlayerLoop.Run(10);
            Assert.True(audio.IsBankLoaded("CommonUiTestSE"));
            Assert.NotNull(audio.Play("CommonUiTestSE", "Okay"));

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
            cache.SetResouce("Texts/Kept.json", "kept");
            int calls = 0;

            manager.SuspendLoading();
            cache.GetResourceAsync<object>("Textures/Waiting.png", _ => calls++);
            PlayerLoop.Step();
            Assert.Equal(0, calls);
            manager.ResumeLoading();
            PlayerLoop.Step();
            Assert.Equal(1, calls);

            manager.SuspendLoading();
            cache.GetResourceAsync<object>("Textures/Dropped.png", _ => calls++);
            manager.DisposeAllQueue();
            manager.ResumeLoading();
            PlayerLoop.Step();
            Assert.Equal(1, calls);

            string kept = null;
            cache.GetResourceAsync<string>("Texts/Kept.json", r => kept = r);
            Assert.Equal("kept", kept);
            manager.DisposeResource("Texts/Kept.json");
            Assert.False(cache.HasCacheOf("Texts/Kept.json"));
        }
    }
}
