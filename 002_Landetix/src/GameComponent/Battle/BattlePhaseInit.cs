/*
 * Initialises a battle before switching to "opening". Coroutine starts sound bank loading and, if
 * the switches allow, preloads character images, pawns, effects and shaders. It sets up the HUD,
 * lighting and cut-ins, then waits for sound for up to 13 s, for the prologue transition if one is
 * requested, and for the tutorial white-out to close. In the first tutorial battle a second
 * coroutine plays a white-out loading overlay. The two coroutines coordinate only through
 * tutorialLoadingState, which goes None, WaitOpened, WaitMainInitialized, WaitClosed, Finished.
 * Each CheckStartShowLoadingRoutine yield is a point where the main flow may start the overlay and
 * pause until it has opened.
 */
using UnityEngine;
using Landetix.GameComponent.Common.ImageEffect;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.Model.Battle;
using Landetix.Library.Resource;
using ResourcePath = Landetix.Library.Resource.Path;
using Landetix.GameComponent.Common.ImageEffect;

namespace Landetix.GameComponent.Battle
{
    public class BattlePhaseInit : BattlePhase
    {
        private PreloadParam preLoadParam = new PreloadParam();

        /// <summary>
        /// Switches for the optional preloads. With these defaults only the audio bank is
        /// preloaded.
        /// </summary>
        private class PreloadParam
        {
            public bool isEnablePreloadShader = false;
            public bool isEnablePreloadCharaImage = false;
            public bool isEnablePreloadPawn = false;
            public bool isEnablePreLoadEffect = false;
            public bool isEnablePreloadAudioBank = true;


            public PreloadParam()
            {
                ;
            }

            public void DecideParam()
            {
                ;
            }
        }
        
        public BattlePhaseInit()
            : base()
        {
            stateName = "init";
        }

        /// <summary>
        /// Static, so the global shader warmup runs at most once across all battles in the process.
        /// </summary>
        static bool isShaderWarmuped = false;
        /// <summary>
        /// Set when a bank load wait times out. Every later init phase then treats sound as ready
        /// without waiting.
        /// </summary>
        static bool isOnceSkipWaitBankLoading = false;
        protected override void OnBeginState(string previousPhase)
        {
            Debug.Log("start battle init phase");

            preLoadParam.DecideParam();

            // Does nothing outside the first tutorial battle. Otherwise it resets the overlay
            // state to None and starts the overlay coroutine by name.
            this.StartWhiteOutLoadingCoroutine();
        }
        protected override void OnEndState(string nextPhase)
        {
            if (BattleSceneSingletonBase<BattleGameInfo>.Instance.IsFirstTutorialBattle)
            {
                // Stopped by name, matching the string form of StartCoroutine used to start it.
                StopCoroutine("UpdateTutorialWhiteOutLoading");
            }
            Debug.Log("end battle init phase");
        }

        /// <summary>
        /// Shaders found by PreLoadShaders are kept here so they stay referenced while the phase
        /// object exists.
        /// </summary>
        List<Shader> preLoadShaderCaches = new List<Shader>();
        protected override IEnumerator Coroutine()
        {
            yield return this.CheckStartShowLoadingRoutine();

            BattleInitParam initParam = BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam;

            // Set by the sound initialisation callback. Also set at once when bank preloading is
            // off, or when an earlier battle timed out waiting for banks.
            bool isInitializedSound = false;
            if (preLoadParam.isEnablePreloadAudioBank) // ここのオン/オフで切り替えるのも危ない気はする
            {
                BattleSoundUtil.Initialize(
                    initParam,
                    () => { isInitializedSound = true; });
            }
            else
            {
                isInitializedSound = true;
            }
            if (isOnceSkipWaitBankLoading)
            {
                isInitializedSound = true;
            }

            yield return this.CheckStartShowLoadingRoutine();

            if (preLoadParam.isEnablePreloadCharaImage)
            {
                this.PreLoadCharaImages(initParam);
            }
            yield return this.CheckStartShowLoadingRoutine();

            if (preLoadParam.isEnablePreloadPawn)
            {
                BattleSceneSingletonBase<BattleMainSceneRoot>.Instance.PreLoad();
            }

            yield return this.CheckStartShowLoadingRoutine();

            BattleSceneSingletonBase<BattleHUD>.Instance.Init();

            if (BattleSceneSingletonBase<BattleGameInfo>.Instance.IsFirstTutorialBattle
                || BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.IsReplay)
            {
                // Auto mode is shown as unavailable in the first tutorial battle and in replays.
                BattleSceneSingletonBase<BattleHUD>.Instance.GetAutoModeUI().NotAvailable();
            }

            yield return this.CheckStartShowLoadingRoutine();

            bool isInitializedLight = false;

            BattleLightDirector.InitParam lightDirectorInitParam = new BattleLightDirector.InitParam(initParam);

            // A battle map kept from an earlier battle is reused if its area, stage and weather
            // match. The scene's own light director is destroyed, the map is parented here and
            // activated, and its light maps and camera clear colour are applied. A map that does
            // not match is removed instead, and lighting is built fresh below.
            if (TeldaRel.Singleton<BattleMapManager>.Instance.BattleMap != null)
            {
                GameObject battleMap = TeldaRel.Singleton<BattleMapManager>.Instance.BattleMap;
                BattleLightDirector.InitParam lastInitParam = battleMap.GetComponent<BattleLightDirector>().initParam;

                if (lastInitParam.AreaType == lightDirectorInitParam.AreaType &&
                    lastInitParam.StageType == lightDirectorInitParam.StageType &&
                    lastInitParam.WeatherType == lightDirectorInitParam.WeatherType)
                {
                    Destroy(base.transform.FindChild("BattleLightDirector").gameObject); 

                    battleMap.transform.parent = this.transform;
                    battleMap.SetActive(true);

                    LightmapSettings.lightmaps = TeldaRel.Singleton<BattleMapManager>.Instance.LightMaps;

                    var cameraClearColor = battleMap.GetComponentInChildren<BattleBackgroundColorSetting>().GetComponentInChildren<BattleBGClearColor>();
                    if (cameraClearColor != null)
                    {
                        BattleSceneSingletonBase<BattleCameraDirector>.Instance.ActiveCamera.GetComponent<Camera>().backgroundColor = cameraClearColor.CameraClearColor;
                    }

                    isInitializedLight = true;
                }
                else
                {
                    yield return StartCoroutine(TeldaRel.Singleton<BattleMapManager>.Instance.BattleMapRemover());
                }
            }

            // Fresh lighting setup: the init param is set, then Init, then PostInit, whose
            // callback flag is polled every frame until it is set.
            if (false == isInitializedLight)
            {
                BattleSceneSingletonBase<BattleLightDirector>.Instance.initParam = lightDirectorInitParam;
                BattleSceneSingletonBase<BattleLightDirector>.Instance.Init();

                bool isFinishedBattleLightDirectorPostInit = false;
                BattleSceneSingletonBase<BattleLightDirector>.Instance.PostInit(() => { isFinishedBattleLightDirectorPostInit = true; });
                while (!isFinishedBattleLightDirectorPostInit)
                {
                    yield return 0;
                }
            }

            yield return this.CheckStartShowLoadingRoutine();

            // カットインの初期化処理です

            BattleSceneSingletonBase<BattleCutScene>.Instance.Init();

            yield return this.CheckStartShowLoadingRoutine();

            if (preLoadParam.isEnablePreLoadEffect)
            {
                BattleSceneSingletonBase<BattleEffect>.Instance.PreLoad();
                yield return this.CheckStartShowLoadingRoutine();
            }

            if (preLoadParam.isEnablePreloadShader)
            {

                this.PreLoadShaders();
                yield return this.CheckStartShowLoadingRoutine();
            }


            // The 13 s limit is measured from this point, not from when sound loading began. On
            // timeout the flag below makes later battles skip this wait entirely.
            const float maxBankLoadWaitTime = 13.0f;
            float bankLoadStartTime = Time.time;

            while (false == isInitializedSound)
            {
                // The overlay can still be triggered from inside this polling loop.
                yield return this.CheckStartShowLoadingRoutine();

                if (Time.time - bankLoadStartTime > maxBankLoadWaitTime)
                {
                    Debug.LogError(string.Format("loading bank wait time is over [{0}]sec. stop waiting to complete bank loading", maxBankLoadWaitTime));
                    isOnceSkipWaitBankLoading = true;
                    break;
                }

                yield return 0;
            }

            // Marked complete before the prologue-transition and overlay waits that follow.
            BattleSceneSingletonBase<BattleGameInfo>.Instance.isLoadingCompleted = true;

            // transition中は戦闘に入らない
            if(initParam.IsWaitSceneTransition)
            {
                while(true)
                {
                    if(BattleSceneSingletonBase<BattleGameInfo>.Instance.IsFinishedPrologueTransition)
                    {
                        break;
                    }
                    yield return null;
                }
            }

            // ホワイトシーン終了を待ってから、ロード完了
            if (this.tutorialLoadingState == TutorialLoadingState.WaitMainInitialized)
            {
                this.tutorialLoadingState = TutorialLoadingState.WaitClosed;

                while (this.tutorialLoadingState != TutorialLoadingState.Finished)
                {
                    yield return null;
                }
            }

            yield return SwitchPhaseRoutine("opening");
        }

        /// <summary>
        /// Returns the three image-effect shader IDs, or an empty list when image effects are
        /// disabled.
        /// </summary>
        private List<string> GetPreLoadImageEffectShaders()
        {
            List<string> preloadShaderList = new List<string>();

            if (ImageEffectSetting.IsDisableImageEffect())
            {
                return preloadShaderList;
            }

            preloadShaderList.Add(BattleBloom._shaderID);
            preloadShaderList.Add(BattleRadialBlurFast._shaderID);
            preloadShaderList.Add(BattleFeedBackBlur._shaderID);

            return preloadShaderList;
        }

        /// <summary>
        /// Particle shader names that PreLoadShaders looks up with Shader.Find.
        /// </summary>
        private static readonly string[] preLoadParticleShaderIDs =
        {
            "Landetix/Particles/Mask/Additive",
            "Landetix/Particles/Mask/Alpha Blended",
            "Landetix/Particles/Mask/Alpha Blended Premultiply",
            "Landetix/Particles/Mask/Simple/Additive",
            "Landetix/Particles/Mask/Simple/Alpha Blended",
        };

        private List<string> GetPreLoadParticleShaders()
        {
            List<string> preloadShaderList = new List<string>();
            foreach (var shaderID in preLoadParticleShaderIDs)
            {
                preloadShaderList.Add(shaderID);
            }
            return preloadShaderList;
        }

        /// <summary>
        /// Looks up every image-effect and particle shader by name and keeps the results in
        /// preLoadShaderCaches. The global warmup then runs once per process, unless the device is
        /// low-end without enough RAM for caching.
        /// </summary>
        private void PreLoadShaders()
        {
            List<string> shaderIDs = new List<string>();

            shaderIDs.AddRange(this.GetPreLoadImageEffectShaders());
            shaderIDs.AddRange(this.GetPreLoadParticleShaders());


            foreach (var shaderID in shaderIDs)
            {
                this.preLoadShaderCaches.Add(Shader.Find(shaderID));
            }

            if (!UtilFunc.IsDeviceLow || UtilFunc.isRAMSizeEnoughForCache())
            {
                if (!isShaderWarmuped)
                {
                    Shader.WarmupAllShaders(); // WARN. かなり重い
                    isShaderWarmuped = true;
                }
            }
        }

        /// <summary>
        /// For every character of every player, loads four textures through the resource cache: the
        /// bust-up still and its mask, and the deck main image and its mask. Paths already in the
        /// cached list are skipped.
        /// </summary>
        private void PreLoadCharaImages(BattleInitParam initParam)
        {

            foreach (IBattlePlayerBase player in initParam.GetPlayers())
            {
                foreach (IBattleChara chara in player.GetUnitIF().GetCharasIF())
                {
                    uint imageId = (uint)chara.GetCharaId();
                    string bustUpStillPath = ResourcePath.Character.BustUpStill(imageId);
                    var resourceCache = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache;
                    if (!resourceCache.CachedResourceList.Contains(bustUpStillPath))
                    {
                        resourceCache.GetResource<Texture2D>(bustUpStillPath);
                    }

                    string bustUpStillMaskPath = ResourcePath.Character.BustUpStillMask(imageId);
                    if (!resourceCache.CachedResourceList.Contains(bustUpStillMaskPath))
                    {
                        resourceCache.GetResource<Texture2D>(bustUpStillMaskPath);
                    }
                    // 初期表示キャラ以外にも、この後に動的にキャラカードが使用され、画像が希に消える
                    string deckMainPath = ResourcePath.Character.DeckMain(imageId);
                    if (!resourceCache.CachedResourceList.Contains(deckMainPath))
                    {
                        resourceCache.GetResource<Texture2D>(deckMainPath);
                    }
                    string deckMainMaskPath = ResourcePath.Character.DeckMainMask(imageId);
                    if (!resourceCache.CachedResourceList.Contains(deckMainMaskPath))
                    {
                        resourceCache.GetResource<Texture2D>(deckMainMaskPath);
                    }


                }
            }
        }

        /// <summary>
        /// The overlay's progress. The states alternate between being set by the main flow
        /// (WaitOpened, WaitClosed) and by the overlay coroutine (WaitMainInitialized, Finished).
        /// </summary>
        private enum TutorialLoadingState
        {
            None,
            WaitOpened,
            WaitMainInitialized,
            WaitClosed,
            Finished,
        }

        private TutorialLoadingState tutorialLoadingState;
        private const string TutorialWhiteOutLoadingPrefabPath = "Prefabs/Battle/CutScene/FirstTutorial/WhiteOutLoading";

        /// <summary>
        /// Returns a Coroutine for callers to yield on. It completes at once unless the overlay is
        /// triggered now, and in that case it lasts until the overlay reports WaitMainInitialized.
        /// </summary>
        private Coroutine CheckStartShowLoadingRoutine()
        {
            return StartCoroutine(CheckStartShowLoadingJob());
        }

        private IEnumerator CheckStartShowLoadingJob()
        {
            if (this.CheckStartShowLoading())
            {
                while (this.tutorialLoadingState != TutorialLoadingState.WaitMainInitialized)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Triggers the overlay at most once: in the first tutorial battle, with a non-negative
        /// scene transition start time, while the state is still None, and once at least 4 s have
        /// passed. For example, a start at 10.0 and a Time.time of 14.2 give 4.2 and set
        /// WaitOpened. Earlier calls return false and are retried at the next yield point.
        /// </summary>
        private bool CheckStartShowLoading()
        {
            if (BattleSceneSingletonBase<BattleGameInfo>.Instance.IsFirstTutorialBattle == false)
            {
                return false;
            }

            BattleInitParam info = BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam;

            if(info.SceneTransStartTime < 0f)
            {
                return false;
            }

            if(this.tutorialLoadingState != TutorialLoadingState.None)
            {
                return false;
            }

            float elapsedTime = Time.time - info.SceneTransStartTime;
            if (elapsedTime >= 4.0f)
            {
                this.tutorialLoadingState = TutorialLoadingState.WaitOpened;
                return true;
            }

            return false;
        }

        private void StartWhiteOutLoadingCoroutine()
        {
            if (BattleSceneSingletonBase<BattleGameInfo>.Instance.IsFirstTutorialBattle == false)
            {
                return;
            }

            this.tutorialLoadingState = TutorialLoadingState.None;
            StartCoroutine("UpdateTutorialWhiteOutLoading");
        }

        /// <summary>
        /// Opens the overlay when the main flow asks, reports that it is open, then closes it when
        /// asked and reports Finished.
        /// </summary>
        private IEnumerator UpdateTutorialWhiteOutLoading()
        {
            // 開演待機
            while (this.tutorialLoadingState != TutorialLoadingState.WaitOpened)
            {
                yield return null;
            }

            // 開演開始
            GameObject loadingInstance = null;
            // If the prefab, the instance or its tween is missing, the open animation is skipped
            // but the state still advances, so the main flow is not left waiting.
            GameObject prefab = Resources.Load(TutorialWhiteOutLoadingPrefabPath) as GameObject;
            if (prefab != null)
            {
                loadingInstance = (GameObject)Instantiate(prefab);
                if (loadingInstance != null)
                {
                    var playTween = loadingInstance.GetComponentInChildren<UIPlayTween>();
                    if (playTween != null)
                    {
                        // Existing onFinished handlers are cleared so the local flag is the only
                        // listener. Play(true) runs the tween forward to open the overlay.
                        playTween.onFinished.Clear();

                        bool isOpened = false;
                        playTween.onFinished.Add(new EventDelegate(() => { isOpened = true; }));
                        playTween.Play(true);

                        while (!isOpened)
                        {
                            yield return null;
                        }
                    }
                }
            }

            // 開演完了合図
            // このフラグのタイミングで演奏されるように必要なデータの読み込みが行われています
            this.tutorialLoadingState = TutorialLoadingState.WaitMainInitialized;

            // 閉演待機
            while (this.tutorialLoadingState != TutorialLoadingState.WaitClosed)
            {
                yield return null;
            }

            // 閉演開始
            if (loadingInstance != null)
            {
                var playTween = loadingInstance.GetComponentInChildren<UIPlayTween>();
                if (playTween != null)
                {
                    bool isClosed = false;
                    // The handlers are cleared again so the open flag's handler cannot fire.
                    // Play(false) runs the tween in reverse to close the overlay.
                    playTween.onFinished.Clear();
                    playTween.onFinished.Add(new EventDelegate(() => { isClosed = true; }));
                    playTween.Play(false);

                    while (!isClosed)
                    {
                        yield return null;
                    }
                }
            }

            // Finished releases the main Coroutine's last wait before it switches to "opening".
            this.tutorialLoadingState = TutorialLoadingState.Finished;
        }
    }
}
