using System.Linq;
using System.Reflection;
using Landetix.Dao.MutableDao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.InformationBarContents;
using Landetix.GameComponent.Login;
using Landetix.GameComponent.PlayerRegister;
using Landetix.Model;
using Landetix.Model.Friend;
using Landetix.SceneRoot;
using Landetix.TransactionObject;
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

        // The HUD's information bar, hidden 50 below its place, with its slide, glow and label, emptied of contents.
        private static CityInformationBar InformationBar(out UILabel label)
        {
            var go = new GameObject("CityInformationBar");
            go.SetActive(false);
            var bar = go.AddComponent<CityInformationBar>();
            var slide = go.AddComponent<TweenPosition>();
            slide.enabled = false;
            slide.from = new Vector3(0f, -50f, 0f);
            slide.duration = 0.5f;
            slide.AddOnFinished(bar.OnMotionTweenFinished);
            var glow = new GameObject("Glow").AddComponent<TweenAlpha>();
            label = new GameObject("Label").AddComponent<UILabel>();
            foreach (var field in new (string, object)[] { ("slideInTween", slide), ("glowAlphaTween", glow), ("informationLabel", label), ("newInformationLocalization", "information_bar.new_information") })
                typeof(CityInformationBar).GetField(field.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bar, field.Item2);
            go.SetActive(true);
            bar.ResetAllContents(true);
            bar.RemoveAllContents();
            return bar;
        }

        [Fact]
        public void InformationBarSlidesInWithTheTopContentsBannerAndOutOnceTheContentIsDone()
        {
            PlayerLoop.Reset();
            UILabel label;
            var bar = InformationBar(out label);
            var go = bar.gameObject;

            // The way the pvp scene drives it through the footer: its own content only.
            bar.AddContent(70, new PvpOpponentsUpdated("New opponents"));
            Assert.Equal(new Vector3(0f, -50f, 0f), go.transform.localPosition);

            Run(1.8f);
            Assert.Equal("New opponents", label.text);
            Assert.Equal(Vector3.zero, go.transform.localPosition);

            // The content shows for three seconds, then the next poll slides the bar out.
            Run(4f);
            Assert.Equal(new Vector3(0f, -50f, 0f), go.transform.localPosition);
        }

        [Fact]
        public void InformationBarSlidesInForANewNoticeOfTheCityWithNoContentOfItsOwn()
        {
            PlayerLoop.Reset();
            using (new ModelJobTests.Heap(ModelJobTests.Player(), ModelJobTests.Ranks(), ModelJobTests.StaminaInterval(100000)))
            {
                var user = ModelFacade.Get<UserModel>();
                user.ResetData();
                user.LatestInformationTime = user.LatestInformationTimeChecked + 1;
                // The city's controller, whose present box knows of the new notice.
                var city = new GameObject("City").AddComponent<CityController>();
                typeof(CityController).GetField("presentBoxController", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(city, city.gameObject.AddComponent<PresentBoxController>());
                UILabel label;
                var bar = InformationBar(out label);

                Run(1.8f);
                Assert.False(string.IsNullOrEmpty(label.text));
                Assert.Equal(Vector3.zero, bar.transform.localPosition);
            }
        }

        [Fact]
        public void ALotProductsPageTheServerRefusesEndsTheLoadInsteadOfAskingForThePageAgain()
        {
            // No player is logged in on the server, so it refuses every page.
            PlayerLoop.Reset();
            SakashoServer.Install();
            SakashoManager.CreateInstance();
            var load = new TeldaRel.Job(new Landetix.GameComponent.Master.Getter.GetNormalLotProducts(CurrencyID.Gem).Do(), "GachaProducts::GetInfo::NormalLot.Gem");

            TeldaRel.JobManager.Run(load);
            ModelJobTests.Until(() => load.IsDone, 2000);
            Assert.True(load.IsDone);
        }

        [Fact]
        public void ANameTypedAtThePlayerRegisterIsKeptAndOneWithACharacterOutsideTheSupportedListIsRefused()
        {
            ModelJobTests.NewPlayerOnServer();
            // The register's name dialog (its prefab: the field's font, its change handler), a name typed in it and its
            // button tapped; the name it hands on is the one the register keeps (PlayerRegisterController.ConfirmNickname).
            string Register(string typed)
            {
                var dialog = DeckEditorJobTests.Blank<InputNameController>("InputName");
                dialog.Input.label.trueTypeFont = new Font();
                dialog.Input.onChange.Add(new EventDelegate(dialog.OnChangeValue));
                dialog.Initialize(string.Empty);
                string kept = null;
                dialog.InputNickname += name => kept = name;
                dialog.Input.isSelected = true;
                dialog.Input.value = typed;
                PlayerLoop.Step();
                dialog.Input.isSelected = false;
                dialog.GetComponentInChildren<Landetix.GameComponent.PlayerRegister.Button>().SendMessage("OnClick", SendMessageOptions.RequireReceiver);
                ModelJobTests.Until(() => kept != null, 2000);
                return kept;
            }

            Assert.Equal("Rowan", Register("Rowan"));
            Assert.Null(Register("Rowän"));
        }

        // The loading scene's file: the tap sensor and the animations on its root object, and the clan mark's colour
        // settings (none: a mark takes the plain colour), put there in the fixed step that follows the scene's loading,
        // before the scene starts.
        private class LoadingSceneFile : MonoBehaviour
        {
            private void FixedUpdate()
            {
                var root = FindObjectOfType<LoadingRoot>();
                if (root != null && root.GetComponent<TapSensor>() == null)
                {
                    root.gameObject.AddComponent<TapSensor>();
                    root.gameObject.AddComponent<Animation>();
                    var clanMark = root.GetComponentInChildren<ClanMark>(true);
                    var colors = ((GameObject)typeof(ClanMark).GetField("prefabColorSetting", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(clanMark)).AddComponent<ClanMarkColor>();
                    foreach (var settings in new[] { "brightColorSettings", "darkColorSettings" })
                        typeof(ClanMarkColor).GetField(settings, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(colors, new ClanMarkColor.ColorSetting[0]);
                    foreach (var texture in new[] { "baseTexture", "lusterTexture" })
                        ((UITexture)typeof(ClanMark).GetField(texture, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(clanMark)).material = new Material((Shader)null);
                }
            }
        }

        [Fact]
        public void LoadingAtAFirstLoginShowsACharacterWithItsNameAndDescription()
        {
            ModelJobTests.NewPlayerOnServer();
            var sceneFile = new GameObject("LoadingSceneFile").AddComponent<LoadingSceneFile>();
            Object.DontDestroyOnLoad(sceneFile.gameObject);
            string[] names = TransactionSetting.PlayerClassFullNames.Concat(TransactionSetting.GetMasterClassFullNames()).ToArray();
            var before = names.ToDictionary(key => key, HeapManager.Remove);
            try
            {
                // A first login at the title's tap, before its asset download has finished: the player's data and the priority
                // masters loaded as the login's Dao job loads them, the other masters not yet (they come after the download).
                ModelJobTests.Run(HeapManager.CreateLoadPlayerDataJob(TransactionSetting.PlayerClassFullNames, "LoadPlayerDao", e => Assert.Fail(e.ToString())), 20000);
                ModelJobTests.Run(HeapManager.CreateGetMastersJob(TransactionSetting.GetPriorityMasterClassFullNames(), "GetPriorityMasterDao"), 20000);
                ModelJobTests.Run(new TransactionJob(new SakashoGetRemainingForCurrencyIds(new[] { 100, 101, 103, 105 }), "GetVirtualCurrencyBalance", null, null), 20000);
                var login = LoginJobCreator.Create();
                SceneSwitcher.SwitchScene(Scenes.Loading, new LoadingSceneParam(login.AllAssetProcessJob, () => { }), "CrossFadeSceneTransition");
                while (Object.FindObjectOfType<LoadingRoot>() == null) PlayerLoop.Step(0.1f);
                var loading = Object.FindObjectOfType<LoadingRoot>();
                var container = (Landetix.GameComponent.Loading.CharacterContainer)typeof(LoadingRoot).GetField("characterContainer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loading);
                ModelJobTests.Until(() => container.IsSuccess);

                var character = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.MasterData.CharacterMaster>().GetEntry(container.CharaID.ToString()) as Landetix.Dao.MasterData.CharacterMasterEntry;
                var description = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.MasterData.LoadingMaster>().GetEntry(container.CharaID.ToString()) as Landetix.Dao.MasterData.LoadingMasterEntry;
                T Field<T>(string name) => (T)typeof(Landetix.GameComponent.Loading.CharacterContainer).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(container);
                Assert.Equal(character.Name, Field<UILabel>("nameText").text);
                Assert.Equal(description.Description, Field<JapaneseHyphenationText>("descriptionText").text);
                Assert.False(string.IsNullOrEmpty(description.Description));
                Assert.Equal("Download complete", ((UILabel)typeof(LoadingRoot).GetField("downloadComplete", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loading)).text);
            }
            finally
            {
                Object.Destroy(sceneFile.gameObject);
                foreach (var held in before)
                    if (held.Value == null) HeapManager.Remove(held.Key); else HeapManager.Add(held.Key, held.Value);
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

        [Fact]
        public void CameraShakeLeavesNoOffsetOnceItHasEnded()
        {
            // The rank match's 3D scene: a shaker added to its camera, shaken with the default setting.
            PlayerLoop.Reset();
            var shaker = new GameObject("Camera").AddComponent<Camera>().gameObject.AddComponent<CameraShaker>();
            shaker.Shake(new CameraShaker.ShakeParam());
            Run(0.3f);
            Assert.NotEqual(Vector3.zero, shaker.LastShakeDist);
            Run(1f);
            Assert.Equal(Vector3.zero, shaker.LastShakeDist);
        }
    }
}
