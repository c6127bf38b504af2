using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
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
    }
}
