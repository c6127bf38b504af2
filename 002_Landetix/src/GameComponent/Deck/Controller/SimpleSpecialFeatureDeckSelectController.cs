/*
 * Builds and drives a horizontally swiped set of special-feature deck pages. GetInitializer sorts
 * the deck IDs and creates one page per deck under the grid. It then runs all page initializers in
 * parallel, stamps unit positions and attaches a fade controller to every unit. It must finish
 * before SnapToDeckID, SetDeckUnitDisabled or SetDeckUnitDescription are called, because those
 * read the maps it fills. The sorted ID list maps snapper page indexes to deck IDs and back, and
 * page and scroll events are passed outward as this component's own events. Update turns the
 * scroll view's drag flag into swipe start and end events, and per-unit fade and description
 * controllers live in maps keyed by a "deckID:unitID" string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Landetix.GameComponent.Common.UI;
using TeldaRel;
using Landetix.GameComponent.Deck;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.Model.DeckCharacter;
using Landetix.Model.Deck;
using Landetix.Model;
using Landetix.Model.Animation;

// 簡易特殊戦で使う編成画面の一部。
// 特殊戦用の編成ウィンドウに配置され、編成から出撃ボタンまでに配置する
namespace Landetix.GameComponent.Deck.Controller
{
    public class SimpleSpecialFeatureDeckSelectController : GameBehaviour
    {
        // ScrollViewPanel
        [SerializeField]
        UIPanel uiScrollPanel;
        // シーン上のDeckViewをSnapするクラス
        [SerializeField]
        UIScrollViewSnapper deckScrollViewSnapper;
        // デッキの配置場所の親グリッド
        [SerializeField]
        GameObject deckBaseGrid;
        // DeckBaseのPrefab
        [SerializeField]
        GameObject deckBasePrefab;
        // DeckUnitFadeのPrefab
        [SerializeField]
        GameObject deckUnitFadePrefab;

        // DeckUnitDescriptionのPrefab
        [SerializeField]
        GameObject deckUnitDescriptionPrefab;

        // 反撃ターン/反撃なしのラベル切り替え
        [SerializeField]
        UISwitchingLabel switchTimingLabel;
        // 反撃ターン/反撃なしのスプライト切り替え
        [SerializeField]
        UISwitchingSprite switchTimingSprite;
        // 反撃ターン/反撃なしの挙動キャラ
        [SerializeField]
        CharacterController switchTimingCharacterController;
        // デッキをスワイプ可能なScrollView
        [SerializeField]
        UIScrollView deckScrollView;
        // スクロールによるページを管理するコントローラ
        [SerializeField]
        UIScrollViewSnapperPager uiScrollViewSnapperPager;

        // デッキモデルのテーブル
        IDictionary<byte, SpecialFeatureUserDeckModel> deckMap;
        // デッキビューのテーブル
        IDictionary<byte, SpecialFeatureUserDeckBaseController> baseControllerMap;
        // デッキIdとターンの順番のIndex
        IList<byte> deckIDIndex;

        /// <summary>
        /// Drag state seen on the previous frame; Update compares it with IsSwiping() so that each
        /// change raises one SwipeStarted or SwipeEnded.
        /// </summary>
        bool isSwiping = false;

        // デッキをスワイプし終わったとき発生するイベント
        public event Action<byte> SnappedToDeck = delegate { };
        // デッキ組み替えボタンを押したとき発生するイベント
        public event Action DeckOrganizeButtonTapped = delegate { };
        // キャラクターの詳細表示要求が起こったときに発生するイベント
        public event Action<ISpecialFeatureUserCharacter> CharacterDetailRequested = delegate { };
        // ユーザのスワイプ操作が始まったとき発生するイベント
        public event Action SwipeStarted = delegate { };
        // ユーザのスワイプ操作が終わったとき発生するイベント
        public event Action SwipeEnded = delegate { };
        // Flick操作によるScroll中に発生するイベント
        public event Action FlickSnapStarted = delegate { };
        // ユーザがキャラクターをタップしたとき発生するイベント
        public event Action<SpecialFeatureUserDeckBaseController, SpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController> CharacterTapped = delegate { };

        /// <summary>
        /// A single TimeLine instance passed to every page initializer in GetInitializer, so all
        /// pages share it.
        /// </summary>
        TimeLine timeLine = new TimeLine();

        /// <summary>
        /// Fade controllers keyed by GetUnitIdentifier, e.g. deck 2 unit 3 is "2:3". GetInitializer
        /// fills it for every unit, and SetDeckUnitDisabled reads it.
        /// </summary>
        IDictionary<string, DeckUnitFadeController> deckUnitFadeControllerMap = new Dictionary<string, DeckUnitFadeController>();
        /// <summary>
        /// Description overlays under the same keys. They are created on first use by
        /// GetOrInitDeckUnitDescriptionController and removed, with their object destroyed, when an
        /// empty description is set.
        /// </summary>
        IDictionary<string, DeckUnitDescriptionController> deckUnitDescriptionControllerMap = new Dictionary<string, DeckUnitDescriptionController>();

        // 現在のデッキIDを取得・指定する
        public byte CurrentDeckID
        {
            // Set only in ChildScrollViewSnapped, so until the first snap event it holds the
            // default 0.
            get;
            private set;
        }

        // デッキのスナップ中は真
        public bool IsSnapping
        {
            get
            {
                return deckScrollViewSnapper.IsSnapping;
            }
        }

        void Awake()
        {
            // Starts nearly transparent; Display tweens alpha up to 1 and Hide back down to this
            // same 0.01.
            gameObject.GetComponent<UIWidget>().alpha = 0.01f;
        }

        void Update()
        {
            // Edge detection on the scroll view's isDragging flag, which is polled every frame: a
            // false-to-true change raises SwipeStarted and a true-to-false change raises
            // SwipeEnded.
            if (!isSwiping && IsSwiping())
            {
                isSwiping = true;
                SwipeStarted();
            }

            if (isSwiping && !IsSwiping())
            {
                isSwiping = false;
                SwipeEnded();
            }
        }

        /// <summary>
        /// Run once before use. It subscribes to the snapper with +=, so running it again would add
        /// the handlers a second time. Running it again would also add new pages under the grid.
        /// </summary>
        public IEnumerator GetInitializer(
            IResourceCache resourceCache, 
            IDictionary<byte, SpecialFeatureUserDeckModel> deckMap, 
            uint? deckCostMax, 
            byte? deckID)
        {
            deckScrollViewSnapper.Snapped += ChildScrollViewSnapped;
            deckScrollViewSnapper.FlickSnapStarted += ChildScrollViewFlickSnapStarted;
            // デッキモデルマップ(全編成数分)
            this.deckMap = deckMap;

            // ID順にターン順を生成し、最初からIDが若い順にターンが回るようにして生成順を保持
            var deckIDList = new List<byte>(deckMap.Keys);
            // Sorting puts the pages in ascending ID order, e.g. keys {5, 1, 3} give pages 0, 1, 2
            // for decks 1, 3, 5. deckIDIndex keeps the same order, so snapper page indexes map
            // back to IDs.
            deckIDList.Sort();
            deckIDIndex = new List<byte>(deckIDList);

            // 編成ビューの作成・ビューインスタンスのテーブルの作成
            baseControllerMap = new Dictionary<byte, SpecialFeatureUserDeckBaseController>();
            // Page initializers are collected here and started together below rather than one
            // after another.
            var childCoroutines = new List<IEnumerator>();
  
            // scrollviewからdeckを生成して.SetParentに突っ込む
            foreach (byte key in deckIDList)
            {
                Debug.Log("deck: " + key);
                // 編成ビューの作成
                SpecialFeatureUserDeckModel deckModel = deckMap[key];
                // Each page is instantiated under deckBaseGrid from the prefab at a fixed
                // Resources path.
                GameObject deckBase = NGUITools.AddChild(deckBaseGrid, UnityEngine.Resources.Load<GameObject>("Prefabs/NPCWarField/Deck/DeckSelectDeckPage"));

                SpecialFeatureUserDeckViewModel viewModel = new SpecialFeatureUserDeckViewModel(deckModel);

                // ここが数分繰り返される。
                SpecialFeatureUserDeckBaseController deckBaseController = deckBase.GetComponent<SpecialFeatureUserDeckBaseController>();
                // The keys come from the incoming dictionary, so they are distinct and Add does
                // not hit a duplicate.
                baseControllerMap.Add(key, deckBaseController);

                // イベント登録
                deckBaseController.CharacterTapped += ChildCharacterTapped;
                deckBaseController.CharacterPress += ChildCharacterPress;
                deckBaseController.CharacterLongTapped += ChildCharacterLongTapped;

                // コルーチンの登録
                childCoroutines.Add(deckBaseController.GetInitializer(
                    resourceCache,
                    viewModel,
                    timeLine,
                    deckUnitFadePrefab,
                    null));
            }

            // 子の準備コルーチンを並列に実行する
            yield return StartCoroutine(Enumerator.GetParallelized(childCoroutines));

            // Runs once the page initializers have built the units. The byte cast truncates unit
            // indexes above 255.
            foreach (byte key in deckIDList)
            {
                // Each unit receives a UnitPosition that pairs the deck ID with its index on the
                // page, and long-tap icons are switched off for every unit on this screen.
                baseControllerMap[key].ForEachUnit((uint unitIndex, SpecialFeatureUserDeckUnitController unitController) => {
                    unitController.UpdatePosition(new UnitPosition(key, (byte)unitIndex));
                    unitController.IsLongTapIconEnabled = false;
                });
            }

            // ユニットごとにフェード制御を配置する
            Vector3 panelWorldCenter = GetPanelWorldCenter(uiScrollPanel);
            // Fades are attached only after the parallel initializers have finished, because the
            // units exist only from that point.
            foreach (SpecialFeatureUserDeckBaseController baseController in baseControllerMap.Values)
            {
                baseController.ForEachUnit((uint unitIndex, SpecialFeatureUserDeckUnitController unitController) => {
                    // The fade prefab becomes a child of each unit; a prefab without a
                    // DeckUnitFadeController stops initialization with an exception.
                    GameObject fadeInstance = NGUITools.AddChild(unitController.gameObject, deckUnitFadePrefab);
                    DeckUnitFadeController deckUnitFadeController = fadeInstance.GetComponent<DeckUnitFadeController>();

                    if (deckUnitFadeController == null)
                    {
                        throw new Exception("no DeckUnitFadeController found");
                    }

                    // Every fade measures from the same panel center, computed once above. The
                    // camera for this object's layer is the base point, and 600 is passed as the
                    // fade-out threshold.
                    deckUnitFadeController.CenterWorldPosition = panelWorldCenter;
                    deckUnitFadeController.BasePoint = NGUITools.FindCameraForLayer(gameObject.layer).gameObject.transform;
                    deckUnitFadeController.FadeOutThreshold = 600f;
                    // Registered under the page's deck ID and the unit's own UnitID, which is the
                    // pair that SetDeckUnitDisabled and the description methods look up.
                    SetDeckUnitFadeControllerOf(baseController.DeckModel.DeckID, unitController.DeckUnitViewModel.DeckUnitModel.UnitID, deckUnitFadeController);
                });
            }
            // The snapper reads the pages anew, as SimpleDeckSelectController has it do before snapping.
            deckScrollViewSnapper.OnGriddedComponentUpdated();

            yield break;
        }

        // 指定したデッキにスワイプする
        public void SnapToDeckID(byte deckID, bool immediately = false, Action callback = null)
        {
            // IndexOf turns a deck ID into its page index in sorted order, e.g. decks {1, 3, 5}
            // and ID 5 give page 2. An unknown ID gives -1 and throws.
            var deckOrder = deckIDIndex.IndexOf(deckID);
            if (deckOrder < 0)
            {
                throw new Exception("deck: " + deckID + " was not found!");
            }
            // The cast is reached only with a non-negative index.
            SnapToIndex((uint)deckOrder, immediately, callback);
        }

        // "編成を変更する"ボタンが押された場合の処理
        public void MyDeckOrganizeButtonTapped()
        {
            DeckOrganizeButtonTapped();
        }

        public void SetScrollViewPanelDepth(int depth)
        {
            // Sets the NGUI draw depth of the scroll panel, which decides how it layers against
            // other panels.
            uiScrollPanel.depth = depth;
        }

        // ===============================================
        // 演出用メソッド
        // ===============================================
        // デッキ画面を表示する
        public void Display()
        {
            StartCoroutine(DisplayEnumerator());
        }

        // デッキ画面を表示する
        IEnumerator<object> DisplayEnumerator()
        {
            // Tweens alpha from its current value to fully opaque over 0.3 seconds; the coroutine
            // ends at once while the tween keeps running.
            TweenAlpha.Begin(gameObject, 0.3f, 1.0f);

            yield break;
        }

        // デッキ画面を非表示にする
        public void Hide()
        {
            StartCoroutine(HideEnumerator());
        }

        // スワイプしているかどうか判定
        public bool IsSwiping()
        {
            // True while the user is dragging the deck scroll view; Update compares this value
            // with isSwiping.
            return deckScrollView.isDragging;
        }

        public void SetDeckUnitDisabled(byte deckID, byte unitID, bool isDisabled)
        {
            // Throws KeyNotFoundException when GetInitializer registered no fade controller for
            // this deck and unit pair.
            DeckUnitFadeController deckUnitFadeController = GetDeckUnitFadeControllerOf(deckID, unitID);
            deckUnitFadeController.IsDisabled = isDisabled;
        }

        public void SetDeckUnitDescription(byte deckID, byte unitID, string description)
        {
            // A null or empty description removes the unit's overlay and destroys its object,
            // instead of showing blank text.
            if (description == null || description.Equals(string.Empty))
            {
                SetDeckUnitDescriptionControllerOf(deckID, unitID, null);
                return;
            }

            // Any other text reuses the existing overlay or creates one the first time.
            DeckUnitDescriptionController deckUnitDescriptionController = GetOrInitDeckUnitDescriptionController(deckID, unitID);

            deckUnitDescriptionController.SetDescription(description);
        }

        private string GetUnitIdentifier(byte deckID, byte unitID)
        {
            // Key for both per-unit maps, e.g. deck 2 unit 7 gives "2:7". The colon keeps pairs
            // such as 1:12 and 11:2 apart.
            return string.Format("{0}:{1}", deckID, unitID);
        }

        private void SetDeckUnitFadeControllerOf(byte deckID, byte unitID, DeckUnitFadeController controller)
        {
            string unitIdentifer = GetUnitIdentifier(deckID, unitID);

            // Indexer assignment, so a later controller for the same key replaces the earlier one
            // without error.
            deckUnitFadeControllerMap[unitIdentifer] = controller;
        }

        private DeckUnitFadeController GetDeckUnitFadeControllerOf(byte deckID, byte unitID)
        {
            string unitIdentifer = GetUnitIdentifier(deckID, unitID);

            // Unlike the description lookup, this indexer throws for a unit that has no entry.
            return deckUnitFadeControllerMap[unitIdentifer];
        }

        private DeckUnitDescriptionController GetDeckUnitDescriptionControllerOf(byte deckID, byte unitID)
        {
            string unitIdentifer = GetUnitIdentifier(deckID, unitID);

            // Returns null when there is no overlay, and GetOrInitDeckUnitDescriptionController
            // takes that as the signal to create one.
            if (deckUnitDescriptionControllerMap.ContainsKey(unitIdentifer))
            {
                return deckUnitDescriptionControllerMap[unitIdentifer];
            }
            else
            {
                return null;
            }
        }

        private DeckUnitDescriptionController GetOrInitDeckUnitDescriptionController(byte deckID, byte unitID)
        {
            DeckUnitDescriptionController deckUnitDescriptionController = GetDeckUnitDescriptionControllerOf(deckID, unitID);

            if (deckUnitDescriptionController != null)
            {
                return deckUnitDescriptionController;
            }

            // baseControllerMap[deckID] throws for an unknown deck. The new overlay is parented to
            // the unit and moved to the unit's world center.
            SpecialFeatureUserDeckUnitController specialFeatureUserDeckUnitController = baseControllerMap[deckID].GetUnitController(unitID);

            GameObject instance = NGUITools.AddChild(specialFeatureUserDeckUnitController.gameObject, deckUnitDescriptionPrefab);
            instance.transform.position = specialFeatureUserDeckUnitController.WorldUnitCenter;

            deckUnitDescriptionController = instance.GetComponent<DeckUnitDescriptionController>();

            if (deckUnitDescriptionController == null)
            {
                throw new Exception("no DeckUnitDescriptionController found");
            }

            SetDeckUnitDescriptionControllerOf(deckID, unitID, deckUnitDescriptionController);
        
            return deckUnitDescriptionController;
        }

        private void SetDeckUnitDescriptionControllerOf(byte deckID, byte unitID, DeckUnitDescriptionController deckUnitDescriptionController)
        {
            string unitIdentifer = GetUnitIdentifier(deckID, unitID);

            // A null controller means removal: the entry is dropped, and its GameObject is
            // destroyed if it still exists.
            if (deckUnitDescriptionController == null && deckUnitDescriptionControllerMap.ContainsKey(unitIdentifer))
            {
                DeckUnitDescriptionController registeredController = deckUnitDescriptionControllerMap[unitIdentifer];
                deckUnitDescriptionControllerMap.Remove(unitIdentifer);
                if (registeredController != null)
                {
                    UnityEngine.Object.Destroy(registeredController.gameObject);
                }
                return;
            }

            // Passing null when nothing is registered does nothing, so clearing a description that
            // was never set has no effect.
            if (deckUnitDescriptionController == null)
            {
                return;
            }

            // Only one controller may be registered per key.
            // GetOrInitDeckUnitDescriptionController reaches this point only after finding none.
            if (deckUnitDescriptionControllerMap.ContainsKey(unitIdentifer))
            {
                throw new Exception("Controller already registered!");
            }

            deckUnitDescriptionControllerMap[unitIdentifer] = deckUnitDescriptionController;
        }

        // デッキ画面を非表示にする
        IEnumerator<object> HideEnumerator()
        {
            // Fades to 0.01 over 0.3 seconds, the same near-transparent alpha that Awake sets.
            TweenAlpha.Begin(gameObject, 0.3f, 0.01f);
            yield break;
        }

        // ビュー内でスワイプし終わったとき
        void ChildScrollViewSnapped(int pages, int snapped)
        {
            // snapped is the page index reported by the snapper and is turned back into a deck ID
            // through the sorted list.
            CurrentDeckID = deckIDIndex[snapped];
            SnappedToDeck(CurrentDeckID);
        }

        // 指定したindex番目の編成にスワイプする
        void SnapToIndex(uint index, bool immediately = false, Action callback = null)
        {
            deckScrollViewSnapper.SnapTo(index, immediately, callback);
        }

        Vector3 GetPanelWorldCenter(UIPanel uiPanel)
        {
            // Averages the panel's four world corners, e.g. x of -2, -2, 2, 2 and y of -1, 1, 1,
            // -1 give a center of (0, 0, 0). The cast from Vector4 drops w.
            Vector3 center = Vector3.zero;
            foreach (Vector4 uiPanelWorldCorner in uiPanel.worldCorners)
            {
                center += (Vector3)uiPanelWorldCorner;
            }

            return center / 4.0f;
        }
        
        void ChildCharacterPress(
            SpecialFeatureUserDeckBaseController baseController,
            SpecialFeatureUserDeckUnitController unitController,
            SpecialFeatureUserDeckCharacterController characterController,
            bool isDown)
        {
            // Pressing a character bounces it and grays it out; releasing it only clears the
            // gray-out.
            if (isDown)
            {
                characterController.Bounce();
                characterController.IsGrayOut = true;
            }
            else
            {
                characterController.IsGrayOut = false;
            }
        }

        void ChildCharacterLongTapped(
            SpecialFeatureUserDeckBaseController baseController,
            SpecialFeatureUserDeckUnitController unitController,
            SpecialFeatureUserDeckCharacterController characterController)
        {
            // Details are requested only for slots that hold a character model; empty slots are
            // ignored.
            if (characterController.ViewModel.SpecialFeatureUserCharacterModel != null)
            {
                CharacterDetailRequested(characterController.ViewModel.SpecialFeatureUserCharacterModel);
            }
        }
        
        void ChildCharacterTapped(
            SpecialFeatureUserDeckBaseController baseController,
            SpecialFeatureUserDeckUnitController unitController,
            SpecialFeatureUserDeckCharacterController characterController)
        {
            // Passes the page's tap outward unchanged so that listeners of this controller receive
            // it.
            CharacterTapped(baseController, unitController, characterController);
        }
                  
        void ChildScrollViewFlickSnapStarted()
        {
            FlickSnapStarted();
        }
    }
}
