/*
 * Shows a read-only view of a deck. GetInitializer first clears any earlier cells and loads the
 * label and character prefabs. It then stacks one unit per deck unit, plus an optional helper
 * cell, down the main widget, and runs all the unit initializers together. Units are kept in a map
 * by unit ID, and UpdateDeckView and GetCharacterBoostModel walk that map afterwards. Show and
 * Hide toggle IsVisible and block touches under their own guard key while the open or close effect
 * plays. Hide and HideImmediately both remove the cells, so the view stays empty until
 * GetInitializer runs again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Deck.Controller;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using UnityEngine;

namespace Landetix.GameComponent.Friend
{
    /// <summary>
    ///     デッキ確認のViewクラスです。
    /// </summary>
    public class DeckConfirmationView : GameDialogBase
    {
        #region TouchGuardKey


        /// <summary>
        /// Separate keys let a Show guard and a Hide guard be held and released independently if
        /// the two effects overlap.
        /// </summary>
        private const string ShowTouchGuardKey = "DeckConfirmationView.Show";
        private const string HideTouchGuardKey = "DeckConfirmationView.Hide";


        #endregion

        #region Events

        /// <summary>
        /// Starts with an empty handler so it can be raised with no subscribers. It carries the
        /// character model of a long-tapped unit character.
        /// </summary>
        public event Action<IOrganizedUserCharacter> CharacterDetailRequested = _ => { };

        #endregion

        #region MemberVariables


        [SerializeField] private UIWidget mainWidget;
        [SerializeField] private AnimatedAlpha mainAnimatedAlpha; // ブラーを掛けている間の背景オブジェクトを表示する為
        [SerializeField] private GameObject helperListCellPrefab;
        [SerializeField] private GameObject deckUnitPrefab;


        #endregion

        #region Member Varibales

        /// <summary>
        /// Filled by GetInitializer and keyed by each deck unit's UnitID. A repeated UnitID
        /// replaces the earlier entry, while that unit's GameObject stays under the main widget.
        /// The map is null until GetInitializer first runs, so UpdateDeckView and
        /// GetCharacterBoostModel need that call first.
        /// </summary>
        private IDictionary<byte, UnitController> unitControllerMap;
        private IResourceCache resourceCache;

        /// <summary>
        /// One TimeLine is shared by every UnitController built here.
        /// </summary>
        private TimeLine timeline = new TimeLine();

        #endregion

        #region Properties

        /// <summary>
        ///     表示中かどうかを取得します
        /// </summary>
        public bool IsVisible { get; private set; }

        /// <summary>
        ///     バトル準備キャラのViewModel
        /// </summary>
        public IDeck<UserDeckUnitModel, IOrganizedUserCharacter, IUserCharacter> DeckModel { get; private set; }

        #endregion

        #region Public

        /// <summary>
        /// Subscribed to each unit's CharacterLongTapped. A character whose view model has no
        /// UserCharacterModel raises nothing.
        /// </summary>
        private void ChildCharacterLongTapped(UnitController unitController, UserDeckCharacterController characterController)
        {
            if (characterController.ViewModel.UserCharacterModel != null)
            {
                CharacterDetailRequested(characterController.ViewModel.UserCharacterModel);
            }
        }

        /// <summary>
        /// Builds the deck's units and, when a helper is chosen, its cell under the main widget,
        /// one under another from the top; the units' characters report a long tap as a detail
        /// request.
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache,
            IDeck<UserDeckUnitModel, IOrganizedUserCharacter, IUserCharacter> deckModel,
            uint maxCost, HelperListViewCondition helperListViewCondition, uint? maxRarityCost = null)
        {
            // Removes the units and helper cell of a previous build so a rebuild doesn't stack on
            // top of them. Other children of the main widget are kept.
            DestoyOldCells();
            this.resourceCache = resourceCache;
            DeckModel = deckModel;
            this.unitControllerMap = new Dictionary<byte, UnitController>();
            // Both prefab loads finish before any unit is created or initialized.
            yield return StartCoroutine(StatusLabel.LoadPrefab(resourceCache));
            yield return StartCoroutine(UserDeckCharacterController.LoadPrefab(resourceCache));

            var coroutines = new List<IEnumerator>();
            // Running vertical offset: each unit is placed at the current y, then y drops by that
            // unit's widget height. With two units 200 high, they sit at 0 and -200, and the
            // helper cell sits at -400.
            var y = 0;
            foreach (var deckUnitModel in deckModel.DeckUnits)
            {
                var unitGO = NGUITools.AddChild(this.mainWidget.gameObject, this.deckUnitPrefab);
                unitGO.transform.localPosition = new Vector3(0, y, 0);
                y -= unitGO.GetComponent<UIWidget>().height;
                var controller = unitGO.GetComponent<UnitController>();
                this.unitControllerMap[deckUnitModel.UnitID] = controller;
                controller.CharacterLongTapped += ChildCharacterLongTapped;
                // Initializers are only collected here, so every unit and the helper cell are
                // placed before any initializer runs.
                coroutines.Add(controller.GetInitializer(resourceCache, deckUnitModel, maxCost, this.timeline, null, maxRarityCost));
            }

            // A null condition, or no chosen friend, means no helper cell is added.
            var helper = helperListViewCondition == null ? null : helperListViewCondition.ChosenFriendCharacterModel;
            if (helper != null)
            {
                var cellGO = NGUITools.AddChild(this.mainWidget.gameObject, this.helperListCellPrefab);
                cellGO.transform.localPosition = new Vector3(0, y, 0);
                cellGO.GetComponent<HelperListCell>().Initialize(resourceCache, helper, false, null, false);
            }

            // The coroutine ends only after the combined unit initializers have completed.
            yield return StartCoroutine(Landetix.Library.Enumerator.GetParallelized(coroutines));
        }

        public void UpdateDeckView()
        {
            foreach (UnitController controller in this.unitControllerMap.Values)
            {
                controller.UpdateUserCharacter();
                controller.UpdateCostLabel();
            }
        }


        /// <summary>
        /// Flattens the user characters of every unit in the map's enumeration order and skips null
        /// character slots. A deck with no units gives an empty list.
        /// </summary>
        public List<IUserCharacter> GetCharacterBoostModel()
        {
            var userCharacters = new List<IUserCharacter>();
            foreach (UnitController controller in this.unitControllerMap.Values)
            {
                foreach (IOrganizedUserCharacter character in controller.DeckUnitModel.Characters)
                {
                    if (character == null)
                    {
                        continue;
                    }

                    userCharacters.Add(character.UserCharacter);
                }
            }

            return userCharacters;
        }

        public void Show()
        {
            // Calling Show while already visible does nothing.
            if (IsVisible) return;
            mainAnimatedAlpha.alpha = 0.01f;
            IsVisible = true;
            gameObject.SetActive(true);
            TouchGuardManager.Guard(ShowTouchGuardKey);
            // The show guard is released only when the open effect's completion callback runs.
            OpenEffect(() => TouchGuardManager.Unguard(ShowTouchGuardKey));
        }

        public void Hide()
        {
            if (!IsVisible) return;
            IsVisible = false;
            TouchGuardManager.Guard(HideTouchGuardKey);
            // IsVisible turns false at once, but deactivation, cell removal and release of the
            // hide guard all wait for the close effect's completion callback.
            CloseEffect(() =>
            {
                gameObject.SetActive(false);
                DestoyOldCells();
                TouchGuardManager.Unguard(HideTouchGuardKey);
            });
        }

        /// <summary>
        ///     ヘルパー選択ボタンから選択画面に遷移した場合に使われます
        ///     本来は Hide メソッドを呼ぶのがよいですが、Hide のアニメーションにより
        ///     HelperSelectState に移行した時の処理とタイミングがあってない事があるので
        ///     このメソッドを挟みます
        /// </summary>
        public void HideImmediately()
        {
            // Reaches the same end state as Hide without playing the effect or guarding touches.
            // It also resets the background alpha to the value Show starts from.
            IsVisible = false;
            mainAnimatedAlpha.alpha = 0.01f;
            gameObject.SetActive(false);
            DestoyOldCells();
        }

        #endregion

        /// <summary>
        /// Only children that carry a UnitController or a HelperListCell are destroyed. Unity's
        /// Destroy takes effect at the end of the frame, so they still exist until then.
        /// </summary>
        private void DestoyOldCells()
        {
            foreach (Transform child in this.mainWidget.transform)
            {
                if (child.GetComponent<UnitController>() != null)
                {
                    Destroy(child.gameObject);
                }
                else if (child.GetComponent<HelperListCell>() != null)
                {
                    Destroy(child.gameObject);
                }
            }
        }
    }
}
