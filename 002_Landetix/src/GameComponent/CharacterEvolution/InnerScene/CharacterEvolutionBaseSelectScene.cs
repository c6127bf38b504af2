/*
 * Drives the inner scene where the player picks a base character to evolve or limit-break.
 * GetInitializer must run first: it copies each favourite's support flag onto matching characters,
 * builds one ListedBaseCharacter per character, and keeps them both in a list (the grid's content)
 * and in a map keyed by InstanceID. GetOpener and GetCloser play transition takes chosen by the
 * neighbouring scene, and some of them wait on flags set from outside. Selection, sorting, add and
 * remove calls all work on that list and map, so the two must stay in step. Tap, long-tap and
 * press events from each listed entry come back through the private handlers.
 */
namespace Landetix.GameComponent.CharacterEvolution.InnerScene
{
    using TeldaRel;
    using TeldaRel.DeAL;
    using TeldaRel.Localize;
    using TeldaRel.Scene;
    using MateAnimatorExt;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent.Character;
    using Landetix.GameComponent.Character.Controller;
    using Landetix.GameComponent.CharacterReinforce.Controller;
    using Landetix.GameComponent.CharacterReinforce.InnerScene;
    using Landetix.GameComponent.Common;
    using Landetix.GameComponent.Common.Sound;
    using Landetix.GameComponent.Common.UI;
    using Landetix.GameComponent.Hud;
    using Landetix.GameComponent.Tutorial;
    using Landetix.Library.Resource;
    using Landetix.Model.Animation;
    using Landetix.Model.Character;
    using Landetix.Model.Character.Evolution;
    using Landetix.Model.Deck;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class CharacterEvolutionBaseSelectScene : InnerSceneBase, IBackKeyAcceptable
    {
        #region variables
        [SerializeField]
        private AnimatorData transitionAnimation;
        [SerializeField]
        private UIScrollableGrid charactersGrid;
        [SerializeField]
        private UIPanel charactersGridPanel;
        [SerializeField]
        private CharacterStatusController characterStatusController;
        [SerializeField]
        private UISprite characterStatusCover;
        [SerializeField]
        private UISprite noCandidateSprite;
        [SerializeField]
        private UIButton sortButton;
        [SerializeField]
        private UIButton evolutionButton;
        [SerializeField]
        private GameObject sortTypeDialogPrefab;
        [SerializeField]
        private ListDetailedUserCharacterController switchTimingCharacterController;
        [SerializeField]
        private UISwitchingLabel switchTimingLabel;
        [SerializeField]
        private UISwitchingSprite switchTimingSprite;
        [SerializeField]
        private UILabel evolutionButtonLabel;

        private IResourceCache resourceCache;
        private TimeLine timeLine;
        /// <summary>
        /// Grid content in display order. It holds the same entries as listedUserCharacterMap, and
        /// every add or remove must touch both.
        /// </summary>
        private List<IScrollableGridContent> listedUserCharacters;
        /// <summary>
        /// Keyed by UserCharacterModel.InstanceID, not CharacterID. Selection and removal look
        /// entries up here.
        /// </summary>
        private IDictionary<uint, ListedBaseCharacter> listedUserCharacterMap;
        private SortType currentSortType;
        private Order currentOrder;

        /// <summary>
        /// Extra delay added per attached grid entry in GetOpener. With 0.02 the entries start at
        /// 0, 0.02, 0.04 and so on.
        /// </summary>
        [SerializeField]
        private float charactersBeingDisplayedAnimationDelay = 0.02f;
        /// <summary>
        /// Delay passed to the status panel when GetOpener selects the first character.
        /// </summary>
        [SerializeField]
        private float firstCharacterBeingDisplayedAnimationDelay = 0.3f;

        private CharacterComparer<ListedBaseCharacter> characterComparer;

        /// <summary>
        /// Cleared by GetCloser before it plays the closing take, and set by
        /// OnTransitionAnimationFinished. GetCloser yields until it turns true.
        /// </summary>
        private bool transitionAnimationFinished;

        /// <summary>
        /// Reset to false when closing toward CharacterEvolutionScene. Set to true only by
        /// OnAbleToTransitToCharacterEvolutionScene.
        /// </summary>
        private bool isAbleToTransitToCharacterEvolutionScene = false;
        #endregion

        #region events
        /// <summary>
        /// Each event starts with an empty delegate, so the handlers can raise it without a null
        /// check.
        /// </summary>
        public event Action BackButtonTapped = delegate { };
        public event Action EvolutionButtonTapped = delegate { };
        public event Action<IUserCharacter> ShowingCharacterDetail = delegate { };
        /// <summary>
        /// GetOpener polls this each frame when returning from CharacterEvolutionScene, so it must
        /// be assigned before that transition or the call throws.
        /// </summary>
        public Func<bool> isAbleToTransitToCharacterBaseSelectScene;
        #endregion

        /// <summary>
        /// The current selection. It is null when the list is empty.
        /// </summary>
        public IUserCharacter UserCharacter { get; private set; }

        public IEnumerator GetInitializer(IResourceCache resourceCache, IList<UserCharacterModel> userCharacters, DecksModel decks, IDictionary<uint, bool> evolutionMap, TimeLine timeLine)
        {
            this.resourceCache = resourceCache;
            this.timeLine = timeLine;
            // Support flags are written onto entries found in this copy of the list. The copy is
            // looked up by InstanceID below.
            IList<UserCharacterModel> source = new List<UserCharacterModel>(userCharacters);
            foreach (UserCharacterModel model in userCharacters)
            {
                // Only characters with HasPupa are checked for favourite status. The first entry
                // with the same InstanceID gets the flag, and the search then stops.
                if ((model != null) && model.HasPupa)
                {
                    FavoriteCharacterDetectionModel favoriteCharacter = (FavoriteCharacterDetectionModel)decks.GetFavoriteCharacter(model);
                    if (favoriteCharacter != null)
                    {
                        IEnumerator<UserCharacterModel> sourceEnumerator = source.GetEnumerator();
                        while (sourceEnumerator.MoveNext())
                        {
                            UserCharacterModel sourceCharacter = sourceEnumerator.Current;
                            if (sourceCharacter == null)
                            {
                                continue;
                            }
                            if (sourceCharacter.InstanceID != model.InstanceID)
                            {
                                continue;
                            }
                            sourceCharacter.IsSupport = favoriteCharacter.IsSupport;
                            break;
                        }
                    }
                }
            }

            listedUserCharacters = new List<IScrollableGridContent>();
            listedUserCharacterMap = new Dictionary<uint, ListedBaseCharacter>();
            // Dictionary.Add throws on a repeated InstanceID, so the incoming list must not
            // contain the same instance twice.
            foreach (UserCharacterModel characterModel in userCharacters)
            {
                ListedBaseCharacter characterListView = new ListedBaseCharacter(resourceCache, characterModel, timeLine, switchTimingLabel.GetTimingInfo, switchTimingSprite.GetTimingInfo);
                characterListView.Tapped += new Action<ListUserCharacterController>(CharacterTapped);
                characterListView.LongTapped += new Action<ListUserCharacterController>(CharacterLongTapped);
                characterListView.Press += new Action<ListUserCharacterController, bool>(CharacterPress);
                characterListView.BeginSwipe += new Action<ListUserCharacterController>(ChildCharacterBeginSwipe);
                listedUserCharacters.Add(characterListView);
                listedUserCharacterMap.Add(characterModel.InstanceID, characterListView);
            }

            characterComparer = new CharacterComparer<ListedBaseCharacter>();

            // Pooled grid controllers must exist before GetOpener walks the entries and checks
            // IsAttached.
            yield return this.StartCoroutine(this.charactersGrid.CreatePoolObjectControllers());
        }

        public override IEnumerator GetOpener(IInnerScene formerScene)
        {
            // A null former scene means a fresh open: play the plain opening take and select the
            // first character. Returning from the evolution or effect scene keeps the previous
            // selection.
            if (formerScene == null)
            {
                this.transitionAnimation.Stop();
                this.transitionAnimation.PlayAtTime(TransitionAnimationTake.Opening.ToString(), 0f, false);

                this.SelectFirstCharacter(this.firstCharacterBeingDisplayedAnimationDelay);
            }
            else if (formerScene is CharacterEvolutionScene)
            {
                // Blocks the opener, one frame at a time, until the owner reports the evolution
                // scene is ready to hand back.
                while (!this.isAbleToTransitToCharacterBaseSelectScene())
                {
                    yield return null;
                }

                this.transitionAnimation.Stop();
                this.transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForEvolutionScene.ToString(), 0f, false);
            }
            else if (formerScene is CharacterEvolutionEffectScene)
            {
                this.transitionAnimation.Stop();
                this.transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForEvolutionEffectScene.ToString(), 0f, false);
            }
            else
            {
                this.SelectFirstCharacter(this.firstCharacterBeingDisplayedAnimationDelay);
            }

            /* To recreate character view again */
            NGUITools.SetActive(this.charactersGridPanel.cachedGameObject, false);
            NGUITools.SetActive(this.charactersGridPanel.cachedGameObject, true);

            HudManager.ShowFooter(HudMode.CharacterEvolution, false);

            // Only entries currently attached to a pooled grid view are animated. Each one starts
            // charactersBeingDisplayedAnimationDelay later than the one before.
            float animationDelay = 0;
            foreach (IScrollableGridContent content in listedUserCharacters)
            {
                ListedBaseCharacter listedBaseCharacter = content as ListedBaseCharacter;
                if (listedBaseCharacter == null)
                {
                    continue;
                }

                if (listedBaseCharacter.IsAttached)
                {
                    listedBaseCharacter.beingDisplayedAnimationDelay = animationDelay;
                    listedBaseCharacter.OnBeingDisplayed();
                    animationDelay += this.charactersBeingDisplayedAnimationDelay;
                }
            }
            yield break;
        }

        public override IEnumerator GetCloser(IInnerScene nextScene)
        {
            if (nextScene is CharacterEvolutionScene)
            {
                // Both flags are reset before the closing take starts, so a value left over from
                // an earlier transition cannot end the wait early.
                this.isAbleToTransitToCharacterEvolutionScene = false;
                this.transitionAnimationFinished = false;
                this.transitionAnimation.Stop();
                this.transitionAnimation.PlayAtTime(TransitionAnimationTake.ClosingForEvolutionScene.ToString(), 0f, false);
                // Without the OnTransitionAnimationFinished callback this closer keeps yielding
                // and never completes.
                while (!this.transitionAnimationFinished)
                {
                    yield return null;
                }
            }
            yield break;
        }

        public override void EnteringScene()
        {
            this.ShowInnerSceneRoot();
            this.SetPanelsEnabled(true);
            this.SetAlpha(0.01f);
            this.characterStatusController.UpdateCharacterStatus();

            // Registers this scene for back-key handling. ExittedScene removes it only if it is
            // still on top of the stack.
            TeldaRel.Scene.HistoryManager.PushBackableElem(this);
        }

        public override void EnteredScene()
        {
            base.EnteredScene();
            Singleton<TutorialDirector>.Instance.TryProgress(TutorialProcess.TutorialFlowTrigger.OpenCharacterEvolutionBaseSelectView);
        }

        public override void ExittedScene()
        {
            if (1 <= HistoryManager.BackableElemStack.Count &&
                ReferenceEquals(HistoryManager.PeekBackableElem(), this))
            {
                HistoryManager.PopBackableElem();
            }

            // A NullReferenceException while hiding is swallowed, so the exit still finishes.
            try
            {
                this.HideInnerSceneRoot();
                this.SetPanelsEnabled(false);
            }
            catch (NullReferenceException)
            {
            }
        }

        /* Called from each scene button */
        public void OnBackButtonTapped()
        {
            this.BackButtonTapped();
        }

        public void OnEvolutionButtonTapped()
        {
            this.EvolutionButtonTapped();
        }

        /// <summary>
        /// Opens the sort dialog under the UIRoot with the current sort as its default. A null sort
        /// type in the callback means no change was picked. When a sort type is given, the order is
        /// expected to have a value too.
        /// </summary>
        public void OnSortOrderButtonClicked()
        {
            GameObject child = NGUITools.AddChild(this.GetComponentInParent<UIRoot>().gameObject, this.sortTypeDialogPrefab);
            UserCharacterSortTypeDialogController sortTypeDialog = child.GetComponent<UserCharacterSortTypeDialogController>();
            sortTypeDialog.SortTypeSelected += delegate(SortType? sortType, Order? order)
            {
                if (sortType.HasValue)
                {
                    this.SetSortType(sortType.Value, order.Value);
                }
            };
            sortTypeDialog.Open(this.currentSortType, this.currentOrder);
        }

        /// <summary>
        /// Each ID must be a key in the map, or the indexer throws KeyNotFoundException. The grid
        /// refreshes once, after all removals.
        /// </summary>
        public void RemoveUserCharactersFromList(IList<uint> userCharacterIDs)
        {
            foreach (uint userCharacterID in userCharacterIDs)
            {
                ListedBaseCharacter characterToDelete = this.listedUserCharacterMap[userCharacterID];
                this.listedUserCharacterMap.Remove(userCharacterID);
                this.listedUserCharacters.Remove(characterToDelete);
            }
            this.charactersGrid.UpdateContentsImmediately();
        }

        public void AddUserCharacterToList(UserCharacterModel userCharacter)
        {
            // Characters with no evolution set are ignored here. The indexer replaces any map
            // entry with the same InstanceID instead of throwing.
            if (EvolutionFacade.HasAnyEvolutionSet(userCharacter.CharacterID))
            {
                ListedBaseCharacter characterListView = new ListedBaseCharacter(this.resourceCache, userCharacter, this.timeLine, this.switchTimingLabel.GetTimingInfo, this.switchTimingSprite.GetTimingInfo);
                characterListView.Tapped += new Action<ListUserCharacterController>(this.CharacterTapped);
                characterListView.LongTapped += new Action<ListUserCharacterController>(this.CharacterLongTapped);
                characterListView.Press += new Action<ListUserCharacterController, bool>(this.CharacterPress);
                characterListView.BeginSwipe += new Action<ListUserCharacterController>(this.ChildCharacterBeginSwipe);

                this.listedUserCharacterMap[userCharacter.InstanceID] = characterListView;
                this.listedUserCharacters.Add(characterListView);
                this.charactersGrid.UpdateContentsImmediately();
            }
        }

        /// <summary>
        /// The argument is looked up as a map key, which is an InstanceID. An unknown key throws
        /// before any selection state changes.
        /// </summary>
        public void SelectCharacter(uint characterID, float animationDelay = 0f)
        {
            if (!this.listedUserCharacterMap.ContainsKey(characterID))
            {
                throw new Exception(string.Format("UserCharacter id: {0} was not found!", characterID));
            }

            UserCharacterModel characterModel = this.listedUserCharacterMap[characterID].Character;
            SelectCharacter(characterModel, animationDelay);
        }

        public void SelectCharacter(IUserCharacter userCharacter, float animationDelay = 0f)
        {
            // The old entry is unhighlighted only if its model is not disposed and it is still in
            // the map. Removed or disposed selections are skipped.
            if ((this.UserCharacter != null) &&
                !this.UserCharacter.IsDisposed)
            {
                ListedBaseCharacter characterListView = null;
                if (this.listedUserCharacterMap.TryGetValue(this.UserCharacter.InstanceID, out characterListView))
                {
                    characterListView.IsSelected = false;
                }
            }

            this.UserCharacter = userCharacter;
            if (this.UserCharacter != null)
            {
                // A non-null character must already be in the map, or this indexer throws after
                // UserCharacter has been replaced.
                this.listedUserCharacterMap[this.UserCharacter.InstanceID].IsSelected = true;
            }

            if (userCharacter != null)
            {
                this.characterStatusController.IsLongTapIconEnabled = true;
                Singleton<DeALAudio>.Instance.Play("CommonUISE", "Select_Normal", null);
                characterStatusController.BeingDisplayedAnimationDelay = animationDelay;
                characterStatusController.IsDisplayMaturityEnabled = false;
                characterStatusController.OnBeingDisplayed();
                characterStatusController.CharacterStatusViewModel = new UserCharacterStatusViewBuilder().BuildByUserCharacter(userCharacter, BaseCharacterCharacterTypeViewType.Simple);
                // The button shows limit-break text only when the character has no evolution set
                // and IsLimitBreakable is true. All other cases, including no selection, show the
                // evolution text.
                if (!EvolutionFacade.HasAnyEvolutionSet(userCharacter.CharacterID) && userCharacter.IsLimitBreakable)
                {
                    this.evolutionButtonLabel.text = Text.Get("character_reinforce.ui.confirm_limit_break_in_select");
                }
                else
                {
                    this.evolutionButtonLabel.text = Text.Get("character_reinforce.ui.confirm_evolution_in_select");
                }
            }
            else
            {
                this.characterStatusController.IsLongTapIconEnabled = false;
                this.characterStatusController.CharacterStatusViewModel = null;
                this.evolutionButtonLabel.text = Text.Get("character_reinforce.ui.confirm_evolution_in_select");
            }
        }

        /// <summary>
        /// Picks entry 0 in the current sort order, or clears the selection when the list is empty.
        /// </summary>
        public void SelectFirstCharacter(float animationDelay = 0f)
        {
            if (1 <= this.listedUserCharacters.Count)
            {
                SelectCharacter(((ListedBaseCharacter)this.listedUserCharacters[0]).Character, animationDelay);
            }
            else
            {
                SelectCharacter((UserCharacterModel)null, animationDelay);
            }
        }

        /// <summary>
        /// An empty list covers the status panel, shows the no-candidate sprite, and disables
        /// sorting and the evolution button. A non-empty list reverses all of these.
        /// </summary>
        public void UpdateCharacterListAvailability()
        {
            if (this.listedUserCharacters.Count == 0)
            {
                NGUITools.SetActive(this.characterStatusCover.gameObject, true);
                NGUITools.SetActive(this.noCandidateSprite.gameObject, true);
                this.sortButton.isEnabled = false;
                this.evolutionButton.isEnabled = false;
                this.characterStatusController.SetTraitBlinkEnabled(false);
            }
            else
            {
                NGUITools.SetActive(this.characterStatusCover.gameObject, false);
                NGUITools.SetActive(this.noCandidateSprite.gameObject, false);
                this.sortButton.isEnabled = true;
                this.evolutionButton.isEnabled = true;
                this.characterStatusController.SetTraitBlinkEnabled(true);
            }
        }

        public void UpdateListCharacterView()
        {
            foreach (ListedBaseCharacter characterListView in this.listedUserCharacterMap.Values)
            {
                characterListView.OnUpdateView();
            }
        }

        public void Back()
        {
            OnBackButtonTapped();
        }

        private void OnDragFinished()
        {
            UnloadUnusedResources();
        }

        /// <summary>
        /// Frees cached character thumbnails that are not on screen. Three visible characters give
        /// six kept paths (a thumbnail and a mask for each). Every other cached key under
        /// "Textures/Character/Thumbnails" is disposed through CachedResourceManager.
        /// </summary>
        private void UnloadUnusedResources()
        {
            IList<uint> showingCharacterIDs = new List<uint>();
            // The cast assumes every shown grid entry is a ListedBaseCharacter. Kept paths are
            // built from CharacterID, not InstanceID.
            foreach (ListedBaseCharacter shownContent in this.charactersGrid.ShownContents)
            {
                showingCharacterIDs.Add(shownContent.Character.CharacterID);
            }
            IList<string> showingPhotoPaths = new List<string>();
            foreach (uint characterID in showingCharacterIDs)
            {
                showingPhotoPaths.Add(Landetix.Library.Resource.Path.Character.Thumbnail(characterID));
                showingPhotoPaths.Add(Landetix.Library.Resource.Path.Character.ThumbnailMask(characterID));
            }

            // Keys are collected first and disposed in a second loop, so the cache's list is not
            // changed while it is being read.
            IList<string> cachedThumbnailPhotoList = new List<string>();
            foreach (string cachedAssetKey in this.resourceCache.CachedResourceList)
            {
                if ((showingPhotoPaths.IndexOf(cachedAssetKey) < 0) &&
                    cachedAssetKey.StartsWith("Textures/Character/Thumbnails"))
                {
                    cachedThumbnailPhotoList.Add(cachedAssetKey);
                }
            }
            foreach (string thumbnailPath in cachedThumbnailPhotoList)
            {
                global::Debug.Log(string.Format("unloading unused asset: {0}", thumbnailPath));
                Singleton<CachedResourceManager>.Instance.DisposeResource(thumbnailPath);
            }
        }

        private void OnTransitionAnimationFinished(AnimatorData anim, AMTakeData take)
        {
            this.transitionAnimationFinished = true;
        }

        private void CharacterTapped(ListUserCharacterController listCharacterController)
        {
            this.characterStatusController.CharacterStatusViewModel = new UserCharacterStatusViewBuilder().BuildByUserCharacter(listCharacterController.UserCharacter, BaseCharacterCharacterTypeViewType.Simple);
            SelectCharacter(listCharacterController.UserCharacter, 0f);
        }

        private void CharacterLongTapped(ListUserCharacterController listCharacterController)
        {
            this.ShowingCharacterDetail(listCharacterController.UserCharacter);
        }

        /// <summary>
        /// While pressed, the entry is greyed out and bounces. Releasing removes the grey-out.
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

        private void ChildCharacterBeginSwipe(ListUserCharacterController listCharacterController)
        {
        }

        private void BaseCharacterLongTapped(BaseCharacterController baseCharacterController)
        {
            this.ShowingCharacterDetail(this.UserCharacter);
        }

        /// <summary>
        /// Each member name, via ToString, is the take name looked up on transitionAnimation.
        /// Renaming a member changes which take is played.
        /// </summary>
        private enum TransitionAnimationTake
        {
            Opening,
            OpeningForEvolutionScene,
            OpeningForEvolutionEffectScene,
            ClosingForEvolutionScene,
        }

        private void SetSortType(SortType sortType, Order order)
        {
            // Nothing to sort, so the current sort type and order are left unchanged.
            if ((this.listedUserCharacterMap == null) ||
                (this.listedUserCharacterMap.Count == 0))
            {
                return;
            }

            // The grid is re-sorted only when the sort type or order actually changed. The detail
            // label below is updated in every case.
            if ((this.currentSortType != sortType) ||
                (this.currentOrder != order))
            {
                this.currentSortType = sortType;
                this.currentOrder = order;
                this.charactersGrid.Comparer = this.characterComparer.GetComparer(this.currentSortType, this.currentOrder);
                this.charactersGrid.Sort();
                // The comparer just applied is stored as LastComparer on characterComparer.
                this.characterComparer.LastComparer = this.charactersGrid.Comparer;
            }

            // The detail label on every entry and on the switch-timing controller follows the
            // property that matches the sort type.
            UserCharacterModel.Properties sortProperty = ListedCharacterViewModelBase.GetPropertyForSortType(sortType);
            this.switchTimingCharacterController.DetailLabelTarget = sortProperty;
            if (this.listedUserCharacterMap != null)
            {
                foreach (ListedBaseCharacter characterListView in this.listedUserCharacterMap.Values)
                {
                    characterListView.SetDetailLabelTarget(sortProperty);
                }
            }
        }

        /// <summary>
        /// Read by the owning flow; cleared by GetCloser and set by
        /// OnAbleToTransitToCharacterEvolutionScene.
        /// </summary>
        public bool IsAbleToTransitToCharacterEvolutionScene()
        {
            return isAbleToTransitToCharacterEvolutionScene;
        }

        public void OnAbleToTransitToCharacterEvolutionScene()
        {
            isAbleToTransitToCharacterEvolutionScene = true;
        }
    }
}
