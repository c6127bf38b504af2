/*
 * Drives the battle's cut-in effects from one scene singleton: skill cut-ins with an optional
 * super-skill camera sequence, queued character-capture effects, win, lose and boss-defeat
 * results, and the tutorial, helper, third-attacker, skill-combo and KILLER cut-ins. Init must run
 * once before use. It loads prefabs from Resources under prefaBaseDirectory, instantiates them as
 * inactive children of this object and keeps their components in fields, skipping effects that the
 * current battle (read from BattleGameInfo) does not need. The public Play and Start methods hand
 * work to those instances and pass a finish callback through. When an instance is missing, most of
 * them call the callback at once so callers continue. Capture requests go into a queue that Update
 * drains one at a time while the capture effect is idle, and BattleHUD is hidden and restored
 * around each effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Landetix.Model.Battle;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// バトル中専用のカットイン制御クラス
    /// 
    /// カットインは以下の２つのタイミングで使用されます。
    /// ・スキル発動時
    /// ・勝利時、敗北時
    /// 
    /// それぞれ再生方法がことなるため、
    /// API（paramを出力する）は以下の２系統になっています。
    /// </summary>
    public class BattleCutScene : BattleSceneSingletonBase<BattleCutScene>
    {
        /// <summary>
        /// バトルで使用するアセットバンドル名
        /// </summary>
        public static readonly string TextureAssetBundleName = "BattleCutScene";

        /// <summary>
        /// キャラ捕獲演出中？
        /// </summary>
        public bool IsShowingCaptureChara
        {
            // Returns true while the capture effect object is active or requests are still queued.
            // When no capture instance exists yet it returns false even if the queue holds
            // entries, because the queue is only checked inside the non-null branch.
            get
            {
                if (this.captureCharaInstance != null)
                {
                    return this.captureCharaInstance.gameObject.activeInHierarchy || captureCharaQueue.Count > 0;
                }
                return false;
            }
        }

        /// <summary>
        /// 勝利時の演出ビジュアル
        /// </summary>
        GameObject afterWinCutin;

        /// <summary>
        /// 敗北時の演出ビジュアル
        /// </summary>
        GameObject afterLoseCutin;

        /// <summary>
        /// 敵大将撃破時の演出ビジュアル
        /// </summary>
        GameObject bossDefeatPrefab;

        /// <summary>
        /// プレファブのベースディレクトリ
        /// </summary>
        [SerializeField]
        string prefaBaseDirectory = string.Empty;

        /// <summary>
        /// 勝利時の演出ビジュアルのプレファブ
        /// </summary>
        [SerializeField]
        string afterWinCutinPath = string.Empty;

        /// <summary>
        /// 敗北時の演出ビジュアルのプレファブ
        /// </summary>
        [SerializeField]
        string afterLoseCutinPath = string.Empty;

        /// <summary>
        /// 敵大将撃破時の演出ビジュアルのプレファブ
        /// </summary>
        [SerializeField]
        string bossDefeatPrefabPath = string.Empty;

        /// <summary>
        /// 超必殺技演出に使用するカメラのプレファブ名
        /// </summary>
        [SerializeField]
        BattleSkillCamera skillCamPrefab;

        /// <summary>
        /// 超必殺技演出に使用するカメラ
        /// </summary>
        [SerializeField]
        Camera cutInCamera;

        /// <summary>
        /// カットイン演出プレファブのリスト
        /// </summary>
        [SerializeField]
        List<CutInInstOrPrefab> cutInPrefabs = new List<CutInInstOrPrefab>();

        /// <summary>
        /// キャラ捕獲演出プレファブ名
        /// </summary>
        [SerializeField]
        string captureCharaPrefabPath = string.Empty;

        /// <summary>
        /// チュートリアルバトルで再生するカットイン演出プレファブ名
        /// </summary>
        [SerializeField]
        string FirstTutorialCutinPrefabPath = string.Empty;

        /// <summary>
        /// 援軍バトルで再生するカットイン演出プレファブ名
        /// </summary>
        [SerializeField]
        string HelperAppearanceCutinPrefabPath = string.Empty;

        /// <summary>
        /// 3人目連撃で再生するカットイン演出プレファブ名
        /// </summary>
        [SerializeField]
        string Npc3ContinuousCutinPrefabPath = string.Empty;

        /// <summary>
        /// スキル連撃演出プレファブ名
        /// </summary>
        [SerializeField]
        string ActiveSkillComboCutinPrefabPath = string.Empty;

        /// <summary>
        /// KILLER演出プレファブ名
        /// </summary>
        [SerializeField]
        string KillerCutinPrefabPath = string.Empty;

        /// <summary>
        /// カットイン演出プレファブのキャッシュ
        /// </summary>
        List<CutInInstOrPrefab> cutInInstances;

        /// <summary>
        /// 超必殺技演出に使用するカメラのインスタンス
        /// </summary>
        BattleSkillCamera skillCamInstance;

        /// <summary>
        /// キャラ捕獲演出インスタンス
        /// </summary>
        BattleCaptureChara captureCharaInstance;

        /// <summary>
        /// キャラ捕獲演出用データのキュー
        /// </summary>
        Queue<CaptureCharaData> captureCharaQueue = new Queue<CaptureCharaData>();

        /// <summary>
        /// チュートリアル演出インスタンス
        /// </summary>
        BattleFirstTutorialCutin firstTutorialCutinInstance;

        /// <summary>
        /// 援軍演出インスタンス
        /// </summary>
        BattleHelperAppearanceCutIn helperAppearanceCutInInstance;

        /// <summary>
        /// 3人目連撃演出インスタンス
        /// </summary>
        BattleNpc3ContinuousCutin npc3ContinuousInstance;

        /// <summary>
        /// スキル連撃演出インスタンス
        /// </summary>
        BattleActiveSkillComboCutin activeSkillComboInstance;

        /// <summary>
        /// KILLER演出インスタンス
        /// </summary>
        BattleKillerCutin killerInstance;

        // 初期化済み?
        bool isInitialized = false;

        #region MonoBehaviour methods

        /// <summary>
        /// Capture requests are processed only after Init has run. Anything queued by
        /// StartCaptureCharaMain's caller before that stays in the queue, and its delay does not
        /// count down, until initialization.
        /// </summary>
        void Update()
        {
            if (isInitialized)
            {
                UpdateCaptureCharaDataQueue();
            }
        }

        #endregion // MonoBehaviour methods

        #region override methods

        /// <summary>
        /// 独自の初期化処理
        /// </summary>
        protected override void Initialize()
        {
            // Base initialization runs first. Then pending capture requests are discarded, and the
            // cut-in camera starts both inactive and disabled. StartCutInStill later reactivates
            // only its GameObject.
            base.Initialize();
            // キューの中をクリアー
            captureCharaQueue.Clear();

            this.cutInCamera.gameObject.SetActive(false);
            this.cutInCamera.enabled = false;

        }
        #endregion // override methods

        #region Publlc methods

        /// <summary>
        /// 外部から呼ばれるオーバーロードメソッド
        /// 
        /// バトル中に時間のかかる初期化処理はなるべく行いたくないので、
        /// ゲーム開始時に此処を呼ばず遅延初期化処理に回します。
        /// </summary>
        public void Init()
        {
            // Repeated Init calls are no-ops. The flag is set only at the end of _Init, after all
            // loading is done.
            if (isInitialized)
            {
                return;
            }
            _Init(null);
        }

        #endregion //Public methods

        /// <summary>
        /// 初期化処理
        /// </summary>
        void _Init(System.Action finishCallback)
        {
            // Each helper returns early on its own failure without affecting the others, so a
            // missing prefab only leaves that one field null. finishCallback runs before
            // isInitialized is set, so code in the callback still sees the object as
            // uninitialized.
            _InitAfterWinOrDefeatCutin();
            _InitAfterLoseCutin();
            _InitSkillCutin();
            _InitCaptureChara();
            _InitFirstTutorial();
            _InitSuperSkillCutScene();
            _InitHelperAppearanceCutIn();
            _InitNpc3ContinuousCutIn();
            _InitActiveSkillComboCutIn();
            _InitKillerCutIn();
            if (finishCallback != null)
            {
                finishCallback();
            }

            isInitialized = true;
        }

        GameObject _LoadPrefab(string path)
        {
            // The serialized path is appended to the base directory with no separator added. For
            // example, base "Battle/" and path "WinCutin" give "Battle/WinCutin". On failure the
            // error is logged and null is returned, which each caller treats as "skip this
            // effect".
            string assetPath = prefaBaseDirectory + path;

            var prefab = Resources.Load(assetPath) as GameObject;

            if (prefab == null)
            {
                Debug.LogError(string.Format("failed to Resources.Load( [{0}] )", assetPath));
            }
            return prefab;
        }

        GameObject _Instantiate(GameObject prefab)
        {
            // A null prefab passes straight through as null, so callers can chain load and
            // instantiate behind a single null check.
            if (prefab == null)
            {
                return null;
            }

            var instance = Instantiate(prefab) as GameObject;
            if (instance == null)
            {
                Debug.LogError(@"failed to Instantiate prefab : " + prefab.name);
            }

            //----------------------------------
            // Hierarchyを整理するため、カットイン演出プレファブを
            // シーン直下ではなく、自身の子要素として保持します。
            //----------------------------------
            if (instance != null)
            {
                // New instances start inactive and parented under this object, so nothing shows
                // until it is activated. PlayBattleResultCutin does that activation explicitly for
                // result cut-ins.
                instance.SetActive(false);
                instance.transform.parent = this.gameObject.transform;
            }

            return instance;
        }

        /// <summary>
        /// カットイン演出の初期化
        /// </summary>
        void _InitSkillCutin()
        {
            // Builds a fresh list from the serialized cutInPrefabs, replacing each prefab
            // reference with an initialized instance's BattleCutInBase. Entries with a null
            // reference, a failed instantiation or no BattleCutInBase component are dropped, so
            // cutInInstances may have fewer entries than configured, or none. The serialized list
            // itself is left holding the prefabs.
            var newCutInPrefabs = new List<CutInInstOrPrefab>();
            foreach (var cutInInstOrPrefab in cutInPrefabs)
            {
                if (cutInInstOrPrefab.instOrPrefab == null)
                {
                    continue;
                }

                var instance = _Instantiate(cutInInstOrPrefab.instOrPrefab.gameObject);
                if (instance == null)
                {
                    continue;
                }

                var script = instance.GetComponent< BattleCutInBase >();
                if (script == null)
                {
                    continue;
                }

                // Initialize runs once here, before any Play. The same instance is then reused for
                // every skill cut-in on its side.
                script.Initialize();

                var newCutInInstOrPrefab = new BattleCutScene.CutInInstOrPrefab();
                newCutInInstOrPrefab.instOrPrefab = script;
                // The side flag is copied unchanged. GetCutInInstance selects by it, so the
                // configured list needs an entry for each side for both sides to get a cut-in.
                newCutInInstOrPrefab.isFriend = cutInInstOrPrefab.isFriend;
                newCutInInstOrPrefab.isPrefab = false;

                newCutInPrefabs.Add(newCutInInstOrPrefab);
            }

            cutInInstances = newCutInPrefabs;
        }

        /// <summary>
        /// 勝敗カットインの初期化
        /// </summary>
        void _InitAfterWinOrDefeatCutin()
        {
            // Only one win prefab is preloaded: the boss-defeat one for main-unit battles, the
            // normal win one otherwise. IsMainUnitBattle is treated as false when initParam is
            // null. The other variant is loaded later on demand by GetResultPrefab, and only the
            // prefab asset is kept here, nothing is instantiated.
            if (BattleGameInfo.Instance == null)
            {
                return;
            }

            // 主将戦用のカットイン演出を読み込むか
            var isMainUnitBattle = false;
            if (BattleGameInfo.Instance.initParam != null)
            {
                isMainUnitBattle = BattleGameInfo.Instance.initParam.IsMainUnitBattle;
            }

            var path = isMainUnitBattle ? bossDefeatPrefabPath : afterWinCutinPath;

            var prefab = _LoadPrefab(path);
            if (prefab == null)
            {
                return;
            }

            if (isMainUnitBattle)
            {
                bossDefeatPrefab = prefab;
            }
            else
            {
                afterWinCutin = prefab;
            }
        }

        /// <summary>
        /// 敗北カットインの初期化
        /// </summary>
        void _InitAfterLoseCutin()
        {
            // The lose prefab is preloaded for every battle, unlike the win variants. It is
            // instantiated only when a result is played.
            var path = afterLoseCutinPath;

            var prefab = _LoadPrefab(path);
            if (prefab == null)
            {
                return;
            }

            afterLoseCutin = prefab;
        }

        /// <summary>
        /// 捕獲演出の初期化
        /// </summary>
        void _InitCaptureChara()
        {
            // Preloads the capture effect only when some Side.B character carries a Capture_Chara
            // drop, and the search stops at the first match. When none does, the instance stays
            // null and StartCaptureCharaMain creates it on first use.
            if (BattleGameInfo.Instance == null || BattleGameInfo.Instance.battle == null)
            {
                return;
            }

            // ドロップの対象となっているキャラが居るかどうか
            bool isPackUpChara = false;

            List<IBattleChara> charas = BattleGameInfo.Instance.battle.GetUnitIF(Side.B).GetCharasIF();

            foreach (var chara in charas)
            {
                var findDrop = chara.GetDropItemData().Find(x => x.lootType == LootMasterEntry.LootType.Capture_Chara);
                if (findDrop != null)
                {
                    isPackUpChara = true;
                    break;
                }
            }

            if (!isPackUpChara)
            {
                return;
            }

            var prefab = _LoadPrefab(captureCharaPrefabPath);
            if (prefab == null)
            {
                return;
            }

            var instance = _Instantiate(prefab);
            if (instance == null)
            {
                return;
            }

            var script = instance.GetComponent<BattleCaptureChara>();
            if (script == null)
            {
                return;
            }

            // Initialize is called before the script is stored, so this path never leaves
            // captureCharaInstance pointing at an uninitialized component.
            script.Initialize();

            captureCharaInstance = script;
        }

        /// <summary>
        /// チュートリアル演出の初期化
        /// </summary>
        void _InitFirstTutorial()
        {
            // The tutorial cut-in exists only in the first tutorial battle. Elsewhere the field
            // stays null, and PlayFirstTutorialBattleCutin just calls its callback.
            if (BattleGameInfo.Instance == null || !BattleGameInfo.Instance.IsFirstTutorialBattle)
            {
                return;
            }

            var prefab = _LoadPrefab(FirstTutorialCutinPrefabPath);
            if (prefab == null)
            {
                return;
            }

            var instance = _Instantiate(prefab);
            if (instance == null)
            {
                return;
            }

            var script = instance.GetComponent<BattleFirstTutorialCutin>();
            if (script == null)
            {
                return;
            }

            firstTutorialCutinInstance = script;
        }

        /// <summary>
        /// 超必殺技演出の初期化
        /// </summary>
        void _InitSuperSkillCutScene()
        {
            // The skill camera comes from a serialized component reference rather than Resources,
            // so it bypasses _LoadPrefab and the base directory.
            if (skillCamPrefab == null)
            {
                return;
            }

            var instance = _Instantiate(skillCamPrefab.gameObject);
            if (instance == null)
            {
                return;
            }

            var script = instance.GetComponent<BattleSkillCamera>();
            if (script == null)
            {
                return;
            }


            script.LoadBackGround(this.transform);      // 背景をロード
            script.Initialize(this.transform);          // ターゲット背景にセット
            skillCamInstance = script;
        }

        /// <summary>
        /// 援軍演出の初期化
        /// </summary>
        void _InitHelperAppearanceCutIn()
        {
            // The helper cut-in is prepared only when the battle has helper character data.
            if (BattleGameInfo.Instance == null || BattleGameInfo.Instance.battle == null || BattleGameInfo.Instance.battle.HelperCharacterData == null)
            {
                return;
            }

            var prefab = _LoadPrefab(HelperAppearanceCutinPrefabPath);
            if (prefab == null)
            {
                return;
            }

            var instance = _Instantiate(prefab);
            if (instance == null)
            {
                return;
            }

            var script = instance.GetComponent<BattleHelperAppearanceCutIn>();
            if (script == null)
            {
                return;
            }

            helperAppearanceCutInInstance = script;
        }

        /// <summary>
        ///  3人目連撃演出の初期化
        /// </summary>
        void _InitNpc3ContinuousCutIn()
        {
            // The third-attacker cut-in is prepared only for BattleType.NPCEvent battles. In other
            // battle types, PlayNpc3ContinuousCutin falls back to calling its callback.
            if (BattleGameInfo.Instance == null || BattleGameInfo.Instance.battle == null || BattleGameInfo.Instance.battle.currentBattleType != BattleType.NPCEvent)
            {
                return;
            }

            var prefab = _LoadPrefab(Npc3ContinuousCutinPrefabPath);
            if (prefab == null)
            {
                return;
            }

            var instance = _Instantiate(prefab);
            if (instance == null)
            {
                return;
            }

            var script = instance.GetComponent<BattleNpc3ContinuousCutin>();
            if (script == null)
            {
                return;
            }

            npc3ContinuousInstance = script;
        }

        /// <summary>
        /// スキル連撃演出の初期化
        /// </summary>
        void _InitActiveSkillComboCutIn()
        {
            // The skill-combo and KILLER cut-ins are prepared in every battle with no
            // BattleGameInfo checks, and each is initialized before being stored.
            var prefab = _LoadPrefab(ActiveSkillComboCutinPrefabPath);
            if (prefab == null)
            {
                return;
            }

            var instance = _Instantiate(prefab);
            if (instance == null)
            {
                return;
            }

            var script = instance.GetComponent<BattleActiveSkillComboCutin>();
            if (script == null)
            {
                return;
            }

            script.Initialize();

            activeSkillComboInstance = script;
        }

        /// <summary>
        /// KILLER演出の初期化
        /// </summary>
        void _InitKillerCutIn()
        {
            var prefab = _LoadPrefab(KillerCutinPrefabPath);
            if (prefab == null)
            {
                return;
            }

            var instance = _Instantiate(prefab);
            if (instance == null)
            {
                return;
            }

            var script = instance.GetComponent<BattleKillerCutin>();
            if (script == null)
            {
                return;
            }

            script.Initialize();

            killerInstance = script;
        }

        #region カットイン演出の開始API

        /// <summary>
        /// スキル発動時のカットイン演出を開始する。
        /// 超必殺技の場合はカットイン後に超必殺技演出へ切り替える。
        /// </summary>
        /// <param name="skillComposer"></param>
        /// <param name="chara"></param>
        /// <param name="isSuperSkill"></param>
        /// <param name="comboInfo"></param>
        /// <param name="damageType"></param>
        /// <param name="finishCallback"></param>
        public void StartScene(GameObject skillComposer, IBattleChara chara, bool isSuperSkill, ActiveSkillComboInfo comboInfo, DamageType damageType, System.Action finishCallback)
        {
            // Runs when the still cut-in hands off. A super skill continues into the skill-camera
            // sequence, which restores the HUD itself with its own timing. Any other skill
            // restores the HUD here with the same 0.15 value used to hide it, then finishes.
            System.Action cutInFinishCallback = () =>
            {
                if (isSuperSkill)
                {
                    StartSuperSkillCutScene(skillComposer, chara, comboInfo, damageType, finishCallback);
                }
                else
                {
                    if (BattleHUD.Instance != null)
                    {
                        BattleHUD.Instance.Show(0.15f);      // 超必発動時以外はここでHUD表示を行う
                    }
                    if (finishCallback != null)
                    {
                        finishCallback();
                    }
                }
            };
            // The HUD is hidden before the cut-in starts. If no cut-in exists for the side,
            // cutInFinishCallback runs synchronously, and for a non-super skill the HUD is shown
            // again right away.
            if (BattleHUD.Instance != null)
            {
                BattleHUD.Instance.Hide(0.15f);
            }
            StartCutInStill(chara, isSuperSkill, comboInfo, damageType, cutInFinishCallback);
        }

        /// <summary>
        /// カットイン演出依存クラスの取得（すでに初期化済みのオブジェクト）
        /// </summary>
        /// <param name="chara"></param>
        /// <returns></returns>
        BattleCutInBase GetCutInInstance(IBattleChara chara)
        {
            // Side.A counts as friend, and any other side uses the enemy entry. Find returns the
            // first match, so with two entries for one side only the first is ever played. With
            // none, an error is logged and null is returned.
            bool isFriend = false;
            if (chara.GetSide() == Side.A)
            {
                isFriend = true;
            }

            var cutInInstOrPrefab = cutInInstances.Find(x => x.isFriend == isFriend);
            if (cutInInstOrPrefab == null)
            {
                Debug.LogError("failed to find CutInInstance of side : " + chara.GetSide());
                return null;
            }
           
            return cutInInstOrPrefab.instOrPrefab;
        }

        void StartCutInStill(IBattleChara chara, bool isSuperSkill, ActiveSkillComboInfo comboInfo, DamageType damageType ,System.Action swichCameraCallback)
        {
            var cutInInstance = GetCutInInstance(chara);
            // With no cut-in for this side nothing plays and swichCameraCallback is called at once,
            // so the caller's finishCallback still fires.
            if (cutInInstance != null)
            {
                // The cut-in camera object is active only during the still. The finish action
                // passed to Play turns it off again.
                this.cutInCamera.gameObject.SetActive(true);

                System.Action cutInFinishAction = () =>
                {
                    this.cutInCamera.gameObject.SetActive(false);
                };

                cutInInstance.Play(cutInCamera, chara, isSuperSkill, comboInfo, damageType, swichCameraCallback, cutInFinishAction);
            }
            else if (swichCameraCallback != null)
            {
                swichCameraCallback();
            }
        }

        void StartSuperSkillCutScene(GameObject target, IBattleChara chara, ActiveSkillComboInfo comboInfo, DamageType damageType, System.Action finishCallBack)
        {
            // The main camera is taken from the director's active camera and disabled while the
            // skill camera plays. The closure keeps that same reference, so the camera that was
            // disabled is the one re-enabled. Without a director, nothing is disabled, and only
            // the HUD and callback steps run at the end.
            Camera mainCamera = null;
            if (BattleCameraDirector.Instance != null)
            {
                mainCamera = BattleCameraDirector.Instance.ActiveCamera.GetComponent<Camera>();
            }

            if (mainCamera != null)
            {
                mainCamera.enabled = false;
            }

            // On finish the order is: re-enable the main camera, start its bloom fade-in of 0.5,
            // show the HUD with (0.5, 0.25), then call the caller's callback. The callback
            // therefore sees the main camera already active.
            System.Action cutInFinishAction = () =>
            {
                if (mainCamera != null)
                {
                    mainCamera.enabled = true;
                    BattleCamera cam = mainCamera.gameObject.GetComponent<BattleCamera>();
                    if (cam != null)
                    {
                        cam.BloomFadeIn(0.5f);
                    }
                }
                if (BattleHUD.Instance != null)
                {
                    BattleHUD.Instance.Show(0.5f, 0.25f); // カメラ切り替えと同時にHUD表示
                }

                if (finishCallBack != null)
                {
                    finishCallBack();
                }
            };
           

            skillCamInstance.Play(target, chara, comboInfo, damageType, null, cutInFinishAction, null);
        }

        #endregion // カットイン演出の開始API

        #region キャラ捕獲演出の開始API

        public void StartCaptureChara(IBattleChara chara, float delay = 0f, System.Action finishCallback = null)
        {
            // This only enqueues the request. Playback starts from UpdateCaptureCharaDataQueue, at
            // the earliest on the next Update after Init, and the delay counts down while the
            // request waits.
            var captureCharaData = new CaptureCharaData();
            captureCharaData.chara = chara;
            captureCharaData.delay = delay;
            captureCharaData.finishCallback = finishCallback;

            captureCharaQueue.Enqueue(captureCharaData);
        }

        public void UpdateCaptureCharaDataQueue()
        {
            // Starts at most one queued request per call, and only when the capture effect is
            // absent or inactive. It then ages the remaining requests by this frame's deltaTime,
            // clamped at zero. For example, a request queued with delay 1.0 behind a capture that
            // stays active 0.6 more seconds starts with about 0.4 left. The request just dequeued
            // is not aged in that frame.
            if (captureCharaQueue.Count == 0)
            {
                return;
            }
            // An absent instance is accepted here too, because StartCaptureCharaMain creates it on
            // demand.
            if (captureCharaInstance == null || !captureCharaInstance.gameObject.activeInHierarchy)
            {
                CaptureCharaData data = captureCharaQueue.Dequeue();
                if (data != null)
                {
                    StartCaptureCharaMain(data.chara, data.delay, data.finishCallback);
                }
            }

            // The loop changes only fields of the queued objects, not the queue itself, so
            // enumeration stays valid. CaptureCharaData is a class, so the reduced delay persists
            // in the queued object.
            foreach (var data in captureCharaQueue)
            {
                data.delay -= Time.deltaTime;
                if (data.delay < 0)
                {
                    data.delay = 0;
                }
            }
        }


        void StartCaptureCharaMain(IBattleChara chara, float delay = 0f, System.Action finishCallback = null)
        {
            // The started event fires before the instance check, so listeners get a started event
            // even when creation then fails.
            if (BattleEventHandler.Instance != null)
            {
                BattleEventHandler.Instance.EventCaptureCharaStarted(chara);
            }
            // Lazy creation repeats _InitCaptureChara's steps without its drop check, which covers
            // battles where no capture drop was found at Init time.
            if (captureCharaInstance == null)
            {
                var prefab = _LoadPrefab(captureCharaPrefabPath);
                if (prefab != null)
                {
                    var instance = _Instantiate(prefab);
                    if (instance != null)
                    {
                        var script = instance.GetComponent<BattleCaptureChara>();
                        if (script != null)
                        {
                            script.Initialize();

                            captureCharaInstance = script;
                        }
                    }
                }
            }

            // On creation failure the request ends immediately. The finished event and the
            // callback are issued only when a callback was given.
            if (captureCharaInstance == null)
            {
                // インスタンス初期化失敗
                if (finishCallback != null)
                {
                    if (BattleEventHandler.Instance != null)
                    {
                        BattleEventHandler.Instance.EventCaptureCharaFinished(chara);
                    }
                    finishCallback();
                }
                return;
            }

            // Completion order is the caller's callback, then the finished event, then the HUD.
            // The HUD is shown only if no other capture waits in the queue, so back-to-back
            // captures keep it hidden between them.
            System.Action cutInFinishAction = () =>
            {
                if (finishCallback != null)
                {
                    finishCallback();
                }
 
                if (BattleEventHandler.Instance != null)
                {
                    BattleEventHandler.Instance.EventCaptureCharaFinished(chara);
                }

                if (captureCharaQueue.Count == 0)
                {
                    BattleHUD.Instance.Show(0.2f);        // 全ての捕獲演出の終了で、HUD表示
                }
            };
            // Hide receives the same delay value that Play gets. The effect itself is played by
            // character id rather than with the IBattleChara.
            BattleHUD.Instance.Hide(0.2f, delay);     // 捕獲演出開始でHUD非表示
            captureCharaInstance.Play(chara.GetCharaId(), delay, cutInFinishAction);
        }

        #endregion // キャラ捕獲演出の開始API

        #region 勝敗演出の指示API

        GameObject GetResultPrefab(bool isWin, bool isBossBattle)
        {
            // A win with isBossBattle picks bossDefeatPrefab, a win without it picks
            // afterWinCutin, and any loss picks afterLoseCutin regardless of isBossBattle. Each
            // prefab is cached after its first successful load, while a failed load leaves the
            // field null, so the next call tries Resources.Load again.
            if (isWin)
            {
                if (isBossBattle)
                {
                    if (bossDefeatPrefab == null)
                    {
                        bossDefeatPrefab = _LoadPrefab(bossDefeatPrefabPath);
                    }
                    return bossDefeatPrefab;
                }
                else
                {
                    if (afterWinCutin == null)
                    {
                        afterWinCutin = _LoadPrefab(afterWinCutinPath);
                    }
                    return afterWinCutin;
                }
            }

            if (afterLoseCutin == null)
            {
                afterLoseCutin = _LoadPrefab(afterLoseCutinPath);
            }
            return afterLoseCutin;
        }

        GameObject InstantiateResultCutin(bool isWin, bool isBossBattle)
        {
            // Each call creates a new inactive copy of the cached prefab. The prefab itself is
            // never activated.
            var original = GetResultPrefab(isWin, isBossBattle);
            if (original == null)
            {
                return null;
            }

            var instance = _Instantiate(original);
            return instance;
        }

        /// <summary>
        /// 勝敗カットシーンの再生
        /// </summary>
        /// <param name="isWin"></param>
        /// <param name="isBossBattle"></param>
        /// <param name="finishCallback"></param>
        public void PlayBattleResultCutin(bool isWin, bool isBossBattle, System.Action finishCallback)
        {
            // With no result prefab, the callback runs at once and the HUD is left as it was.
            var resultCutin = InstantiateResultCutin(isWin, isBossBattle);
            if (resultCutin == null)
            {
                if (finishCallback != null)
                {
                    finishCallback();
                }
                return;
            }

            resultCutin.SetActive(true);

            BattleHUD.Instance.Hide(0.2f);       // 勝利、敗北は陣営ＨＵＤを消す

            // BattleAfterText is checked first, so a prefab carrying both components takes that
            // branch and the splash is left unconfigured.
            var battleAfterText = resultCutin.GetComponent<BattleAfterText>();
            var defeatCommanderSplash = resultCutin.GetComponent<BattleDefeatCommanderSplash>();

            if (battleAfterText != null)
            {
                // Auto-destroy is switched off and the caller's callback is handed over. This
                // class does not destroy the copy afterwards.
                battleAfterText.isAutoDestroy = false;
                battleAfterText.finishCallback = finishCallback;
            }
            else if (defeatCommanderSplash != null)
            {
                // ボス討伐演出
                var enemyLeader = BattleGameInfo.Instance.battle.GetUnitIF(Side.B).GetLeaderCharaIF();
                // A missing Side.B leader only skips the id, name and boss voice. The camera and
                // OnFinishAction are still assigned below.
                if (enemyLeader == null)
                {
                    Debug.LogError("boss IBattleChara is null");
                }
                else
                {
                    defeatCommanderSplash.CharacterID = enemyLeader.GetCharaId();
                    defeatCommanderSplash.CharacterName = enemyLeader.GetName();

                    BattleSoundUtil.PlayDefeatBossVoice(enemyLeader.GetCharaId(), 0f);
                }

                defeatCommanderSplash.BattleCam = BattleCameraDirector.Instance.ActiveCamera;
                defeatCommanderSplash.OnFinishAction = finishCallback;
            }
            else
            {
                // When neither known component is present, the copy is discarded and the callback
                // runs immediately, while the HUD stays hidden from the Hide call above.
                Destroy(resultCutin);
                if (finishCallback != null)
                {
                    finishCallback();
                }
            }
        }

        #endregion // 勝敗演出の指示API

        #region チュートリアル演出の指示API

        /// <summary>
        /// チュートリアル演出の再生時間取得
        /// </summary>
        /// <returns></returns>
        public float GetFirstTutorialBattleCutinLength()
        {
            // Returns 0 when no tutorial instance exists, which is every battle other than the
            // first tutorial, so a caller waiting on this length does not wait.
            if (firstTutorialCutinInstance != null)
            {
                return firstTutorialCutinInstance.GetAnimationLength();
            }
            return 0;
        }

        /// <summary>
        /// チュートリアル演出の再生
        /// </summary>
        /// <param name="finishCallback"></param>
        public void PlayFirstTutorialBattleCutin(System.Action finishCallback = null)
        {
            // Without an instance the callback is invoked synchronously, so callers continue in
            // the same frame. The helper, third-attacker, skill-combo and KILLER play methods
            // below follow the same rule.
            if (firstTutorialCutinInstance != null)
            {
                firstTutorialCutinInstance.Play(finishCallback);
            }
            else if (finishCallback != null)
            {
                finishCallback();
            }
        }
        #endregion //チュートリアル演出の指示API

        #region 援軍演出の指示API

        /// <summary>
        /// 援軍カットインの再生時間取得
        /// </summary>
        /// <returns></returns>
        public float GetHelperAppearanceButInLength()
        {
            // Uses the same zero fallback as the tutorial length, for battles without helper data.
            if (helperAppearanceCutInInstance != null)
            {
                return helperAppearanceCutInInstance.AnimationLength;
            }
            return 0f;
        }

        /// <summary>
        /// 援軍カットインの再生
        /// </summary>
        /// <param name="finishCallback"></param>
        public void PlayHelperAppearanceCutIn(System.Action finishCallback = null)
        {
            if (helperAppearanceCutInInstance != null)
            {
                helperAppearanceCutInInstance.Play(finishCallback);
            }
            else if (finishCallback != null)
            {
                finishCallback();
            }
        }
        #endregion // 援軍演出の指示API

        #region 3人目連撃演出の指示API

        /// <summary>
        /// 3人目連撃カットインの再生
        /// </summary>
        /// <param name="progressIndex"></param>
        /// <param name="finishCallback"></param>
        public void PlayNpc3ContinuousCutin(int progressIndex, System.Action finishCallback = null)
        {
            if (npc3ContinuousInstance != null)
            {
                // progressIndex is passed through unchanged, and its interpretation is left to the
                // cut-in.
                npc3ContinuousInstance.Play(progressIndex, finishCallback);
            }
            else if (finishCallback != null)
            {
                finishCallback();
            }
        }
        #endregion // 3人目連撃演出の指示API

        #region スキル連撃演出の指示API

        /// <summary>
        /// スキル連撃演出の再生
        /// </summary>
        /// <param name="comboInfo"></param>
        /// <param name="finishCallback"></param>
        public void PlayActiveSkillComboCutin(ActiveSkillComboInfo comboInfo, System.Action finishCallback = null)
        {
            if (activeSkillComboInstance != null)
            {
                activeSkillComboInstance.Play(comboInfo, finishCallback);
            }
            else if (finishCallback != null)
            {
                finishCallback();
            }
        }
        #endregion

        #region KILLER演出の指示API

        /// <summary>
        /// KILLER演出再生
        /// </summary>
        /// <param name="damageInfo"></param>
        /// <param name="finishCallback"></param>
        public void PlayKillerCutin(BattleDamageInfo damageInfo, System.Action finishCallback = null)
        {
            if (killerInstance != null)
            {
                killerInstance.Play(damageInfo, finishCallback);
            }
            else if (finishCallback != null)
            {
                finishCallback();
            }
        }
        #endregion

        #region ヘルパークラス

        /// <summary>
        /// Pairs a cut-in component with its side. Entries in cutInPrefabs come from the Inspector
        /// and keep isPrefab at its default. Copies built by _InitSkillCutin hold instantiated
        /// components with isPrefab set to false.
        /// </summary>
        [System.Serializable]
        class CutInInstOrPrefab
        {
            /// <summary>
            /// プレファブからインスタンスを生成した後に、
            /// プレファブを保持していた変数に、インスタンスの参照を格納する事で
            /// メモリ使用量を減らすために使用。
            /// 
            /// プレファブを保持しているか？（デフォルトtrue）
            /// </summary>
            [HideInInspector]
            public bool isPrefab = true;

            /// <summary>
            /// インスタンス（プレファブ）
            /// </summary>
            public BattleCutInBase instOrPrefab;

            /// <summary>
            /// 味方側なら[true]
            /// </summary>
            public bool isFriend;
        }

        /// <summary>
        /// キャラ捕獲演出用のデータクラス
        /// </summary>
        class CaptureCharaData
        {
            /// <summary>
            /// 捕獲されるキャラ
            /// </summary>
            public IBattleChara chara;

            /// <summary>
            /// 演出開始までの遅延時間
            /// </summary>
            public float delay;

            /// <summary>
            /// 演出終了時に呼ばれるコールバック
            /// </summary>
            public System.Action finishCallback;
        }

        #endregion
    }
}
