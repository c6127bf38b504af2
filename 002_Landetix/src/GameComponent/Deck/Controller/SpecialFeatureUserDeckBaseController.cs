using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.DeckUnit;
using Landetix.Library.Resource;

using Landetix.Model.Deck;
using Landetix.Model.Animation;
using System.Linq;

namespace Landetix.GameComponent.Deck.Controller
{
    /// <summary>
    /// 編成可能ユーザーキャラクターデッキの基底クラス
    /// </summary>
    public class SpecialFeatureUserDeckBaseController : GameBehaviour
    {
        [SerializeField]
        private GameObject deckUnitPrefab = null;
        
        private IDictionary<byte, SpecialFeatureUserDeckUnitController> unitControllerMap = null;

        private bool isLongTapIconEnabled = false;

        /// <summary>
        /// 編成可能ユーザーキャラクターのデッキモデルの取得
        /// </summary>
        /// <value>デッキモデル</value>
        public IDeck<SpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> DeckModel { get; private set; }

        /// <summary>
        /// キャラクター押下時のイベント
        /// </summary>
        public event Action<SpecialFeatureUserDeckBaseController, SpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController, bool> CharacterPress = (a, b, c, e) => {};

        /// <summary>
        /// キャラクタタップのイベント
        /// </summary>
        public event Action<SpecialFeatureUserDeckBaseController, SpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController> CharacterTapped = (a, b, c) => {};

        /// <summary>
        /// キャラクター長押しのイベント
        /// </summary>
        public event Action<SpecialFeatureUserDeckBaseController, SpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController> CharacterLongTapped = (a, b, c) => {};

        /// <summary>
        /// キャラクター上でスワイプ開始のイベント
        /// </summary>
        public event Action<SpecialFeatureUserDeckBaseController, SpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController> CharacterBeginSwipe = (a, b, c) => {};

        /// <summary>
        /// キャラクタドラッグ開始のイベント
        /// </summary>
        public event Action<SpecialFeatureUserDeckBaseController, SpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController> CharacterDragStarted = (a, b, c) => {};

        /// <summary>
        /// キャラクタドラッグ中のイベント
        /// </summary>
        public event Action<SpecialFeatureUserDeckBaseController, SpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController, Vector2> CharacterDragging = (a, b, c, e) => {};

        /// <summary>
        /// キャラクタドロップのイベント
        /// </summary>
        public event Action<SpecialFeatureUserDeckBaseController, SpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController, GameObject> CharacterDropped = (a, b, c, e) => {};

        /// <summary>
        /// 変身ディスプレイ用長押しアイコン有無の設定・取得
        /// </summary>
        public bool IsLongTapIconEnabled
        {
            get
            {
                return this.isLongTapIconEnabled;
            }

            set
            {
                // This reads the map created in GetInitializer, so setting the property before
                // initialization throws. Rows created later do not pick up the stored value.
                foreach (var c in unitControllerMap.Values)
                {
                    c.IsLongTapIconEnabled = value;
                }

                // The value is stored only after every row has been updated. If a row throws, the
                // getter keeps the old value.
                this.isLongTapIconEnabled = value;
            }
        }

        /// <summary>
        /// Awake イベント関数
        /// </summary>
        private void Awake()
        {
            Validator.HasComponent<UIWidget>(gameObject);
            Validator.HasComponent<UIWidget>(deckUnitPrefab);
        }

        /// <summary>
        /// 依存解決のイニシャライザの取得
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache, IDeck<SpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckModel, uint maxCost, TimeLine timeLine, UIAtlas additiveDeckUIAtlas, Func<SwitchingTimingInfo> detailLabelTimer = null, uint? rarityTotalMax = null)
        {
            DeckModel = deckModel;
            unitControllerMap = new Dictionary<byte, SpecialFeatureUserDeckUnitController>();

            int unitWidth = deckUnitPrefab.GetComponent<UIWidget>().width;
            int unitHeight = deckUnitPrefab.GetComponent<UIWidget>().height;
            // Vertical gap shared by the rows and both outer edges: n rows leave n + 1 gaps, so
            // (height - n * unitHeight) / (n + 1). Example: height 600, unitHeight 160, 3 rows
            // gives (600 - 480) / 4 = 30. Integer division drops the remainder, so the bottom gap
            // can be up to n pixels larger. An empty deck divides by 1 and no rows are added; if
            // the rows are taller than this widget, the margin goes negative and rows overlap.
            int margin = (GetComponent<UIWidget>().height - unitHeight * deckModel.DeckUnits.Count) / (2 + deckModel.DeckUnits.Count - 1);
            // Centres each row horizontally. This assumes the prefab's widget pivot and this
            // widget's pivot line up so that a left offset of half the spare width centres it.
            int unitX = (GetComponent<UIWidget>().width - unitWidth) / 2;
            // The first row starts one margin below the top edge; y grows negative as rows go down
            // the screen.
            int unitY = -margin;

            List<IEnumerator> coroutines = new List<IEnumerator>();
            foreach (var deckUnitModel in deckModel.DeckUnits)
            {
                GameObject deckUnit = NGUITools.AddChild(gameObject, deckUnitPrefab);
                Vector3 position = Vector3.zero;
                position.x = unitX;
                position.y = unitY;
                deckUnit.transform.localPosition = position;
                // Moves down by one gap plus one row height, so the next row starts directly below
                // the previous row and its gap.
                unitY -= margin + unitHeight;

                var unitController = deckUnit.GetComponent<SpecialFeatureUserDeckUnitController>();
                // Keyed by unit ID, so a second deck unit with the same ID replaces the first in
                // the map. The replaced row's object stays in the hierarchy and still forwards its
                // events, but the Sync methods and the IsLongTapIconEnabled setter no longer reach
                // it.
                unitControllerMap[deckUnitModel.UnitID] = unitController;
                // Each row's events are forwarded upward with this controller added as the first
                // argument, so listeners only need to subscribe here and not to every row.
                unitController.CharacterTapped += ChildCharacterTapped;
                unitController.CharacterLongTapped += ChildCharacterLongTapped;
                unitController.CharacterBeginSwipe += ChildCharacterBeginSwipe;
                unitController.CharacterDragStarted += ChildCharacterDragStarted;
                unitController.CharacterDragging += ChildCharacterDragging;
                unitController.CharacterPress += ChildCharacterPress;
                unitController.CharacterDropped += ChildCharacterDropped;
                var viewModel = CreateViewModel(deckUnitModel);
                // The row initializers are only collected here, not started, so that every row is
                // created and positioned before any loading begins.
                coroutines.Add(unitController.GetInitializer(resourceCache, viewModel, maxCost, timeLine, additiveDeckUIAtlas, detailLabelTimer, rarityTotalMax));
            }
            // Runs all row initializers together, so the total load time follows the slowest row
            // rather than the sum of all rows. The coroutine finishes only when every row has
            // finished.
            yield return StartCoroutine(Enumerator.GetParallelized(coroutines));
        }

        /// <summary>
        /// Builds the deck of deckViewModel as the other GetInitializer does, against the user's
        /// deck cost limit (as the event's deck check uses it). The caller adds the unit fades
        /// itself once the build ends, so deckUnitFadePrefab is not read.
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache, SpecialFeatureUserDeckViewModel deckViewModel, TimeLine timeLine, GameObject deckUnitFadePrefab, UIAtlas additiveDeckUIAtlas)
        {
            return GetInitializer(resourceCache, deckViewModel.DeckModel, (uint)Model.ModelFacade.Get<Model.UserModel>().DeckCostMax, timeLine, additiveDeckUIAtlas);
        }

        /// <summary>
        /// ユーザーキャラクターの更新
        /// </summary>
        public void UpdateUserCharacter()
        {
            foreach (var unitController in unitControllerMap.Values)
            {
                unitController.UpdateUserCharacter();
                unitController.UpdateCostLabel();
            }
        }

        /// <summary>
        /// 全てのユニットとキャラクターに対して処理する。
        /// </summary>
        public void ForEachUnitAndCharacter(Action<SpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController> each)
        {
            // Walks the units in the order given by DeckModel.UnitIds rather than the map's order.
            // An ID with no row throws KeyNotFoundException here; the null check only skips rows
            // that have been destroyed.
            foreach (byte unitId in DeckModel.UnitIds)
            {
                SpecialFeatureUserDeckUnitController unitController = unitControllerMap[unitId];
                if (unitController != null)
                {
                    unitController.ForEachCharacter(
                    (slotID, characterController) =>
                    {
                        each(unitController, characterController);
                    });
                }
            }
        }

        /// <summary>
        /// Visits each row controller in the order given by DeckModel.UnitIds, skipping destroyed
        /// rows. Like ForEachUnitAndCharacter, it throws for an ID that has no row.
        /// </summary>
        public void ForEachUnit(Action<SpecialFeatureUserDeckUnitController> each)
        {
            foreach (byte unitID in DeckModel.UnitIds)
            {
                SpecialFeatureUserDeckUnitController controller = unitControllerMap[unitID];
                if (controller != null)
                {
                    each(controller);
                }
            }
        }

        /// <summary>
        /// Visits the rows built so far as ForEachUnit does, with each row's place in
        /// DeckModel.UnitIds; before GetInitializer has built them it visits none.
        /// </summary>
        public void ForEachUnit(Action<uint, SpecialFeatureUserDeckUnitController> each)
        {
            if (unitControllerMap == null)
            {
                return;
            }
            for (int i = 0; i < DeckModel.UnitIds.Count; i++)
            {
                SpecialFeatureUserDeckUnitController controller = unitControllerMap[DeckModel.UnitIds[i]];
                if (controller != null)
                {
                    each((uint)i, controller);
                }
            }
        }

        /// <summary>
        /// ユニットコントローラーの取得
        /// </summary>
        public SpecialFeatureUserDeckUnitController GetUnitController(byte unitID)
        {
            // Throws KeyNotFoundException for an unknown ID instead of returning null.
            return unitControllerMap[unitID];
        }
        /// <summary>
        /// マークアニメーションを同期する
        /// </summary>
        public void SyncAllMarkAnimation()
        {
            foreach (var unitController in unitControllerMap.Values)
            {
                unitController.SyncAllMarkAnimation();
            }
        }
        /// <summary>
        /// マークスプライトの表示タイミングを同期する
        /// </summary>
        public void SyncMarkSpriteTiming()
        {
            foreach (SpecialFeatureUserDeckUnitController controller in unitControllerMap.Values)
            {
                if (controller != null)
                {
                    controller.SyncMarkSpriteTiming();
                }
            }
        }
        /// <summary>
        /// 詳細ラベルの表示タイミングを同期する
        /// </summary>
        public void SyncDetailLabelTiming()
        {
            foreach (SpecialFeatureUserDeckUnitController controller in unitControllerMap.Values)
            {
                if (controller != null)
                {
                    controller.SyncDetailLabelTiming();
                }
            }
        }

        /// <summary>
        /// Marks a character in the given unit for the tutorial. The slot is always fixed at 3,
        /// whichever unit is passed.
        /// </summary>
        public void RegisterUnitColliderForTutorial(byte unitID)
        {
            byte characterSlotId = 3;
            if (unitControllerMap.ContainsKey(unitID))
            {
                unitControllerMap[unitID].RegisterCharacterColliderForTutorial(characterSlotId);
            }
            else
            {
                // An unknown unit ID fails here with the ID included in the message, not with the
                // dictionary's generic error.
                throw new KeyNotFoundException("unitID:" + unitID + "is invalid");
            }
        }

        /// <summary>
        /// ビューモデルの作成
        /// </summary>
        protected SpecialFeatureUserDeckUnitViewModel CreateViewModel(SpecialFeatureUserDeckUnitModel deckUnitModel)
        {
            // Protected, so derived decks can use it to build the view model passed to each row
            // during initialization.
            return new SpecialFeatureUserDeckUnitViewModel(deckUnitModel);
        }

        /// <summary>
        /// 子 - カードタップ時のイベント
        /// </summary>
        protected void ChildCharacterTapped(SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
        {
            // The events start with empty handlers, so these forwarding calls never need a null
            // check, even when nothing is subscribed.
            CharacterTapped(this, unitController, characterController);
        }

        /// <summary>
        /// 子 - カード長押し時のイベント
        /// </summary>
        protected void ChildCharacterLongTapped(SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
        {
            CharacterLongTapped(this, unitController, characterController);
        }

        /// <summary>
        /// 子 - カード上でスワイプ開始時のイベント
        /// </summary>
        protected void ChildCharacterBeginSwipe(SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
        {
            CharacterBeginSwipe(this, unitController, characterController);
        }

        /// <summary>
        /// 子 - カードドラッグ開始時のイベント
        /// </summary>
        protected void ChildCharacterDragStarted(SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
        {
            CharacterDragStarted(this, unitController, characterController);
        }

        /// <summary>
        /// 子 - カードドラッグ中移動時のイベント
        /// </summary>
        protected void ChildCharacterDragging(SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController, Vector2 delta)
        {
            CharacterDragging(this, unitController, characterController, delta);
        }

        /// <summary>
        /// 子 - カード押下時のイベント
        /// </summary>
        protected void ChildCharacterPress(SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController, bool isPressed)
        {
            CharacterPress(this, unitController, characterController, isPressed);
        }

        /// <summary>
        /// 子 - カードドロップ時のイベント
        /// </summary>
        protected void ChildCharacterDropped(SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController, GameObject dropped)
        {
            CharacterDropped(this, unitController, characterController, dropped);
        }
    }
}
