/*
 * Shows one deck unit for the TMP feature's deck switching: it lays out one character widget per
 * slot in a row, fills the unit-wide labels and relays each child's input events upward.
 * GetInitializer must run first, because it creates the slot-to-controller map and stores the view
 * model that every later call reads. It writes the labels synchronously, then starts each child's
 * initializer and the optional badge initializer in parallel and waits for them all. Afterwards
 * UpdateUserCharacter pushes fresh per-slot view models and refreshes the totals. The Sync,
 * ForEach and tutorial methods act on the children through that same map.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.DeckCharacter;
using Landetix.Model.DeckUnit;
using UnityEngine;

#endregion

namespace Landetix.GameComponent.Deck.Controller {
    /// <summary>
    /// TMP機能のデッキの切り替え専用。デッキ編成機能は使わない。
    /// </summary>
    public class TmpSpecialFeatureUserDeckUnitController : GameBehaviour {
        #region inspector

        /// <summary>
        /// Prefab instantiated for every slot except slot 1; it and the leader prefab must carry
        /// both a UIWidget and a SpecialFeatureUserDeckCharacterController, since GetInitializer
        /// reads both from the new child.
        /// </summary>
        [SerializeField]
        private GameObject deckCharaPrefab;

        [SerializeField]
        private GameObject deckLeaderCharaPrefab;

        /// <summary>
        /// Parent that receives each instantiated slot widget; children are positioned along its
        /// local x axis.
        /// </summary>
        [SerializeField]
        private GameObject charactersGrid;

        [SerializeField]
        private UILabel leaderSkillLabel;

        [SerializeField]
        private UILabel totalLifeLabel;

        [SerializeField]
        private UILabel totalAttackLabel;

        [SerializeField]
        private UILabel totalDefenseLabel;

        [SerializeField]
        private UILabel totalWisdomLabel;

        /// <summary>
        /// Its atlas and sprite name are overwritten from deckUIAtlas and the unit ID during
        /// initialization.
        /// </summary>
        [SerializeField]
        private UISprite unitLabelSprite;

        [SerializeField]
        private UIAtlas deckUIAtlas;

        /// <summary>
        /// Optional: when left unassigned, the badge is not initialized and UpdateCostLabel does
        /// nothing.
        /// </summary>
        [SerializeField]
        private DeckSpriteBadgeController deckSpriteBadgeController;

        /// <summary>
        /// Horizontal gap, in widget units, added after each slot widget when GetInitializer lays
        /// out the row.
        /// </summary>
        [SerializeField]
        private int gridMargin = 12;

        #endregion

        #region event

        /// <summary>
        /// Each event starts as a no-op delegate, so the Child* relays can raise it even when
        /// nothing has subscribed.
        /// </summary>
        public event Action<TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController>
            CharacterTapped = (a, b) => { };

        public event Action<TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController>
            CharacterLongTapped = (a, b) => { };

        public event Action<TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController>
            CharacterBeginSwipe = (a, b) => { };

        public event Action<TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController, bool>
            CharacterPress = (a, b, c) => { };

        public event Action<TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController>
            CharacterDragStarted = (a, b) => { };

        public event
            Action<TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController, Vector2>
            CharacterDragging = (a, b, c) => { };

        public event
            Action<TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController, GameObject>
            CharacterDropped = (a, b, c) => { };

        #endregion

        #region variable

        /// <summary>
        /// Keyed by slot ID and filled only in GetInitializer; the indexer lookups in
        /// UpdateUserCharacter and ForEachCharacter throw if the model later reports a slot that
        /// was not present then.
        /// </summary>
        private IDictionary<byte, SpecialFeatureUserDeckCharacterController> characterControllerMap;

        /// <summary>
        /// Kept from GetInitializer; within this class it is used only when that call passes it to
        /// the badge controller.
        /// </summary>
        private uint maxCost;

        private uint? maxRarityCost;

        private bool isLongTapIconEnabled;

        #endregion

        #region property

        /// <summary>
        /// Set once by GetInitializer; the label updaters read its totals and DeckUnitModel each
        /// time they run.
        /// </summary>
        public TmpSpecialFeatureUserDeckUnitViewModel DeckUnitViewModel {
            get;
            private set;
        }

        /// <summary>
        /// Needs a UIWidget on this same GameObject.
        /// </summary>
        public Vector3 WorldUnitCenter {
            get { return this.GetComponent<UIWidget>().worldCenter; }
        }

        public bool IsLongTapIconEnabled {
            get { return isLongTapIconEnabled; }
            // Copies the flag to every child controller before storing it, so the map must already
            // exist, meaning GetInitializer has already run.
            set {
                foreach (var deckCharacter in characterControllerMap.Values) {
                    deckCharacter.IsLongTapIconEnabled = value;
                }
                isLongTapIconEnabled = value;
            }
        }

        #endregion

        #region function

        /// <summary>
        /// Coroutine: callers must yield it (or start it) and treat the unit as ready only after it
        /// finishes, when every child and the badge have completed their own initializers.
        /// detailLabelTimer and maxRarityCost are passed through unchanged.
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache,
            TmpSpecialFeatureUserDeckUnitViewModel deckUnitViewModel,
            uint maxCost,
            TimeLine timeLine,
            UIAtlas additiveDeckUIAtlas,
            Func<SwitchingTimingInfo> detailLabelTimer = null,
            uint? maxRarityCost = null) {
            characterControllerMap = new Dictionary<byte, SpecialFeatureUserDeckCharacterController>();
            DeckUnitViewModel = deckUnitViewModel;
            this.maxCost = maxCost;
            this.maxRarityCost = maxRarityCost;

            // Labels are filled before any child is created, since they depend only on the view
            // model.
            this.UpdateUnitLabelSprite();
            this.UpdateTotalLifeLabel();
            this.UpdateTotalAttackLabel();
            this.UpdateTotalDefenseLabel();
            this.UpdateTotalWisdomLabel();
            this.UpdateLeaderSkillLabel();

            List<IEnumerator> coroutines = new List<IEnumerator>();
            // Running right edge of the row. Each widget is centred at x plus half its width, then
            // x moves past its other half plus the margin. With widths 200 and 160 and margin 12,
            // the first sits at 100, x becomes 212, the second sits at 292, and x ends at 384.
            // Halves use integer division, so odd widths lose half a unit.
            int x = 0;
            foreach (byte slotID in DeckUnitViewModel.DeckUnitModel.SlotIds) {
                IOrganizedSpecialFeatureUserCharacter userCharacter = DeckUnitViewModel.DeckUnitModel.GetCharacter(slotID);
                GameObject prefab = this.GetPrefabForSlotID(slotID);
                // NGUITools.AddChild instantiates the prefab under charactersGrid, which sets its
                // parent and layer.
                GameObject deckChara = NGUITools.AddChild(charactersGrid, prefab);
                x += deckChara.GetComponent<UIWidget>().width / 2;

                // Cost-over flags are always false here; this controller does no cost checking of
                // its own.
                var viewModel = CreateViewModel(userCharacter, slotID, false, false);

                var characterController = deckChara.GetComponent<SpecialFeatureUserDeckCharacterController>();
                // Subscriptions are made once per child here and are never removed in this class.
                characterController.Tapped += this.ChildCharacterTapped;
                characterController.LongTapped += this.ChildCharacterLongTapped;
                characterController.BeginSwipe += this.ChildCharacterBeginSwipe;

                characterController.DragStarted += this.ChildCharacterDragStarted;
                characterController.Dragging += this.ChildCharacterDragging;
                characterController.Press += ChildCharacterPress;
                characterController.Dropped += ChildCharacterDropped;
                this.characterControllerMap[slotID] = characterController;
                // Only collected here; nothing runs until the parallel start below.
                coroutines.Add(characterController.GetInitializer(resourceCache, additiveDeckUIAtlas, viewModel, timeLine, detailLabelTimer));

                deckChara.transform.localPosition = new Vector3(x, 0, 0);
                x += deckChara.GetComponent<UIWidget>().width / 2 + this.gridMargin;
            }
            if (this.deckSpriteBadgeController != null) {
                coroutines.Add(this.deckSpriteBadgeController.GetInitializer(resourceCache, DeckUnitViewModel.DeckUnitModel, maxCost, detailLabelTimer, maxRarityCost));
            }
            // Runs all collected initializers together and resumes only when all are done.
            yield return StartCoroutine(Enumerator.GetParallelized(coroutines));
        }

        /// <summary>
        /// Rebuilds each slot's view model from the model's current characters and assigns it,
        /// leaving the existing widgets in place. The unit label sprite is not refreshed, so the
        /// unit ID is expected to stay the same.
        /// </summary>
        public void UpdateUserCharacter() {
            foreach (byte slotID in DeckUnitViewModel.DeckUnitModel.SlotIds) {
                var characterController = this.characterControllerMap[slotID];
                var nextViewModel = CreateViewModel(DeckUnitViewModel.DeckUnitModel.GetCharacter(slotID), slotID, false, false);
                characterController.ViewModel = nextViewModel;
            }

            this.UpdateTotalLifeLabel();
            this.UpdateTotalAttackLabel();
            this.UpdateTotalDefenseLabel();
            this.UpdateTotalWisdomLabel();
            this.UpdateLeaderSkillLabel();
        }

        /// <summary>
        /// Fails fast with a plain Exception if no view model or deck model is set. The callback
        /// receives slot ID and controller in the model's slot order, and null controllers are
        /// skipped.
        /// </summary>
        public void ForEachCharacter(Action<byte, SpecialFeatureUserDeckCharacterController> each) {
            if (DeckUnitViewModel == null) {
                throw new Exception("this.DeckUnitViewModel == null");
            }

            if (DeckUnitViewModel.DeckUnitModel == null) {
                throw new Exception("this.DeckUnitViewModel.DeckUnitModel == null");
            }

            foreach (byte slotID in DeckUnitViewModel.DeckUnitModel.SlotIds) {
                var characterController = this.characterControllerMap[slotID];
                if (characterController != null) {
                    each(slotID, characterController);
                }
            }
        }

        /// <summary>
        /// Calls SyncDetailLabelTiming on each child, as SyncDetailLabelTiming below does, but
        /// without its null check.
        /// </summary>
        public void SyncAllMarkAnimation() {
            foreach (var characterController in characterControllerMap.Values) {
                characterController.SyncDetailLabelTiming();
            }
        }

        public void SyncMarkSpriteTiming() {
            foreach (var characterController in characterControllerMap.Values) {
                if (characterController != null){
                }
            }
        }

        public void SyncDetailLabelTiming() {
            foreach (var characterController in characterControllerMap.Values) {
                if (characterController != null) {
                    characterController.SyncDetailLabelTiming();
                }
            }
        }

        /// <summary>
        /// Only refreshes the badge's view; it does not recompute anything in this controller.
        /// </summary>
        public void UpdateCostLabel() {
            if (this.deckSpriteBadgeController == null) {
                return;
            }
            this.deckSpriteBadgeController.UpdateView();
        }

        /// <summary>
        /// Registers the slot's GameObject as the tutorial's first-unit-selection touch mask. A
        /// slot not created by GetInitializer raises KeyNotFoundException instead of registering
        /// nothing.
        /// </summary>
        public void RegisterCharacterColliderForTutorial(byte slotID) {
            if (this.characterControllerMap.ContainsKey(slotID)) {
                Singleton<TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(
                    TouchMaskDataHolder.TutorialMaskID.FirstUnitSelection,
                    characterControllerMap[slotID].gameObject);
            } else {
                throw new KeyNotFoundException("slotID:" + slotID + "is invalid");
            }
        }

        #region label getter

        /// <summary>
        /// Each total label is optional: when it is not assigned, its update is skipped.
        /// </summary>
        private void UpdateTotalLifeLabel() {
            if (this.totalLifeLabel == null) {
                return;
            }

            this.totalLifeLabel.text = this.GetTotalLifeLabel(DeckUnitViewModel.TotalLife);
        }

        private void UpdateTotalAttackLabel() {
            if (this.totalAttackLabel == null) {
                return;
            }

            this.totalAttackLabel.text = this.GetTotalAttackLabel(DeckUnitViewModel.TotalAttack);
        }

        private void UpdateTotalDefenseLabel() {
            if (this.totalDefenseLabel == null) {
                return;
            }

            this.totalDefenseLabel.text = this.GetTotalDefenseLabel(DeckUnitViewModel.TotalDefense);
        }

        private void UpdateTotalWisdomLabel() {
            if (this.totalWisdomLabel == null) {
                return;
            }

            this.totalWisdomLabel.text = this.GetTotalWisdomLabel(DeckUnitViewModel.TotalWisdom);
        }

        /// <summary>
        /// Calls GetLeaderCharacter twice. When a leader exists, its battle passive skill name is
        /// shown; otherwise the localized text for the deck.ui.no_leader key is shown. Unlike the
        /// total labels, leaderSkillLabel has no null guard.
        /// </summary>
        private void UpdateLeaderSkillLabel() {
            if (this.DeckUnitViewModel.DeckUnitModel.GetLeaderCharacter() != null) {
                leaderSkillLabel.text =
                    this.GetLeaderSkillLabel(
                        this.DeckUnitViewModel.DeckUnitModel.GetLeaderCharacter().BattlePassiveSkillName);
            } else {
                leaderSkillLabel.text = this.GetNoLeaderLabel();
            }
        }

        /// <summary>
        /// The sprite name is built from the unit ID, for example unit ID 3 gives "Unit3", so the
        /// atlas must contain a sprite with that name.
        /// </summary>
        private void UpdateUnitLabelSprite() {
            this.unitLabelSprite.atlas = this.deckUIAtlas;
            this.unitLabelSprite.spriteName = this.GetUnitLabelSpriteName(this.DeckUnitViewModel.DeckUnitModel.UnitID);
        }

        /// <summary>
        /// Slot ID 1 gets the leader prefab; every other ID, including 0, gets the regular one.
        /// </summary>
        private GameObject GetPrefabForSlotID(byte slotID) {
            switch (slotID) {
                case 1:
                    return this.deckLeaderCharaPrefab;
                default:
                    return this.deckCharaPrefab;
            }
        }

        /// <summary>
        /// Each formatter returns the value's default string form unchanged.
        /// </summary>
        private string GetTotalLifeLabel(uint life) {
            return string.Format("{0}", life);
        }

        private string GetTotalAttackLabel(uint attack) {
            return string.Format("{0}", attack);
        }

        private string GetTotalDefenseLabel(uint defense) {
            return string.Format("{0}", defense);
        }

        private string GetTotalWisdomLabel(uint wisdom) {
            return string.Format("{0}", wisdom);
        }

        private string GetLeaderSkillLabel(string leaderSkillName) {
            return string.Format("{0}", leaderSkillName);
        }

        private string GetLeaderSkillExplanationLabel(string leaderSkillExplanation) {
            return string.Format("{0}", leaderSkillExplanation);
        }

        private string GetNoLeaderLabel() {
            return Text.Get("deck.ui.no_leader");
        }

        private string GetUnitLabelSpriteName(byte unitID) {
            return "Unit" + unitID;
        }

        #endregion

        /// <summary>
        /// Protected factory, so a subclass can replace how per-slot view models are built in both
        /// initialization and updates.
        /// </summary>
        protected SpecialFeatureUserDeckCharacterViewModel CreateViewModel(
            IOrganizedSpecialFeatureUserCharacter character,
            byte slotID,
            bool isCostOver,
            bool showCostOver) {
            return new SpecialFeatureUserDeckCharacterViewModel(character, slotID, isCostOver, showCostOver);
        }

        /// <summary>
        /// Each relay re-raises a child's event with this unit added as the first argument, so
        /// listeners can tell which unit the touched character belongs to.
        /// </summary>
        protected void ChildCharacterTapped(SpecialFeatureUserDeckCharacterController characterController) {
            this.CharacterTapped(this, characterController);
        }

        protected void ChildCharacterLongTapped(SpecialFeatureUserDeckCharacterController characterController) {
            this.CharacterLongTapped(this, characterController);
        }

        protected void ChildCharacterBeginSwipe(SpecialFeatureUserDeckCharacterController characterController) {
            this.CharacterBeginSwipe(this, characterController);
        }

        protected void ChildCharacterDragStarted(SpecialFeatureUserDeckCharacterController characterController) {
            this.CharacterDragStarted(this, characterController);
        }

        protected void ChildCharacterDragging(SpecialFeatureUserDeckCharacterController characterController,
            Vector2 delta) {
            this.CharacterDragging(this, characterController, delta);
        }

        protected void ChildCharacterPress(SpecialFeatureUserDeckCharacterController characterController,
            bool isPressed) {
            this.CharacterPress(this, characterController, isPressed);
        }

        protected void ChildCharacterDropped(SpecialFeatureUserDeckCharacterController characterController,
            GameObject dropped) {
            this.CharacterDropped(this, characterController, dropped);
        }

        #endregion
    }
}
