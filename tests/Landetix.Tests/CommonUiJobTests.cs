using System.Linq;
using System.Reflection;
using Landetix.Dao.MutableDao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.InformationBarContents;
using Landetix.GameComponent.Login;
using Landetix.Model.Friend;
using Landetix.SceneRoot;
using TeldaRel.DeAL;
using TeldaRel.Touch;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The common UI's main jobs: the HUD's information bar, the loading scene.
    [Collection("Engine loop")]
    public class CommonUiJobTests
    {
        private static void Run(float seconds)
        {
            for (float t = 0f; t < seconds; t += 0.1f) PlayerLoop.Step(0.1f);
        }

        [Fact]
        public void InformationBarSlidesInWithTheTopContentsBannerAndOutOnceTheContentIsDone()
        {
            PlayerLoop.Reset();
            var go = new GameObject("CityInformationBar");
            go.SetActive(false);
            var bar = go.AddComponent<CityInformationBar>();
            var slide = go.AddComponent<TweenPosition>();
            slide.enabled = false;
            slide.from = new Vector3(0f, -50f, 0f);
            slide.duration = 0.5f;
            slide.AddOnFinished(bar.OnMotionTweenFinished);
            var glow = new GameObject("Glow").AddComponent<TweenAlpha>();
            var label = new GameObject("Label").AddComponent<UILabel>();
            foreach (var field in new (string, object)[] { ("slideInTween", slide), ("glowAlphaTween", glow), ("informationLabel", label) })
                typeof(CityInformationBar).GetField(field.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bar, field.Item2);
            go.SetActive(true);

            // The way the pvp scene drives it through the footer: its own content only.
            bar.ResetAllContents(true);
            bar.RemoveAllContents();
            bar.AddContent(70, new PvpOpponentsUpdated("New opponents"));
            Assert.Equal(new Vector3(0f, -50f, 0f), go.transform.localPosition);

            Run(1.8f);
            Assert.Equal("New opponents", label.text);
            Assert.Equal(Vector3.zero, go.transform.localPosition);

            // The content shows for three seconds, then the next poll slides the bar out.
            Run(4f);
            Assert.Equal(new Vector3(0f, -50f, 0f), go.transform.localPosition);
        }

        // The loading scene's file: the tap sensor and the animations on its root object, put there in the fixed step
        // that follows the scene's loading, before the scene starts.
        private class LoadingSceneFile : MonoBehaviour
        {
            private void FixedUpdate()
            {
                var root = FindObjectOfType<LoadingRoot>();
                if (root != null && root.GetComponent<TapSensor>() == null)
                {
                    root.gameObject.AddComponent<TapSensor>();
                    root.gameObject.AddComponent<Animation>();
                }
            }
        }

        [Fact]
        public void TheTitlesTapBeforeTheDownloadHasFinishedGoesThroughLoadingToTheGameOnceTheLoginIsDone()
        {
            ModelJobTests.NewPlayerOnServer();
            var handlers = (TransactionManager.PopSwallowDialog, TransactionManager.PopRetryDialog, TransactionManager.TransactionFail,
                TransactionManager.ProcessTransactionQueueFinished, TransactionManager.BeginCommunication, TransactionManager.EndCommunication);
            var sceneFile = new GameObject("LoadingSceneFile").AddComponent<LoadingSceneFile>();
            Object.DontDestroyOnLoad(sceneFile.gameObject);
            var playerDaos = TransactionSetting.PlayerClassFullNames.ToDictionary(key => key, HeapManager.Get);
            try
            {
                // The title's login, done by the tap: the player's data, the masters, the sound.
                var title = LoginJobCreator.Create();
                title.Run();
                ModelJobTests.Until(() => title.IsAllDone, 20000);

                // A tap before the login's asset download has finished, which here ends at once: a login begun again (with a
                // heap that holds no products yet, as the lot products' first page adds to them), and Loading takes on its asset job.
                HeapManager.Remove(typeof(GachaProductDao).FullName);
                var login = LoginJobCreator.Create();
                login.Run();
                Assert.False(login.AssetBundleDownloadJob.IsDone);
                bool shown = false;
                SceneSwitcher.SwitchScene(Scenes.Loading, new LoadingSceneParam(login.AllAssetProcessJob, () => shown = true), "CrossFadeSceneTransition");
                while (Object.FindObjectOfType<LoadingRoot>() == null) PlayerLoop.Step(0.1f);
                var loading = Object.FindObjectOfType<LoadingRoot>();
                var bar = (UIProgressBar)typeof(LoadingRoot).GetField("uiProgressBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loading);
                Assert.Equal(0f, bar.value);

                // The finish step: once the login's asset job is done, the post-login jobs, then the bar full.
                ModelJobTests.Until(() => bar.value == 1f, 20000);
                Assert.True(login.AllAssetProcessJob.IsSuccess);
                Assert.NotNull(SearchedPlayerInfomation.Validate);
                Assert.Equal(1f, bar.value);

                // Tap to start (the finish animation's event): the game scene is shown.
                loading.OnStart();
                ModelJobTests.Until(() => shown && login.IsAllDone);
                Assert.True(shown);
            }
            finally
            {
                // The login's error dialogs, exception handler and validators are the game's; the other tests keep their own.
                (TransactionManager.PopSwallowDialog, TransactionManager.PopRetryDialog, TransactionManager.TransactionFail,
                    TransactionManager.ProcessTransactionQueueFinished, TransactionManager.BeginCommunication, TransactionManager.EndCommunication) = handlers;
                Application.RegisterLogCallback(null);
                SearchedPlayerInfomation.Validate = null;
                UserMainUnitDataEntry.Validate = null;
                UserDataEntry.Validate = null;
                Object.Destroy(sceneFile.gameObject);
                foreach (var held in playerDaos)
                    if (held.Value == null) HeapManager.Remove(held.Key); else HeapManager.Add(held.Key, held.Value);
            }
        }
    }
}
