/*
 * Shows the evolution target character's status panel: portrait, current and max level, remaining
 * experience and gauge, and a fixed row of required-material slots, all read from one
 * IItemRequiredCharacterStatusViewModel. GetInitializer must run first, because it builds the slot
 * controllers, wires the portrait's input events and draws the empty state. Assigning
 * CharacterStatusViewModel stores the model and redraws every part through UpdateCharacterStatus.
 * A null model blanks the labels, empties the gauge and clears every slot. Input on the portrait
 * is passed on through this class's own events, and the public On... methods restart named takes
 * on the main animator.
 */
namespace Landetix.GameComponent.CharacterEvolution.Controller
{
    using System.Collections;
    using System.Collections.Generic;
    using Landetix.GameComponent.Character.Controller;
    using Landetix.Model.Character;
    using Landetix.Model.Character.Evolution;
    using UnityEngine;
    using Landetix.Library.Resource;

    public class ItemRequiredCharacterStatusController : GameBehaviour
    {
        /// <summary>
        /// Number of material slots that GetInitializer creates and UpdateEvolutionMaterials walks;
        /// required items past this count are never shown.
        /// </summary>
        private static readonly byte defaultMaterialNum = 4;

        /// <summary>
        /// The character background.
        /// </summary>
        [SerializeField]
        private UISprite characterBackground;

        /// <summary>
        /// The max level label.
        /// </summary>
        [SerializeField]
        private UILabel maxLevelLabel;

        /// <summary>
        /// The current level label.
        /// </summary>
        [SerializeField]
        private UILabel currentLevelLabel;

        /// <summary>
        /// The slash label.
        /// </summary>
        [SerializeField]
        private UILabel slashLabel;

        /// <summary>
        /// The exp diff label.
        /// </summary>
        [SerializeField]
        private UILabel expDiffLabel;

        /// <summary>
        /// The exp gauge.
        /// </summary>
        [SerializeField]
        private UIProgressBar expGauge;

        ///<summary>
        /// Grid to hold materials for evolution
        ///</summary>
        [SerializeField]
        private UIGrid userEvolutionMaterialsGrid;

        ///<summary>
        /// Prefab of UserEvolutionMaterials
        ///</summary>
        [SerializeField]
        private GameObject userEvolutionMaterialPrefab;

        ///<summary>
        /// Controller of evolution target character
        ///</summary>
        [SerializeField]
        private BaseCharacterController baseCharacterController;

        /// <summary>
        /// The main animator data.
        /// </summary>
        [SerializeField]
        private MateAnimatorExt.AnimatorData mainAnimatorData;

        /// <summary>
        /// The level animator data.
        /// </summary>
        [SerializeField]
        private MateAnimatorExt.AnimatorData levelAnimatorData;

        ///<summary>
        /// The evolution status view model for this controller.
        ///</summary>
        private IItemRequiredCharacterStatusViewModel characterEvolutionStatusViewModel;

        ///<summary>
        /// Controllers for user's materials of an evolution process
        ///</summary>
        private IList<UserReuqiredItemController> materialControllers;

        ///<summary>
        /// The resource cache.
        ///</summary>
        private IResourceCache resourceCache;

        /// <summary>
        /// Each member name goes through ToString() as a take name for mainAnimatorData, so every
        /// name must match a take defined in that animator data.
        /// </summary>
        private enum MainAnimationTake
        {
            TransformFromCharacterStatus,
            TransformToCharacterStatus,
            PrepareToTransformFromCharacterStatus
        }

        /// <summary>
        /// Take names for levelAnimatorData, used the same way; UpdateLevel picks Missing when the
        /// current level is below EnhancementLevelMax and HasRequiredLevel otherwise.
        /// </summary>
        private enum LevelAnimationTake
        {
            Missing,
            HasRequiredLevel
        }

        /// <summary>
        /// Each of these events starts with an empty delegate, so the relay handlers can raise it
        /// without a null check even when nobody has subscribed.
        /// </summary>
        public event System.Action<BaseCharacterController, bool> BaseCharacterPress = delegate { };

        public event System.Action<BaseCharacterController> BaseCharacterTapped = delegate { };

        public event System.Action<BaseCharacterController> BaseCharacterLongTapped = delegate { };

        public event System.Action<BaseCharacterController> BaseCharacterBeginSwipe = delegate { };

        public event System.Action<BaseCharacterController, Vector2> BaseCharacterDragging = delegate { };

        /// <summary>
        /// Write-only, and forwards straight to the portrait controller, so the serialized
        /// baseCharacterController must be assigned.
        /// </summary>
        public bool IsLongTapIconEnabled
        {
            set
            {
                baseCharacterController.IsLongTapIconEnabled = value;
            }
        }

        ///<summary>
        /// Is display item name enabled.
        ///</summary>
        public bool IsDisplayItemNameEnabled { get; set; }

        ///<summary>
        /// Gets or sets the character status.
        ///</summary>
        public IItemRequiredCharacterStatusViewModel CharacterStatusViewModel
        {
            get
            {
                return this.characterEvolutionStatusViewModel;
            }

            // Goes through SetCharacterStatus, so every assignment triggers a full redraw, even
            // when the same model is assigned again.
            set
            {
                this.SetCharacterStatus(value);
            }
        }

        ///<summary>
        /// Gets the initializer.
        ///</summary>
        ///<returns>The initializer.</returns>
        public IEnumerator GetInitializer(IResourceCache resourceCache)
        {
            this.resourceCache = resourceCache;
            // The slot list exists only after this line; UpdateEvolutionMaterials indexes it
            // directly, so assigning a model or calling UpdateCharacterStatus before this method
            // runs fails on a null list.
            this.materialControllers = new List<UserReuqiredItemController>();

            byte index = 0;
            // Creates exactly defaultMaterialNum (4) slot instances under the grid, and each one
            // starts empty.
            while (index < defaultMaterialNum)
            {
                GameObject material = NGUITools.AddChild(this.userEvolutionMaterialsGrid.gameObject, this.userEvolutionMaterialPrefab);
                UserReuqiredItemController controller = material.GetComponent<UserReuqiredItemController>();
                controller.UserRequiredItem = null;
                this.materialControllers.Add(controller);
                index++;
            }

            // Lays out the new children once; the slot count does not change afterwards, so no
            // later repositioning is done.
            userEvolutionMaterialsGrid.Reposition();

            // Hooks up the relay handlers so that portrait input comes out as this controller's
            // BaseCharacter... events.
            this.baseCharacterController.Press += this.OnBaseCharacterPress;
            this.baseCharacterController.Tapped += this.OnBaseCharacterTapped;
            this.baseCharacterController.LongTapped += this.OnBaseCharacterLongTapped;
            this.baseCharacterController.BeginSwipe += this.OnBaseCharacterBeginSwipe;
            this.baseCharacterController.Dragging += this.OnBaseCharacterDragging;

            // Draws the empty state, so labels and slots stay blank until a model is assigned.
            this.SetCharacterStatus(null);
            // Nothing is deferred; the whole setup runs on the first MoveNext.
            yield break;
        }

        ///<summary>
        /// Updates the character status.
        ///</summary>
        public void UpdateCharacterStatus()
        {
            // Redraws every part from the current model, so callers can use it after the model's
            // values change without assigning the model again.
            this.UpdateCharacterImage();
            this.UpdateLevel();
            this.UpdateExpDiff();
            this.UpdateExpGauge();
            this.UpdateEvolutionMaterials();
        }

        public void OnTransfromFromCharacterStatus()
        {
            // Stopping first makes PlayAtTime restart the take from time 0 even if another main
            // take is still running; the two methods below follow the same pattern.
            this.mainAnimatorData.Stop();
            this.mainAnimatorData.PlayAtTime(MainAnimationTake.TransformFromCharacterStatus.ToString(), 0, false);
        }

        public void OnTransfromToCharacterStatus()
        {
            this.mainAnimatorData.Stop();
            this.mainAnimatorData.PlayAtTime(MainAnimationTake.TransformToCharacterStatus.ToString(), 0, false);
        }

        public void OnPrepareToTransfromCharacterStatus()
        {
            this.mainAnimatorData.Stop();
            this.mainAnimatorData.PlayAtTime(MainAnimationTake.PrepareToTransformFromCharacterStatus.ToString(), 0, false);
        }

        /// <summary>
        /// Sets the character status.
        /// </summary>
        /// <param name="characterStatusViewModel">Character status view model.</param>
        private void SetCharacterStatus(IItemRequiredCharacterStatusViewModel characterStatusViewModel)
        {
            this.characterEvolutionStatusViewModel = characterStatusViewModel;

            this.UpdateCharacterStatus();
        }

        ///<summary>
        /// Level update process.
        ///</summary>
        private void UpdateLevel()
        {
            // With no model the level labels, slash included, are emptied, and the level animator
            // is left untouched.
            if (characterEvolutionStatusViewModel == null)
            {
                maxLevelLabel.text = string.Empty;
                slashLabel.text = string.Empty;
                currentLevelLabel.text = string.Empty;
            }
            else
            {
                maxLevelLabel.text = string.Format("{0}", characterEvolutionStatusViewModel.CharacterMaxLevel);
                slashLabel.text = "/";
                currentLevelLabel.text = string.Format("{0}", characterEvolutionStatusViewModel.CharacterCurrentLevel);
                // Example: current level 30 with EnhancementLevelMax 40 shows a red 30 and plays
                // the Missing take, passed true unlike HasRequiredLevel; at 40 or above the label
                // turns white.
                if (characterEvolutionStatusViewModel.CharacterCurrentLevel < characterEvolutionStatusViewModel.EnhancementLevelMax)
                {
                    currentLevelLabel.color = Color.red;
                    levelAnimatorData.Stop();
                    levelAnimatorData.PlayAtTime(LevelAnimationTake.Missing.ToString(), 0, true);
                }
                else
                {
                    currentLevelLabel.color = Color.white;
                    levelAnimatorData.Stop();
                    levelAnimatorData.PlayAtTime(LevelAnimationTake.HasRequiredLevel.ToString(), 0, false);
                }
            }
        }

        ///<summary>
        /// Exp diff update process.
        ///</summary>
        private void UpdateExpDiff()
        {
            if (characterEvolutionStatusViewModel == null)
            {
                expDiffLabel.text = string.Empty;
            }
            else
            {
                // A zero difference counts as the level cap being reached, so the localized "max"
                // text appears in place of a number.
                if (characterEvolutionStatusViewModel.CharacterExpDiffForCurrentLevel == 0)
                {
                    expDiffLabel.text = TeldaRel.Localize.Text.Get("max");
                }
                else
                {
                    // The amount shown is the difference minus the current-level exp; with
                    // CharacterExpDiffForCurrentLevel 100 and CharacterExpForCurrentLevel 30 it
                    // shows 70.
                    expDiffLabel.text = string.Format(
                        "あと{0}",
                        characterEvolutionStatusViewModel.CharacterExpDiffForCurrentLevel - characterEvolutionStatusViewModel.CharacterExpForCurrentLevel);
                }
            }
        }

        ///<summary>
        /// Exp gauge update process.
        ///</summary>
        private void UpdateExpGauge()
        {
            if (characterEvolutionStatusViewModel == null)
            {
                expGauge.value = 0f;
            }
            else
            {
                // The zero check also keeps the division below from dividing by zero; a full gauge
                // is drawn in that case.
                if (characterEvolutionStatusViewModel.CharacterExpDiffForCurrentLevel == 0)
                {
                    expGauge.value = 1f;
                }
                else
                {
                    float expDiff = characterEvolutionStatusViewModel.CharacterExpDiffForCurrentLevel;
                    float currentExp = characterEvolutionStatusViewModel.CharacterExpForCurrentLevel;
                    // Fraction of the current level completed; 30 of 100 gives 0.3.
                    expGauge.value = currentExp / expDiff;
                }
            }
        }

        ///<summary>
        /// Character image update process.
        ///</summary>
        private void UpdateCharacterImage()
        {
            // Stays null when there is no model and is handed to the portrait controller as null.
            SimpleBaseCharacterViewModel viewModel = null;
            if (characterEvolutionStatusViewModel != null)
            {
                viewModel = new SimpleBaseCharacterViewModel(
                    characterEvolutionStatusViewModel.CharacterID,
                    characterEvolutionStatusViewModel.CharacterRarity,
                    characterEvolutionStatusViewModel.CharacterName,
                    characterEvolutionStatusViewModel.CharacterNickname,
                    characterEvolutionStatusViewModel.CharacterAttributeID,
                    characterEvolutionStatusViewModel.BaseCharacterCharacterTypeViewType,
                    characterEvolutionStatusViewModel.CharacterTypeModel);
            }

            // Runs the portrait's initializer to completion right here, so the portrait is fully
            // set before this method returns instead of over later frames.
            IEnumerator initializer = baseCharacterController.GetInitializer(viewModel, "CharacterBackground2LL");
            while (initializer.MoveNext())
            {
            }
        }

        ///<summary>
        /// User's evolution materials update process.
        ///</summary>
        private void UpdateEvolutionMaterials()
        {
            if (characterEvolutionStatusViewModel == null)
            {
                for (byte i = 0; i < defaultMaterialNum; i++)
                {
                    this.materialControllers[i].UserRequiredItem = null;
                }
            }
            else
            {
                // Fills slots in order from UserRequiredItems; with two items, slots 0 and 1 show
                // them and slots 2 and 3 are cleared.
                for (byte i = 0; i < defaultMaterialNum; i++)
                {
                    if (i < this.characterEvolutionStatusViewModel.UserRequiredItems.Count)
                    {
                        IUserRequiredItem userRequiredItem = this.characterEvolutionStatusViewModel.UserRequiredItems[i];
                        this.materialControllers[i].UserRequiredItem = userRequiredItem;
                        // The name flag is copied only to slots that get an item, and only during
                        // this pass, so a change to IsDisplayItemNameEnabled shows up on the next
                        // UpdateCharacterStatus or model assignment.
                        this.materialControllers[i].IsDisplayItemNameEnabled = this.IsDisplayItemNameEnabled;
                    }
                    else
                    {
                        this.materialControllers[i].UserRequiredItem = null;
                    }
                }
            }
        }

        /// <summary>
        /// Each relay handler forwards the portrait's arguments unchanged, so subscribers receive
        /// the portrait controller as the sender.
        /// </summary>
        private void OnBaseCharacterPress(BaseCharacterController baseCharacterController, bool isPress)
        {
            this.BaseCharacterPress(baseCharacterController, isPress);
        }

        private void OnBaseCharacterTapped(BaseCharacterController baseCharacterController)
        {
            this.BaseCharacterTapped(baseCharacterController);
        }

        private void OnBaseCharacterLongTapped(BaseCharacterController baseCharacterController)
        {
            this.BaseCharacterLongTapped(baseCharacterController);
        }

        private void OnBaseCharacterBeginSwipe(BaseCharacterController baseCharacterController)
        {
            this.BaseCharacterBeginSwipe(baseCharacterController);
        }

        private void OnBaseCharacterDragging(BaseCharacterController baseCharacterController, Vector2 delta)
        {
            this.BaseCharacterDragging(baseCharacterController, delta);
        }
    }
}
