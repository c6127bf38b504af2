/*
 * Builds and drives one row of a deck screen. It lays out one character cell per slot of a deck
 * unit, shows the unit's summed life, attack, defense and wisdom, its leader skill name and its
 * unit label, and passes the cells' touch events outward. GetInitializer must run first: it stores
 * the view model, fills the slot-to-controller map, subscribes to each cell's events and runs all
 * cell and badge initializers in parallel. Later calls such as UpdateUserCharacter,
 * ForEachCharacter and the Sync methods walk that map by the model's slot IDs, so they rely on the
 * slot set staying the same after initialization. Each cell event is raised again with this
 * controller as the first argument, so a listener can tell which row it came from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.DeckCharacter;
using Landetix.Model.DeckUnit;
using UnityEngine;

namespace Landetix.GameComponent.Deck.Controller {
    public class SpecialFeatureUserDeckUnitController : GameBehaviour {
        #region UnityInspectorMembers

        [SerializeField] private GameObject deckCharaPrefab;
        /// <summary>
        /// Used only for slot 1; every other slot gets deckCharaPrefab (see GetPrefabForSlotID).
        /// </summary>
        [SerializeField] private GameObject deckLeaderCharaPrefab;
        [SerializeField] private GameObject charactersGrid;
        /// <summary>
        /// Horizontal gap in pixels added between neighbouring cells when GetInitializer places
        /// them.
        /// </summary>
        [SerializeField] private int gridMargin = 12;
        [SerializeField] private UILabel leaderSkillLabel;
        [SerializeField] private UILabel totalLifeLabel;
        [SerializeField] private UILabel totalAttackLabel;
        [SerializeField] private UILabel totalDefenseLabel;
        [SerializeField] private UILabel totalWisdomLabel;
        [SerializeField] private UISprite unitLabelSprite;
        [SerializeField] private UIAtlas deckUIAtlas;
        [SerializeField] private DeckSpriteBadgeController deckSpriteBadgeController;

        #endregion

        #region PublicMembers

        /// <summary>
        /// Every event starts with an empty handler, so the relay methods can invoke it without a
        /// null check even when nobody has subscribed.
        /// </summary>
        public event Action<SpecialFeatureUserDeckUnitController,
            SpecialFeatureUserDeckCharacterController> CharacterTapped = (a, b) => { };

        public event Action<SpecialFeatureUserDeckUnitController,
            SpecialFeatureUserDeckCharacterController> CharacterLongTapped = (a, b) => { };

        public event Action<SpecialFeatureUserDeckUnitController,
            SpecialFeatureUserDeckCharacterController> CharacterBeginSwipe = (a, b) => { };

        public event Action<SpecialFeatureUserDeckUnitController,
            SpecialFeatureUserDeckCharacterController, bool> CharacterPress = (a, b, c) => { };

        public event Action<SpecialFeatureUserDeckUnitController,
            SpecialFeatureUserDeckCharacterController> CharacterDragStarted = (a, b) => { };

        public event Action<SpecialFeatureUserDeckUnitController,
            SpecialFeatureUserDeckCharacterController, Vector2> CharacterDragging = (a, b, c) => { };

        public event Action<SpecialFeatureUserDeckUnitController,
            SpecialFeatureUserDeckCharacterController, GameObject> CharacterDropped = (a, b, c) => { };

        /// <summary>
        /// Set only by GetInitializer; the label updates and slot walks read it, so they must not
        /// run before initialization.
        /// </summary>
        public Landetix.Model.DeckUnit.SpecialFeatureUserDeckUnitViewModel DeckUnitViewModel { get; private set; }

        public Vector3 WorldUnitCenter {
            get {
                // Expects a UIWidget on this same GameObject; without one, GetComponent returns
                // null and this getter throws.
                return GetComponent<UIWidget>().worldCenter;
            }
        }

        public bool IsLongTapIconEnabled {
            get {
                return isLongTapIconEnabled;
            }
            // Walks characterControllerMap, which GetInitializer creates, so setting this earlier
            // throws a NullReferenceException. The cells are updated before the backing field is
            // stored.
            set {
                foreach (var controller in characterControllerMap.Values) {
                    controller.IsLongTapIconEnabled = value;
                }

                isLongTapIconEnabled = value;
            }
        }

        /// <summary>
        /// Where the deck selection has placed this row, as last given to UpdatePosition. Nothing
        /// in the project reads it, so the row's look does not follow it.
        /// </summary>
        public UnitPosition Position { get; private set; }

        public void UpdatePosition(UnitPosition position) {
            Position = position;
        }
        #endregion

        #region PrivateMembers

        /// <summary>
        /// Keyed by slot ID; filled once in GetInitializer with the controller of the cell created
        /// for each slot.
        /// </summary>
        private IDictionary<byte, SpecialFeatureUserDeckCharacterController> characterControllerMap;
        /// <summary>
        /// Stored alongside maxRarityCost; both are also handed to the badge initializer.
        /// </summary>
        private uint maxCost;
        private uint? maxRarityCost;
        private bool isLongTapIconEnabled;
        #endregion

        public IEnumerator GetInitializer(
            IResourceCache resourceCache,
            SpecialFeatureUserDeckUnitViewModel deckUnitViewModel,
            uint maxCost,
            TimeLine timeLine,
            UIAtlas additiveDeckUIAtlas,
            Func<SwitchingTimingInfo> detailLabelTimer = null,
            uint? maxRarityCost = null) {
            // Builds a fresh map on each call. A second call would still add new cells under the
            // grid without removing the old ones.
            characterControllerMap = new Dictionary<byte, SpecialFeatureUserDeckCharacterController>();

            DeckUnitViewModel = deckUnitViewModel;
            this.maxCost = maxCost;
            this.maxRarityCost = maxRarityCost;

            // The totals and labels are filled in synchronously from the view model before any
            // cell exists, so they show values even while the cell initializers are still running.
            UpdateUnitLabelSprite();
            UpdateTotalLifeLabel();
            UpdateTotalAttackLabel();
            UpdateTotalDefenseLabel();
            UpdateTotalWisdomLabel();
            UpdateLeaderSkillLabel();

            var coroutines = new List <IEnumerator>();

            // x is the running left edge. Each cell is centred at x plus half its width, then x
            // moves past the other half plus gridMargin. With widths of 100 and a margin of 12,
            // the first cell sits at 50 with x becoming 112, and the second at 162 with x becoming
            // 224. Odd widths lose half a pixel to integer division.
            var x = 0;
            foreach (var slotID in DeckUnitViewModel.DeckUnitModel.SlotIds) {
                var userCharacter = DeckUnitViewModel.DeckUnitModel.GetCharacter(slotID);
                var prefab = GetPrefabForSlotID(slotID);
                var deckChara = NGUITools.AddChild(charactersGrid, prefab);
                x += deckChara.GetComponent<UIWidget>().width / 2;
                var viewModel = CreateViewModel(userCharacter, slotID, false, false);
                var characterController = deckChara.GetComponent<SpecialFeatureUserDeckCharacterController>();
                // The handlers are attached before the cell's initializer runs, so events the cell
                // raises during or after its setup are already passed on.
                characterController.Tapped += ChildCharacterTapped;
                characterController.LongTapped += ChildCharacterLongTapped;
                characterController.BeginSwipe += ChildCharacterBeginSwipe;
                characterController.DragStarted += ChildCharacterDragStarted;
                characterController.Dragging += ChildCharacterDragging;
                characterController.Press += ChildCharacterPress;
                characterController.Dropped += ChildCharacterDropped;
                characterControllerMap[slotID] = characterController;
                coroutines.Add(characterController.GetInitializer(
                    resourceCache, additiveDeckUIAtlas, viewModel, timeLine, detailLabelTimer));
                deckChara.transform.localPosition = new Vector3(x, 0F, 0F);
                x += deckChara.GetComponent<UIWidget>().width / 2 + gridMargin;
            }

            // The badge is optional; when it is absent, only the cell initializers run.
            if (deckSpriteBadgeController != null) {
                coroutines.Add(deckSpriteBadgeController.GetInitializer(resourceCache,
                    DeckUnitViewModel.DeckUnitModel, maxCost, detailLabelTimer, maxRarityCost));
            }

            // The collected initializers are merged into one coroutine by
            // Enumerator.GetParallelized and started on this behaviour; the caller's enumeration
            // waits until that coroutine ends.
            yield return StartCoroutine(Enumerator.GetParallelized(coroutines));
        }

        /// <summary>
        /// Rebuilds every cell's view model from the unit model's current characters, always with
        /// the cost-over flags false, and refreshes the totals and leader skill. It does not touch
        /// the unit label sprite or the cost badge; UpdateCostLabel handles the badge. A slot ID
        /// that was not present at initialization throws KeyNotFoundException.
        /// </summary>
        public void UpdateUserCharacter() {
            // パーティに含まれているキャラクターすべての表示を更新
            foreach (var slotID in DeckUnitViewModel.DeckUnitModel.SlotIds) {
                var characterController = characterControllerMap[slotID];
                var viewModel = CreateViewModel(DeckUnitViewModel.DeckUnitModel.GetCharacter(slotID), slotID, false, false);
                characterController.ViewModel = viewModel;
            }

            UpdateTotalLifeLabel();
            UpdateTotalAttackLabel();
            UpdateTotalDefenseLabel();
            UpdateTotalWisdomLabel();
            UpdateLeaderSkillLabel();
        }

        /// <summary>
        /// Calls each for every slot in the model's slot order, skipping controllers that compare
        /// equal to null. It throws if the view model or its unit model is missing, and the
        /// dictionary indexer throws for a slot absent from the map.
        /// </summary>
        public void ForEachCharacter(
            Action<byte, SpecialFeatureUserDeckCharacterController> each) {
            if (DeckUnitViewModel == null) {
                throw new Exception("this.DeckUnitViewModel == null");
            }
            if (DeckUnitViewModel.DeckUnitModel == null) {
                throw new Exception("this.DeckUnitViewModel.DeckUnitModel == null");
            }
            foreach (var slotID in DeckUnitViewModel.DeckUnitModel.SlotIds) {
                var controller = characterControllerMap[slotID];
                if (controller != null) {
                    each(slotID, controller);
                }
            }
        }

        /// <summary>
        /// Does the same work as SyncDetailLabelTiming, but without the null check, so a null
        /// controller here throws.
        /// </summary>
        public void SyncAllMarkAnimation() {
            foreach (var controller in characterControllerMap.Values) {
                controller.SyncDetailLabelTiming();
            }
        }

        public void SyncMarkSpriteTiming() {
            foreach (var controller in characterControllerMap.Values) {
                if (controller != null) {
                }
            }
        }

        public void SyncDetailLabelTiming() {
            foreach (var controller in characterControllerMap.Values) {
                if (controller != null) {
                    controller.SyncDetailLabelTiming();
                }
            }
        }

        /// <summary>
        /// Asks the badge to redraw from the model and cost limits it received at initialization;
        /// it does nothing if no badge is assigned.
        /// </summary>
        public void UpdateCostLabel() {
            if (deckSpriteBadgeController == null) {
                return;
            }
            deckSpriteBadgeController.UpdateView();
        }

        /// <summary>
        /// Hands the cell's GameObject to the tutorial director as the masked target for the first
        /// unit selection step. An unknown slot throws rather than being ignored.
        /// </summary>
        public void RegisterCharacterColliderForTutorial(byte slotID) {
            if (characterControllerMap.ContainsKey(slotID)) {
                TeldaRel.Singleton<Landetix.GameComponent.Tutorial.TutorialDirector>.Instance.
                        RegisterNGUIMaskedGameObject(Landetix.GameComponent.Tutorial.TouchMaskDataHolder.TutorialMaskID.FirstUnitSelection,
                                characterControllerMap[slotID].gameObject);
            } else {
                throw new KeyNotFoundException("slotID:" + slotID + "is invalid");
            }
        }

        #region PrivateMethods
        /// <summary>
        /// The four total-label updaters skip quietly when their label is not assigned, so a row
        /// layout may leave any of them out.
        /// </summary>
        private void UpdateTotalLifeLabel() {
            if (totalLifeLabel == null) {
                return;
            }
            totalLifeLabel.text = GetTotalLifeLabel(DeckUnitViewModel.TotalLife);
        }
        private void UpdateTotalAttackLabel() {
            if (totalAttackLabel == null) {
                return;
            }
            totalAttackLabel.text = GetTotalAttackLabel(DeckUnitViewModel.TotalAttack);
        }
        private void UpdateTotalDefenseLabel() {
            if (totalDefenseLabel == null) {
                return;
            }
            totalDefenseLabel.text = GetTotalDefenseLabel(DeckUnitViewModel.TotalDefense);
        }
        private void UpdateTotalWisdomLabel() {
            if (totalWisdomLabel == null) {
                return;
            }
            totalWisdomLabel.text = GetTotalWisdomLabel(DeckUnitViewModel.TotalWisdom);
        }
        private void UpdateLeaderSkillLabel() {
            // Unlike the total labels, leaderSkillLabel has no null guard, so this row needs it
            // assigned. When there is no leader, the localized no-leader text is shown instead of
            // a skill name.
            if (DeckUnitViewModel.DeckUnitModel.GetLeaderCharacter() != null) {
                leaderSkillLabel.text = GetLeaderSkillLabel(DeckUnitViewModel.DeckUnitModel.GetLeaderCharacter().BattlePassiveSkillName);
            } else {
                leaderSkillLabel.text = GetNoLeaderLabel();
            }
        }

        /// <summary>
        /// Both unitLabelSprite and deckUIAtlas must be assigned; the sprite name is built from the
        /// unit ID.
        /// </summary>
        private void UpdateUnitLabelSprite() {
            unitLabelSprite.atlas = deckUIAtlas;
            unitLabelSprite.spriteName = GetUnitLabelSpriteName(DeckUnitViewModel.DeckUnitModel.UnitID);
        }

        #endregion

        #region ViewMethods
        private GameObject GetPrefabForSlotID(byte slotID) {
            switch (slotID) {
            // Slot ID 1 is the leader slot, per the inline note, and gets the leader cell prefab.
            case 1: // leader slot
                return deckLeaderCharaPrefab;
            default:
                return deckCharaPrefab;
            }
        }

        private String GetTotalLifeLabel(uint life) {
            return String.Format("{0}", life);
        }

        private String GetTotalAttackLabel(uint attack) {
            return String.Format("{0}", attack);
        }

        private String GetTotalDefenseLabel(uint defense) {
            return String.Format("{0}", defense);
        }

        private String GetTotalWisdomLabel(uint wisdom) {
            return String.Format("{0}", wisdom);
        }

        private String GetLeaderSkillLabel(string leaderSkillName) {
            return String.Format("{0}", leaderSkillName);
        }

        private String GetLeaderSkillExplanationLabel(string leaderSkillExplanation) {
            return String.Format("{0}", leaderSkillExplanation);
        }

        private String GetNoLeaderLabel() {
            return TeldaRel.Localize.Text.Get("deck.ui.no_leader");
        }

        private String GetUnitLabelSpriteName(byte unitID) {
            // A unit ID of 3 yields "Unit3", which must name a sprite in deckUIAtlas for the label
            // to show.
            return "Unit" + unitID;
        }

        #endregion

        #region ControllerMethods
        /// <summary>
        /// Both callers in this class pass false for the two cost-over flags, so cells built here
        /// never start in the cost-over state.
        /// </summary>
        protected SpecialFeatureUserDeckCharacterViewModel CreateViewModel(
                IOrganizedSpecialFeatureUserCharacter character,
                byte slotID, bool isCostOver, bool showCostOver) {
            return new SpecialFeatureUserDeckCharacterViewModel(character, slotID, isCostOver, showCostOver);
        }
        #endregion

        #region ChildCharactersEvents
        /// <summary>
        /// Each relay below forwards a cell event unchanged, adding this controller as the first
        /// argument.
        /// </summary>
        protected void ChildCharacterTapped(SpecialFeatureUserDeckCharacterController characterController) {
            CharacterTapped(this, characterController);
        }

        protected void ChildCharacterLongTapped(SpecialFeatureUserDeckCharacterController characterController) {
            CharacterLongTapped(this, characterController);
        }

        protected void ChildCharacterBeginSwipe(SpecialFeatureUserDeckCharacterController characterController) {
            CharacterBeginSwipe(this, characterController);
        }

        protected void ChildCharacterDragStarted(SpecialFeatureUserDeckCharacterController characterController) {
            CharacterDragStarted(this, characterController);
        }

        protected void ChildCharacterDragging(SpecialFeatureUserDeckCharacterController characterController, Vector2 delta) {
            CharacterDragging(this, characterController, delta);
        }

        protected void ChildCharacterPress(SpecialFeatureUserDeckCharacterController characterController, bool isPressed) {
            CharacterPress(this, characterController, isPressed);
        }

        protected void ChildCharacterDropped(SpecialFeatureUserDeckCharacterController characterController, GameObject dropped) {
            CharacterDropped(this, characterController, dropped);
        }
        #endregion
    }
}
