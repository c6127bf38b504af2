/*
 * Runs the base-character selection step of trait inheritance. It builds a sortable grid of the
 * player's characters, leaving out material and money types. It keeps one selected character,
 * whose status is shown and who is handed to the trait-inheritance facade as the base. It plays a
 * different transition take depending on the scene it opens from or closes toward. GetInitializer
 * must run first, because it fills the list, the InstanceID map and the comparer that the later
 * methods read. Transitions poll flags and owner-supplied gates once per frame, and user actions
 * are raised as events for the owner to handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterReinforce.Controller;
using Landetix.GameComponent.CharacterReinforce.InnerScene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Character.TraitInheritance;
using Landetix.Model.Deck;
using TeldaRel;
using TeldaRel.Scene;
using MateAnimatorExt;
using UnityEngine;
using Path = Landetix.Library.Resource.Path;

namespace Landetix.GameComponent.CharacterTraitInheritance.InnerScene
{
    public class CharacterTraitInheritanceBaseSelectScene : InnerSceneBase, IBackKeyAcceptable
    {
        /// <summary>
        /// Each member is turned into a take name with ToString, so every name must match a take in
        /// transitionAnimation.
        /// </summary>
        private enum TransitionAnimationTake
        {
            Opening,
            OpeningForInheritedTraitSlotSelectScene,
            OpeningForEffectScene,
            ClosingForInheritedTraitSlotSelectScene,
        }

        // Inspector Assigned
        [SerializeField] private AnimatorData transitionAnimation;
        [SerializeField] private UIScrollableGrid charactersGrid;
        [SerializeField] private UIPanel charactersGridPanel;

        [SerializeField] private CharacterStatusController characterStatusController;
        [SerializeField] private UISprite characterStatusCover;
        [SerializeField] private UISprite noCandidateSprite;
        [SerializeField] private UIButton sortButton;
        [SerializeField] private UIButton evolutionButton;

        [SerializeField] private GameObject sortTypeDialogPrefab;

        [SerializeField] private ListDetailedUserCharacterController switchTimingCharacterController;
        [SerializeField] private UISwitchingLabel switchTimingLabel;
        [SerializeField] private UISwitchingSprite switchTimingSprite;

        [SerializeField] private GameObject backButton;

        /// <summary>
        /// Step added per attached grid entry in GetOpener, so entries animate in a cascade rather
        /// than all at once.
        /// </summary>
        [SerializeField] private float charactersBeingDisplayedAnimationDelay = 0.02f;
        /// <summary>
        /// Delay for the status panel animation when the first character is auto-selected while
        /// opening.
        /// </summary>
        [SerializeField] private float firstCharacterBeingDisplayedAnimationDelay = 0.3f;

        // Set by Initializer
        private IResourceCache resourceCache;
        /// <summary>
        /// SelectCharacter reports each non-null selection to this facade as the base character.
        /// </summary>
        private TraitInheritanceFacade traitInheritanceFacade;
        private TimeLine timeLine;

        // Fields
        private List<IScrollableGridContent> listedUserCharacters;
        /// <summary>
        /// Maps InstanceID to grid entry and is kept in step with listedUserCharacters, so
        /// selection, highlighting and removal can find entries by ID.
        /// </summary>
        private IDictionary<uint, ListedBaseCharacter> listedUserCharacterMap;

        private SortType currentSortType;
        private Order currentOrder;
        private CharacterComparer<ListedBaseCharacter> characterComparer;

        /// <summary>
        /// Opener and closer set this false before waiting and poll until
        /// OnTransitionAnimationFinished sets it true.
        /// </summary>
        private bool transitionAnimationFinished = false;
        /// <summary>
        /// Cleared when closing toward the slot-select scene and set again by
        /// OnAbleToTransitToInheritedTraitSlotSelectScene; another scene reads it through
        /// IsAbleToTransitToInheritedTraitSelectScene.
        /// </summary>
        private bool isAbleToTransitToInheritedTraitSlotSelectScene;

        /// <summary>
        /// A character is listed as a base candidate only if it is neither a material nor a money
        /// type.
        /// </summary>
        private Predicate<UserCharacterModel> listablePredicate = delegate(UserCharacterModel userCharacter)
        {
            return !userCharacter.IsAttribute(CharacterAttributeModel.Types.Material) &&
                    !userCharacter.IsAttribute(CharacterAttributeModel.Types.Money);
        };

        /// <summary>
        /// Events start with an empty delegate, so raising them with no subscriber does not throw.
        /// </summary>
        public event Action BackButtonTapped = delegate
        {
        };

        public event Action SelectButtonTapped = delegate
        {
        };

        public event Action<IUserCharacter> ShowingCharacterDetail = delegate
        {
        };

        /// <summary>
        /// Gates supplied by the owner. GetOpener invokes the matching one every frame when coming
        /// from that scene, so it must be assigned before such a transition.
        /// </summary>
        public Func<bool> isAbleToTransitFromInheritedTraitSlotSelectScene;
        public Func<bool> isAbleToTransitFromEffectScene;

        #region IInnerScene methods

        /// <summary>
        /// Stores the dependencies and wraps each listable character in a grid entry with its input
        /// handlers wired. It indexes the entries by InstanceID, sorts them by cost descending and
        /// selects the first. It ends with yield break, so a single MoveNext runs all of it.
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache, TraitInheritanceFacade traitInheritanceFacade,
            IList<UserCharacterModel> userCharacters, DecksModel decks, TimeLine timeLine)
        {
            this.resourceCache = resourceCache;
            this.traitInheritanceFacade = traitInheritanceFacade;
            this.timeLine = timeLine;

            #region UserCharacterList

            // UserCharacters
            var favoriteCharacterDetectionModel =
                    new FavoriteCharacterDetectionModel(userCharacters);

            // Four sub-comparers are registered in order: cost desc, level desc, type asc, rarity
            // desc. GetComparer later derives the grid comparer for the chosen key and order from
            // this object.
            characterComparer =
                    new CharacterComparer<ListedBaseCharacter>(favoriteCharacterDetectionModel)
                            .SetSubComparer(SortType.Cost, Order.Desc)
                            .SetSubComparer(SortType.Level, Order.Desc)
                            .SetSubComparer(SortType.CharacterType, Order.Asc)
                            .SetSubComparer(SortType.Rarity, Order.Desc);

            // UserCharacter to be displayed in Grid
            listedUserCharacters = new List<IScrollableGridContent>();
            foreach (UserCharacterModel userCharacter in userCharacters)
            {
                // Material and money characters are skipped, so they never reach the grid or the
                // ID map.
                if (listablePredicate(userCharacter) == false)
                {
                    continue;
                }
                // The entry is built on userCharacter.Clone() rather than the passed model. The
                // switching label and sprite timing getters are passed in so the entries can read
                // their display timing.
                var listedUserCharacter = new ListedBaseCharacter(resourceCache, (UserCharacterModel)userCharacter.Clone(), timeLine, switchTimingLabel.GetTimingInfo, switchTimingSprite.GetTimingInfo);
                // Marks whether the character is organized in a deck, so the entry can show it.
                listedUserCharacter.IsOrganizedInDeck = decks.IsOrganized(userCharacter);
                listedUserCharacter.Tapped += CharacterTapped;
                listedUserCharacter.LongTapped += CharacterLongTapped;
                listedUserCharacter.Press += CharacterPress;
                listedUserCharacter.BeginSwipe += ChildCharacterBeginSwipe;
                listedUserCharacters.Add(listedUserCharacter);
            }

            // UserCharacter Map
            listedUserCharacterMap = new Dictionary<uint, ListedBaseCharacter>();
            foreach (ListedBaseCharacter listedBaseCharacter in listedUserCharacters)
            {
                // Dictionary.Add throws ArgumentException on a repeated key, so each listed
                // character needs a unique InstanceID.
                listedUserCharacterMap.Add(listedBaseCharacter.Character.InstanceID,
                    listedBaseCharacter);
            }

            #endregion

            // sorting
            charactersGrid.PaddingX = -130;
            charactersGrid.Comparer = characterComparer.GetComparer(currentSortType, currentOrder);
            // The detail label shows the property linked to the sort type.
            switchTimingCharacterController.DetailLabelTarget = ListedCharacterViewModelBase.GetPropertyForSortType(currentSortType);
            charactersGrid.Contents = listedUserCharacters;
            // The default sort is cost descending. The grid is re-sorted with the comparer for it,
            // and LastComparer records that comparer.
            currentSortType = SortType.Cost;
            currentOrder = Order.Desc;
            charactersGrid.Comparer = characterComparer.GetComparer(currentSortType, currentOrder);
            charactersGrid.Sort();
            characterComparer.LastComparer = charactersGrid.Comparer;

            // The selection starts on the entry at index 0, or is cleared when nothing is listed.
            SelectFirstCharacter();
            
            yield break;
        }

        /// <summary>
        /// Picks the opening by the previous scene. With no previous scene, it plays Opening and
        /// reselects the first character with a delay. From the slot-select or effect scene, it
        /// waits for that gate, plays the matching take and keeps the current selection. From any
        /// other scene, it only reselects the first character. Every path then refreshes the grid
        /// and staggers the entry animations, and it waits for the take to end only if one was
        /// played.
        /// </summary>
        public override IEnumerator GetOpener(IInnerScene formerScene)
        {
            var waitTransitionAnimationToEnd = false;
            if (formerScene == null)
            {
                waitTransitionAnimationToEnd = true;

                // Stopping first and playing at time 0 makes the take restart from its beginning
                // even if it was still running.
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.Opening.ToString(), 0f);

                SelectFirstCharacter(firstCharacterBeingDisplayedAnimationDelay);
            }
            else if (formerScene is CharacterTraitInheritanceInheritedSlotSelectScene)
            {
                // Yields a frame at a time until the owner reports that the slot-select scene can
                // hand over.
                while (isAbleToTransitFromInheritedTraitSlotSelectScene() == false)
                {
                    yield return null;
                }

                waitTransitionAnimationToEnd = true;

                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForInheritedTraitSlotSelectScene.ToString(), 0f);
				
            }
            else if (formerScene is CharacterTraitInheritanceEffectScene)
            {
                // Same frame-by-frame wait, gated by the effect scene's readiness.
                while (isAbleToTransitFromEffectScene() == false)
                {
                    yield return null;
                }

                waitTransitionAnimationToEnd = true;

                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForEffectScene.ToString(), 0f);
            }
            else
            {
                SelectFirstCharacter(firstCharacterBeingDisplayedAnimationDelay);
            }

            // リストの更新（D514-12225）
            NGUITools.SetActive(charactersGridPanel.cachedGameObject, false);
            // Turning the panel off and then on again makes NGUI run its disable and enable
            // handling, so the grid is rebuilt.
            NGUITools.SetActive(charactersGridPanel.cachedGameObject, true);

            // Only entries attached to the grid are animated. With a step of 0.02 and three
            // attached entries, they start at 0, 0.02 and 0.04, and detached entries do not
            // advance the delay.
            var delay = 0f;
            foreach (IScrollableGridContent content in listedUserCharacters)
            {
                var listedBaseCharacter = content as ListedBaseCharacter;

                if (listedBaseCharacter != null && listedBaseCharacter.IsAttached)
                {
                    listedBaseCharacter.beingDisplayedAnimationDelay = delay;
                    listedBaseCharacter.OnBeingDisplayed();
                    delay += charactersBeingDisplayedAnimationDelay;
                }
            }

            // Blocks the opener until the take-complete callback sets the flag.
            if (waitTransitionAnimationToEnd)
            {
                transitionAnimationFinished = false;
                while (transitionAnimationFinished == false)
                {
                    yield return null;
                }
            }
            
            // After the effect scene, the back button object is deactivated and reactivated to
            // reset it.
            if (formerScene is CharacterTraitInheritanceEffectScene)
            {
                NGUITools.SetActive(backButton,false);
                NGUITools.SetActive(backButton,true);
            }

        }

        /// <summary>
        /// Only the slot-select destination gets a closing take. It clears the outgoing flag,
        /// replays the take from the start and waits for completion. Any other next scene closes at
        /// once.
        /// </summary>
        public override IEnumerator GetCloser(IInnerScene nextScene)
        {
            if (nextScene is CharacterTraitInheritanceInheritedSlotSelectScene)
            {
                isAbleToTransitToInheritedTraitSlotSelectScene = false;

                transitionAnimationFinished = false;

                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(
                    TransitionAnimationTake.ClosingForInheritedTraitSlotSelectScene.ToString(), 0f);

                while (transitionAnimationFinished == false)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Shows the root with alpha 0.01, refreshes the status panel, resets the grid scroll
        /// position and registers this scene as the current back-key handler.
        /// </summary>
        public override void EnteringScene()
        {
            ShowInnerSceneRoot();

            SetPanelsEnabled(true);
            SetAlpha(0.01f);

            characterStatusController.UpdateCharacterStatus();

            charactersGrid.ResetPosition();

            HistoryManager.PushBackableElem(this);
        }

        public override void EnteredScene()
        {
            base.EnteredScene();
            // Asks the tutorial director to try advancing on the trait-inheritance start trigger.
            Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger._5002_START_CHARACTER_TRAIT_INHERITANCE, null);
        }

        public override void ExittedScene()
        {
            // Pops only when this scene is on top, so exiting never removes another element's
            // back-key entry.
            if (1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == this)
            {
                HistoryManager.PopBackableElem();
            }

            // A NullReferenceException while hiding is swallowed, so the exit step still returns
            // normally.
            try
            {
                HideInnerSceneRoot();
                SetPanelsEnabled(false);
            }
            catch (NullReferenceException)
            {
                //ignore
            }
        }

        #endregion

        public void OnBackButtonTapped()
        {
            BackButtonTapped();
        }

        public void OnSelectButtonTapped()
        {
            SelectButtonTapped();
        }

        /// <summary>
        /// Adds the sort dialog under the parent UIRoot and opens it with the current key and
        /// order. A chosen key is applied through SetSortType, and a null key leaves the sort as it
        /// is. order.Value is read whenever sortType has a value, so the dialog must supply both
        /// together.
        /// </summary>
        public void OnSortOrderButtonClicked()
        {
            var dialog = NGUITools.AddChild(GetComponentInParent<UIRoot>().gameObject,
                sortTypeDialogPrefab);
            var sortTypeDialogController =
                    dialog.GetComponent<UserCharacterSortTypeDialogController>();

            sortTypeDialogController.SortTypeSelected += delegate(SortType? sortType, Order? order)
            {
                if (sortType.HasValue)
                {
                    SetSortType(sortType.Value, order.Value);
                }
            };

            sortTypeDialogController.Open(currentSortType, currentOrder);
        }

        /// <summary>
        /// Removes each ID from both the map and the list, then refreshes the grid once after all
        /// removals. The indexer throws KeyNotFoundException for an ID that is not listed,
        /// including one passed twice.
        /// </summary>
        public void RemoveUserCharactersFromList(IList<uint> userCharacterIDs)
        {
            foreach (var id in userCharacterIDs)
            {
                ListedBaseCharacter listedUserCharacter = listedUserCharacterMap[id];
                listedUserCharacterMap.Remove(id);
                listedUserCharacters.Remove(listedUserCharacter);
            }

            charactersGrid.UpdateContentsImmediately();
        }

        /// <summary>
        /// Converts an instance ID into its model; an unlisted ID throws instead of clearing the
        /// selection.
        /// </summary>
        public void SelectCharacter(uint characterID, float animationDelay = 0)
        {
            if (!listedUserCharacterMap.ContainsKey(characterID))
            {
                throw new Exception(string.Format("UserCharacter id: {0} was not found!", characterID));
            }

            UserCharacterModel userCharacter = listedUserCharacterMap[characterID].Character;

            SelectCharacter(userCharacter, animationDelay);
        }

        public IUserCharacter UserCharacter { get; private set; }

        /// <summary>
        /// Clears the highlight of the previous selection unless it is disposed, then highlights
        /// the new one. For a non-null character, it enables the long-tap icon, plays the select
        /// sound, animates and fills the status panel, and sets the character as the facade's base.
        /// For null, it disables the icon and empties the status view. A non-null character must be
        /// in listedUserCharacterMap, or the lookup throws.
        /// </summary>
        public void SelectCharacter(IUserCharacter userCharacter, float animationDelay = 0)
        {
            if (UserCharacter != null && UserCharacter.IsDisposed == false)
            {
                var listedUserCharacter =
                        listedUserCharacterMap[UserCharacter.InstanceID];
                listedUserCharacter.IsSelected = false;
            }

            UserCharacter = userCharacter;
            if (UserCharacter != null)
            {
                var listedUserCharacter =
                        listedUserCharacterMap[UserCharacter.InstanceID];
                listedUserCharacter.IsSelected = true;
            }

            if (userCharacter != null)
            {
                characterStatusController.IsLongTapIconEnabled = true;

                Singleton<DeALAudio>.Instance.Play("CommonUISE", "Select_Normal");

                characterStatusController.BeingDisplayedAnimationDelay = animationDelay;
                characterStatusController.OnBeingDisplayed();

                characterStatusController.CharacterStatusViewModel =
                    new UserCharacterStatusViewBuilder().BuildByUserCharacter(userCharacter);
                traitInheritanceFacade.SetBaseCharacter(UserCharacter.InstanceID);
            }
            else
            {
                characterStatusController.IsLongTapIconEnabled = false;
                characterStatusController.CharacterStatusViewModel = null;
            }
        }

        /// <summary>
        /// Selects the entry at index 0 of listedUserCharacters; an empty list clears the selection
        /// instead.
        /// </summary>
        public void SelectFirstCharacter(float animationDelay = 0)
        {
            if (0 < listedUserCharacters.Count)
            {
                SelectCharacter(((ListedBaseCharacter)listedUserCharacters[0]).Character, animationDelay);
            }
            else
            {
                SelectCharacter(null, animationDelay);
            }
        }

        /// <summary>
        /// With no candidates, it covers the status panel, shows the no-candidate sprite and
        /// disables the sort and evolution buttons and the trait blinking. Otherwise it reverses
        /// each of these.
        /// </summary>
        public void UpdateCharacterListAvailability()
        {
            if (listedUserCharacters.Count == 0)
            {
                NGUITools.SetActive(characterStatusCover.gameObject, true);
                NGUITools.SetActive(noCandidateSprite.gameObject, true);

                sortButton.isEnabled = false;
                evolutionButton.isEnabled = false;
                characterStatusController.SetTraitBlinkEnabled(false);
            }
            else
            {
                NGUITools.SetActive(characterStatusCover.gameObject, false);
                NGUITools.SetActive(noCandidateSprite.gameObject, false);

                sortButton.isEnabled = true;
                evolutionButton.isEnabled = true;
                characterStatusController.SetTraitBlinkEnabled(true);
            }
        }

        /// <summary>
        /// Rebuilds each entry's trait model before redrawing it, so the views reflect traits
        /// changed by an inheritance.
        /// </summary>
        public void UpdateListCharacterView()
        {
            foreach (ListedBaseCharacter listedBaseCharacter in listedUserCharacterMap.Values)
            {
                listedBaseCharacter.Character.UpdateTraitModel();
                listedBaseCharacter.OnUpdateView();
            }
        }

        #region IBackKeyAcceptable メンバ

        /// <summary>
        /// The hardware back key is handled the same way as the on-screen back button.
        /// </summary>
        public void Back()
        {
            OnBackButtonTapped();
        }

        #endregion

        public bool IsAbleToTransitToInheritedTraitSelectScene()
        {
            return isAbleToTransitToInheritedTraitSlotSelectScene;
        }

        public void OnAbleToTransitToInheritedTraitSlotSelectScene()
        {
            isAbleToTransitToInheritedTraitSlotSelectScene = true;
        }


        #region privates

        private void OnDragFinished()
        {
            UnloadUnusedResources();
        }

        /// <summary>
        /// 表示されてないキャラクターのキャッシュリソースを解放する
        /// </summary>
        private void UnloadUnusedResources()
        {
            // Gathers the CharacterID of each entry the grid is currently showing.
            IList<uint> allCharacterIDs = new List<uint>();
            foreach (ListedBaseCharacter listedBaseCharacter in charactersGrid.ShownContents)
            {
                allCharacterIDs.Add(listedBaseCharacter.Character.CharacterID);
            }

            IList<string> displayingResourcePaths = new List<string>();
            foreach (uint id in allCharacterIDs)
            {
                // Each shown character keeps two paths, its thumbnail and its thumbnail mask.
                displayingResourcePaths.Add(Path.Character.Thumbnail(id));
                displayingResourcePaths.Add(Path.Character.ThumbnailMask(id));
            }

            IList<string> unloadTargetThumbnailResourcePaths = new List<string>();
            // Only cached paths that start with the character-thumbnail prefix and belong to no
            // shown character are collected; other cached resources are untouched. IndexOf is a
            // linear scan over the kept paths.
            foreach (string resourcePath in resourceCache.CachedResourceList)
            {
                if (displayingResourcePaths.IndexOf(resourcePath) < 0 &&
                    resourcePath.StartsWith("Textures/Character/Thumbnails"))
                {
                    unloadTargetThumbnailResourcePaths.Add(resourcePath);
                }
            }

            // Disposal happens after the scan, so CachedResourceList is not read while entries are
            // being disposed.
            foreach (string resourcePath in unloadTargetThumbnailResourcePaths)
            {
                Debug.Log(string.Format("unloading unused asset: {0}", resourcePath));
                Singleton<CachedResourceManager>.Instance.DisposeResource(resourcePath);
            }
        }

        /// <summary>
        /// Completion callback for any take; it ends the current wait in GetOpener or GetCloser.
        /// </summary>
        private void OnTransitionAnimationFinished(AnimatorData anim, AMTakeData take)
        {
            transitionAnimationFinished = true;
        }

        /// <summary>
        /// Fills the status view from the tapped entry, then SelectCharacter moves the highlight,
        /// builds the view again and updates the facade's base.
        /// </summary>
        private void CharacterTapped(ListUserCharacterController listCharacterController)
        {
            characterStatusController.CharacterStatusViewModel =
                new UserCharacterStatusViewBuilder().BuildByUserCharacter(
                    listCharacterController.UserCharacter);

            SelectCharacter(listCharacterController.UserCharacter);
        }

        /// <summary>
        /// A long tap asks the owner to show the detail of the tapped character, not of the
        /// selected one.
        /// </summary>
        private void CharacterLongTapped(ListUserCharacterController listCharacterController)
        {
            ShowingCharacterDetail(listCharacterController.UserCharacter);
        }

        /// <summary>
        /// Grays out and bounces the entry while it is pressed, and removes the gray-out on
        /// release.
        /// </summary>
        private void CharacterPress(ListUserCharacterController listCharacterController, bool isPressed)
        {
            if (isPressed)
            {
                listCharacterController.SetGrayOut(true);
                listCharacterController.Bounce();
            }
            else
            {
                listCharacterController.SetGrayOut(false);
            }
        }

        /// <summary>
        /// Subscribed to BeginSwipe but empty, so starting a swipe on an entry triggers nothing
        /// here.
        /// </summary>
        private void ChildCharacterBeginSwipe(ListUserCharacterController listCharacterController)
        {
        }

        /// <summary>
        /// Raises the detail event for the current selection rather than for the controller passed
        /// in.
        /// </summary>
        private void BaseCharacterLongTapped(BaseCharacterController baseCharacterController)
        {
            ShowingCharacterDetail(UserCharacter);
        }

        /// <summary>
        /// Does nothing while no characters are listed. It re-sorts only when the key or the order
        /// changed, but it always retargets the detail label on the timing controller and on every
        /// entry.
        /// </summary>
        private void SetSortType(SortType sortType, Order order)
        {
            if (listedUserCharacterMap == null || listedUserCharacterMap.Count == 0)
            {
                return;
            }

            if (currentSortType != sortType || currentOrder != order)
            {
                currentSortType = sortType;
                currentOrder = order;
                charactersGrid.Comparer = characterComparer.GetComparer(currentSortType, currentOrder);
                charactersGrid.Sort();
                characterComparer.LastComparer = charactersGrid.Comparer;
            }

            var property = ListedCharacterViewModelBase.GetPropertyForSortType(sortType);

            switchTimingCharacterController.DetailLabelTarget = property;

            if (listedUserCharacterMap != null)
            {
                foreach (ListedBaseCharacter listedBaseCharacter in listedUserCharacterMap.Values)
                {
                    listedBaseCharacter.SetDetailLabelTarget(property);
                }
            }
        }

        #endregion
    }
}
