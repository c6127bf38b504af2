/*
 * Runs the inner scene where the player picks the base character to enhance from a sortable,
 * scrollable grid and sees that character's status. GetInitializer builds one list tile per user
 * character, keeping a list for grid order and a map by InstanceID for lookup, then applies the
 * saved sort. The opener and closer play the transition take that matches the neighbouring scene,
 * and the closer raises a flag that the enhance scene can poll through
 * IsAbleToTransitToCharacterEnhanceScene. Taps, long taps and presses from tiles flow into
 * SelectCharacter, which updates the enhancement facade, the status panel and the enhance buttons,
 * while button taps are forwarded to subscribers as events.
 */
using TeldaRel;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.Dao;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterReinforce.Controller;
using Landetix.GameComponent.CharacterReinforce.InnerScene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.CharacterEnhancement;
using Landetix.GameComponent.CharacterEnhancement.Controller;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Tutorial;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Character.Enhancement;
using Landetix.Model.Deck;
using MateAnimatorExt;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.CharacterEnhancement.InnerScene
{
    public class CharacterEnhanceBaseSelectScene : InnerSceneBase, IBackKeyAcceptable
    {
        [SerializeField] private AnimatorData transitionAnimation;
        [SerializeField] private UIScrollableGrid charactersGrid;
        [SerializeField] private UIPanel charactersGridPanel;
        [SerializeField] private CharacterStatusController characterStatusController;
        [SerializeField] private UISprite characterStatusCover;
        [SerializeField] private UIButton enhanceButton;
        [SerializeField] private UIButton characterTypeChangableEnhanceButton;
        [SerializeField] private UIButton characterTypeChangeButton;
        [SerializeField] private UISprite noCandidateSprite;
        [SerializeField] private UIButton sortButton;
        [SerializeField] private GameObject sortTypeDialogPrefab;
        [SerializeField] private ListDetailedUserCharacterController switchTimingCharacterController;
        [SerializeField] private UISwitchingLabel switchTimingLabel;
        [SerializeField] private UISwitchingSprite switchTimingSprite;
        [SerializeField] private float charactersBeingDisplayedAnimationDelay = 0.02f;
        [SerializeField] private float firstCharacterBeingDisplayedAnimationDelay = 0.3f;
        [SerializeField] private UILabel characterNumLabel;
        [SerializeField] private EnhancementButtonController enhanceButtonController;

        /// <summary>
        /// Kept from GetInitializer so tiles created later in AddUserCharacterToList use the same
        /// cache, and so UnloadUnusedResources can scan what it holds.
        /// </summary>
        private IResourceCache resourceCache;
        private TimeLine timeLine;
        /// <summary>
        /// Grid contents in display order; listedUserCharacterMap indexes the same tiles by
        /// InstanceID, and every add or remove updates both together.
        /// </summary>
        private List<IScrollableGridContent> listedUserCharacters;
        private IDictionary<uint, ListedBaseCharacter> listedUserCharacterMap;
        /// <summary>
        /// Start at the enum defaults and are changed only inside SetSortType, which compares
        /// against them to decide whether the grid must be re-sorted.
        /// </summary>
        private SortType currentSortType;
        private Order currentOrder;
        private CharacterComparer<ListedBaseCharacter> characterComparer;
        private UserModel userModel;
        private EnhancementFacade enhancementFacade;
        /// <summary>
        /// Cleared by GetCloser before the closing take starts and set by
        /// OnTransitionAnimationFinished, so GetCloser waits exactly one play of that take.
        /// </summary>
        private bool transitionAnimationFinished;
        private bool isAbleToTransitToCharacterEnhanceScene;

        private enum TransitionAnimationTake
        {
            Opening,
            OpeningForEnhancement,
            OpeningForEnhancementEffect,
            ClosingForEnhancement,
        }

        /// <summary>
        /// Each event starts with an empty handler, so raising it never needs a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action BackButtonTapped = () => { };
        public event Action EnhanceButtonTapped = () => { };
        public event Action EvolutionButtonTapped = () => { };
        public event Action AccessoryButtonTapped = () => { };
        public event Action<IUserCharacter, bool> ShowingCharacterDetail = (a, b) => { };
        public event Action<IUserCharacter> ShowingCharacterTypeConfirmDialog = (a) => { };
        public event Action<IUserCharacter> ShowingCharacterTypeChangeDialog = (a) => { };
        /// <summary>
        /// Plain delegate with no default: it must be assigned before GetOpener runs after
        /// CharacterEnhanceScene, since it is invoked without a null check.
        /// </summary>
        public Func<bool> isAbleToTransitToCharacterBaseSelectScene;
        public IUserCharacter UserCharacter { get; private set; }

        /// <summary>
        /// Expects userCharacters to hold at least one entry, because the first element's
        /// CharacterID is read when attaching the grid's character prefab.
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache, EnhancementFacade enhancementFacade,
                            IList<UserCharacterModel> userCharacters,
                            DecksModel decks, IDictionary<uint, bool> evolutionMap, TimeLine timeLine)
        {
            this.resourceCache = resourceCache;
            this.enhancementFacade = enhancementFacade;
            this.timeLine = timeLine;
            FavoriteCharacterDetectionModel favoriteCharacterDetectionModel = new FavoriteCharacterDetectionModel();
            listedUserCharacters = new List<IScrollableGridContent>();
            listedUserCharacterMap = new Dictionary<uint, ListedBaseCharacter>();
            foreach (UserCharacterModel userCharacter in userCharacters)
            {
                ListedBaseCharacter listedBaseCharacter = new ListedBaseCharacter(resourceCache, userCharacter, timeLine, switchTimingLabel.GetTimingInfo, switchTimingSprite.GetTimingInfo);
                listedBaseCharacter.Tapped += CharacterTapped;
                listedBaseCharacter.LongTapped += CharacterLongTapped;
                listedBaseCharacter.Press += CharacterPress;
                listedBaseCharacter.BeginSwipe += ChildCharacterBeginSwipe;
                // A repeated InstanceID overwrites the map entry while the list keeps both tiles.
                listedUserCharacterMap[userCharacter.InstanceID] = listedBaseCharacter;
                listedUserCharacters.Add(listedBaseCharacter);
            }
            UIReference.AttachCharacter(charactersGrid.gameObject, userCharacters[0].CharacterID);
            // A frame is yielded after each attach call, so the grid's ContentPrefab is assigned
            // only after both calls have had a frame to finish.
            yield return null;
            UIReference.AttachCharacter(charactersGrid.gameObject, userCharacters[0].CharacterID, true);
            yield return null;
            charactersGrid.ContentPrefab = UIReference.CharacterBase;
            charactersGrid.Contents = (listedUserCharacters);
            charactersGrid.UpdateContentsImmediately();

            userModel = ModelFacade.Get<UserModel>();
            // The saved sort type and order are stored as bytes on the user model and cast back
            // here; SetSortType writes them the same way.
            SortType sortType = (SortType)userModel.SortTypeCharacterEnhancementTarget;
            Order order = (Order)userModel.SortOrderCharacterEnhancementTarget;
            characterComparer = new CharacterComparer<ListedBaseCharacter>(timeLine.CurrentServerTime, favoriteCharacterDetectionModel);
            charactersGrid.Comparer = characterComparer.GetComparer(sortType, order);
            // The grid is sorted here directly because SetSortType re-sorts only when the
            // requested type or order differs from the current fields, which still hold their enum
            // defaults at this point.
            charactersGrid.Sort();
            characterComparer.LastComparer = charactersGrid.Comparer;
            // Besides recording the type and order, this persists them and points every tile's
            // detail label at the property matching the sort type.
            SetSortType(sortType, order);
            charactersGrid.IsEditMode = true;
        }

        public override IEnumerator GetOpener(IInnerScene formerScene)
        {
            // A null former scene means this is the first open, so the plain opening take is
            // played and the first selectable character is chosen.
            if (formerScene == null)
            {
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.Opening.ToString(), 0, false);
                SelectFirstCharacter(firstCharacterBeingDisplayedAnimationDelay);
            }
            else if (formerScene is CharacterEnhanceScene)
            {
                // Waits frame by frame until the owner reports that the enhance scene has finished
                // closing, so both scenes' transition takes do not overlap.
                while (!isAbleToTransitToCharacterBaseSelectScene())
                {
                    yield return null;
                }
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForEnhancement.ToString(), 0, false);
            }
            else if (formerScene is CharacterEnhanceEffectScene)
            {
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForEnhancementEffect.ToString(), 0, false);
                // Returning from the effect scene reselects the character that was already the
                // base, refreshing its status with the opening delay instead of jumping to the
                // first tile.
                SelectCharacter(UserCharacter, firstCharacterBeingDisplayedAnimationDelay);
            }
            else
            {
                SelectFirstCharacter(firstCharacterBeingDisplayedAnimationDelay);
            }
            UpdateListCharacterView();
            // The grid panel's GameObject is turned off and straight back on.
            NGUITools.SetActive(charactersGridPanel.cachedGameObject, false);
            NGUITools.SetActive(charactersGridPanel.cachedGameObject, true);
            HudManager.ShowFooter(HudMode.CharacterEnhancement, false);
            // Staggers each tile's appear animation: with the default step of 0.02, the first
            // attached tile starts at 0, the second at 0.02 and the third at 0.04. Tiles that are
            // not attached are skipped and do not advance the delay.
            float delay = 0;
            foreach (IScrollableGridContent content in listedUserCharacters)
            {
                ListedBaseCharacter listedBaseCharacter = content as ListedBaseCharacter;
                if (listedBaseCharacter != null && listedBaseCharacter.IsAttached)
                {
                    listedBaseCharacter.beingDisplayedAnimationDelay = delay;
                    listedBaseCharacter.OnBeingDisplayed();
                    delay += charactersBeingDisplayedAnimationDelay;
                }
            }
        }

        public override IEnumerator GetCloser(IInnerScene nextScene)
        {
            // Only a move to CharacterEnhanceScene plays a closing take; any other next scene
            // closes at once without touching the transition flags.
            if (nextScene is CharacterEnhanceScene)
            {
                isAbleToTransitToCharacterEnhanceScene = false;
                transitionAnimationFinished = false;
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.ClosingForEnhancement.ToString(), 0, false);
                while (!transitionAnimationFinished)
                {
                    yield return null;
                }
                // Set only after the closing take has finished; the enhance scene reads it through
                // IsAbleToTransitToCharacterEnhanceScene.
                isAbleToTransitToCharacterEnhanceScene = true;
            }
        }

        public override void EnteringScene()
        {
            ShowInnerSceneRoot();
            SetPanelsEnabled(true);
            SetAlpha(0.01f);
            UpdateChangeCharacterTypeButtons();
            characterStatusController.UpdateCharacterStatus();
            // Registers this scene on the back-key history so that Back is called on it;
            // ExittedScene removes it again.
            HistoryManager.PushBackableElem(this);
        }

        public override void EnteredScene()
        {
            base.EnteredScene();
            Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.ChooseSide);
        }

        public override void ExittedScene()
        {
            // The scene is popped only when it is the top element, so an element pushed above it
            // later is left in place.
            int count = HistoryManager.BackableElemStack.Count;

            if (1 <= count)
            {
                IBackKeyAcceptable topElement = HistoryManager.PeekBackableElem();
                if ((object)topElement == (object)this)
                    HistoryManager.PopBackableElem();
            }

            try
            {
                HideInnerSceneRoot();
                SetPanelsEnabled(false);
            }
            catch (NullReferenceException)
            {
            }
        }

        public void OnBackButtonTapped()
        {
            // Back() routes here too, so the hardware back key and the on-screen button raise the
            // same BackButtonTapped event.
            BackButtonTapped();
        }

        public void OnEnhanceButtonTapped()
        {
            EnhanceButtonTapped();
        }

        public void OnEvolutionButtonTapped()
        {
            EvolutionButtonTapped();
        }

        public void OnAccessoryButtonTapped()
        {
            AccessoryButtonTapped();
        }

        public void OnCharacterTypeChangeButtonTapped()
        {
            // Passes the current base character, which may be null if nothing selectable was
            // found.
            ShowingCharacterTypeChangeDialog(UserCharacter);
        }

        public void OnSortOrderButtonClicked()
        {
            GameObject sortTypeDialog = NGUITools.AddChild(GetComponentInParent<UIRoot>().gameObject, sortTypeDialogPrefab);
            UserCharacterSortTypeDialogController sortTypeDialogController = sortTypeDialog.GetComponent<UserCharacterSortTypeDialogController>();
            // A null sort type from the dialog leaves the current sort untouched; otherwise both
            // nullable values are cast and applied.
            sortTypeDialogController.SortTypeSelected += (sortType, order) =>
            {
                if (sortType != null)
                {
                    SetSortType((SortType)sortType, (Order)order);
                }
            };
            sortTypeDialogController.Open(currentSortType, currentOrder);
        }

        /// <summary>
        /// Every ID must be in the map, since the dictionary indexer throws KeyNotFoundException
        /// for an unknown key. The grid is refreshed once after all removals rather than once per
        /// ID.
        /// </summary>
        public void RemoveUserCharactersFromList(IList<uint> userCharacterIDs)
        {
            foreach (uint userCharacterID in userCharacterIDs)
            {
                ListedBaseCharacter listedBaseCharacter = listedUserCharacterMap[userCharacterID];
                listedUserCharacterMap.Remove(userCharacterID);
                listedUserCharacters.Remove(listedBaseCharacter);
            }
            charactersGrid.UpdateContentsImmediately();
        }

        /// <summary>
        /// Builds and wires the tile exactly as GetInitializer does, then refreshes the grid right
        /// away; the new tile goes to the end of the list and is not re-sorted here.
        /// </summary>
        public void AddUserCharacterToList(UserCharacterModel userCharacter)
        {
            ListedBaseCharacter listedBaseCharacter = new ListedBaseCharacter(resourceCache, userCharacter, timeLine, switchTimingLabel.GetTimingInfo, switchTimingSprite.GetTimingInfo);
            listedBaseCharacter.Tapped += CharacterTapped;
            listedBaseCharacter.LongTapped += CharacterLongTapped;
            listedBaseCharacter.Press += CharacterPress;
            listedBaseCharacter.BeginSwipe += ChildCharacterBeginSwipe;
            listedUserCharacterMap[userCharacter.InstanceID] = listedBaseCharacter;
            listedUserCharacters.Add(listedBaseCharacter);
            charactersGrid.UpdateContentsImmediately();
        }

        /// <summary>
        /// Passing null clears the selection: the previous tile is deselected, the status panel and
        /// facade are left as they were, and only the buttons are refreshed. The select sound plays
        /// on every call, null included.
        /// </summary>
        public void SelectCharacter(IUserCharacter userCharacter, float animationDelay = 0.0f)
        {
            characterStatusController.IsLongTapIconEnabled = true;
            Singleton<DeALAudio>.Instance.Play("CommonUISE", "Select_Normal");
            if (UserCharacter != null)
            {
                // The previous character is looked up by InstanceID, so it has to still be in the
                // map when the selection changes.
                listedUserCharacterMap[UserCharacter.InstanceID].IsSelected = false;
            }
            UserCharacter = userCharacter;
            if (UserCharacter != null)
            {
                // The facade is told first, so CanMatureMore and IsCharacterTypeChangable reflect
                // the new base when the enhance and type-change buttons are updated below.
                enhancementFacade.SetBaseCharacter(userCharacter.InstanceID);
                listedUserCharacterMap[UserCharacter.InstanceID].IsSelected = true;
                characterStatusController.BeingDisplayedAnimationDelay = animationDelay;
                characterStatusController.OnBeingDisplayed();
                UserCharacterStatusViewModel userCharacterStatusViewModel = new UserCharacterStatusViewBuilder().BuildByUserCharacter(userCharacter, BaseCharacterCharacterTypeViewType.Button);
                // Tapping the character-type element of the Button-style status view raises
                // ShowingCharacterTypeConfirmDialog for the captured character.
                userCharacterStatusViewModel.CharacterTypeTapped += (characterTypeViewModel) =>
                {
                    ShowingCharacterTypeConfirmDialog(userCharacter);
                };
                characterStatusController.CharacterStatusViewModel = userCharacterStatusViewModel;

                enhanceButtonController.ChangeEnhanceButton(enhancementFacade.CanMatureMore);
            }

            UpdateChangeCharacterTypeButtons();
        }

        /// <summary>
        /// Iterates the map rather than the list, so the order of the view refreshes follows the
        /// dictionary, not the grid.
        /// </summary>
        public void UpdateListCharacterView()
        {
            foreach (ListedBaseCharacter listedBaseCharacter in listedUserCharacterMap.Values)
            {
                listedBaseCharacter.OnUpdateView();
            }
        }

        public void UpdateBaseCharacterStatus()
        {
            characterStatusController.UpdateCharacterStatus();
        }

        /// <summary>
        /// Shows either the plain enhance button alone, or the type-change button together with the
        /// alternative enhance button, depending on whether the facade's current base can change
        /// type.
        /// </summary>
        public void UpdateChangeCharacterTypeButtons()
        {
            if (enhancementFacade.IsCharacterTypeChangable)
            {
                NGUITools.SetActive(enhanceButton.gameObject, false);
                NGUITools.SetActive(characterTypeChangableEnhanceButton.gameObject, true);
                NGUITools.SetActive(characterTypeChangeButton.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(enhanceButton.gameObject, true);
                NGUITools.SetActive(characterTypeChangableEnhanceButton.gameObject, false);
                NGUITools.SetActive(characterTypeChangeButton.gameObject, false);
            }
        }

        /// <summary>
        /// GetFirstCharacter returns null when no tile is selectable, and SelectCharacter then
        /// clears the selection.
        /// </summary>
        public void SelectFirstCharacter(float animationDelay = 0.0f)
        {
            SelectCharacter(GetFirstCharacter(), animationDelay);
        }

        /// <summary>
        /// ベースキャラクター一覧の選択肢を更新
        /// </summary>
        public void UpdateCharacterListAvailability()
        {
            // Null when the list is empty or every listed character fails IsCharacterSelectable;
            // either case covers the status panel, shows the no-candidate sprite and disables
            // sorting and enhancing.
            if (GetFirstCharacter() == null)
            {
                NGUITools.SetActive(characterStatusCover.gameObject, true);
                NGUITools.SetActive(noCandidateSprite.gameObject, true);
                sortButton.isEnabled = false;
                enhanceButton.isEnabled = false;
                characterStatusController.SetTraitBlinkEnabled(false);
            }
            else
            {
                NGUITools.SetActive(characterStatusCover.gameObject, false);
                NGUITools.SetActive(noCandidateSprite.gameObject, false);
                sortButton.isEnabled = true;
                enhanceButton.isEnabled = true;
                characterStatusController.SetTraitBlinkEnabled(true);
            }
        }

        public void Back()
        {
            OnBackButtonTapped();
        }

        public void ResetCharactersGridPosition()
        {
            charactersGrid.ResetPosition();
        }

        /// <summary>
        /// Read by the enhance scene to learn that this scene's closing take has finished.
        /// </summary>
        public bool IsAbleToTransitToCharacterEnhanceScene()
        {
            return isAbleToTransitToCharacterEnhanceScene;
        }

        /// <summary>
        /// ベースキャラクター数更新
        /// </summary>
        public void UpdateCharacterNumLabel(uint capacity, uint count)
        {
            // Only a count strictly above capacity uses the NGUI colour tag for red; for example,
            // 101 of 100 shows as red "101" followed by "/100", while 100 of 100 is plain.
            if (capacity < count)
            {
                characterNumLabel.text = string.Format("[FF0000]{0}[-]/{1}", count, capacity);
            }
            else
            {
                characterNumLabel.text = string.Format("{0}/{1}", count, capacity);
            }
        }

        private void OnDragFinished()
        {
            UnloadUnusedResources();
        }

        /// <summary>
        /// After a drag, keeps the thumbnail and thumbnail-mask paths of the tiles currently shown
        /// and disposes every other cached path that starts with the character thumbnail folder.
        /// For example, with IDs 10 and 11 on screen, four paths are kept and a cached thumbnail
        /// for ID 12 is disposed. Cached entries outside that folder are never touched.
        /// </summary>
        private void UnloadUnusedResources()
        {
            IList<uint> displayingCharacterIDs = new List<uint>();
            // Every shown content is cast to ListedBaseCharacter by the foreach, which holds
            // because only such tiles are ever added to the grid.
            foreach (ListedBaseCharacter listedUserCharacter in charactersGrid.ShownContents)
            {
                displayingCharacterIDs.Add(listedUserCharacter.Character.CharacterID);
            }
            IList<string> requiredResourcePaths = new List<string>();
            foreach (uint cid in displayingCharacterIDs)
            {
                requiredResourcePaths.Add(Path.Character.Thumbnail(cid));
                requiredResourcePaths.Add(Path.Character.ThumbnailMask(cid));
            }
            IList<string> unusedResourcePaths = new List<string>();
            foreach (string resourceName in resourceCache.CachedResourceList)
            {
                if (requiredResourcePaths.IndexOf(resourceName) < 0 && resourceName.StartsWith("Textures/Character/Thumbnails"))
                {
                    unusedResourcePaths.Add(resourceName);
                }
            }
            foreach (string unusedResourcePath in unusedResourcePaths)
            {
                Debug.Log(string.Format("unloading unused asset: {0}", unusedResourcePath));
                Singleton<CachedResourceManager>.Instance.DisposeResource(unusedResourcePath);
            }
        }

        private void OnTransitionAnimationFinished(AnimatorData anim, AMTakeData take)
        {
            // Ends the wait loop in GetCloser; it fires for whichever take finishes, so the take
            // itself is not checked.
            transitionAnimationFinished = true;
        }
        /// <summary>
        /// Walks the list in its current grid order, so after a sort the result is the topmost
        /// selectable character, or null if none qualifies.
        /// </summary>
        private UserCharacterModel GetFirstCharacter()
        {
            UserCharacterModel userCharacter = null;
            foreach (IScrollableGridContent contentBase in listedUserCharacters)
            {
                if (IsCharacterSelectable((contentBase as ListedBaseCharacter).Character))
                {
                    userCharacter = (contentBase as ListedBaseCharacter).Character;
                    break;
                }
            }
            return userCharacter;
        }

        /// <summary>
        /// ベースキャラクター一覧のキャラクター押下時
        /// </summary>
        private void CharacterTapped(ListUserCharacterController listCharacterController)
        {
            // Taps on characters that cannot be selected are ignored outright: there is no sound
            // and no status change.
            if (!IsCharacterSelectable(listCharacterController.UserCharacter))
            {
                return;
            }

            // The Simple-style status is assigned first; SelectCharacter then replaces it with a
            // Button-style view model, because the tapped character is never null here.
            characterStatusController.CharacterStatusViewModel = new UserCharacterStatusViewBuilder().BuildByUserCharacter(listCharacterController.UserCharacter, BaseCharacterCharacterTypeViewType.Simple);
            SelectCharacter(listCharacterController.UserCharacter);
        }

        private void CharacterLongTapped(ListUserCharacterController listCharacterController)
        {
            // The second argument passed with the character is true here and in
            // BaseCharacterLongTapped.
            ShowingCharacterDetail(listCharacterController.UserCharacter, true);
        }

        /// <summary>
        /// A press on a selectable tile greys it out and bounces it; a release, or any press on a
        /// tile that cannot be selected, clears the grey-out.
        /// </summary>
        private void CharacterPress(ListUserCharacterController listCharacterController, bool isPressed)
        {
            bool isCharacterSelectable = IsCharacterSelectable(listCharacterController.UserCharacter);
            if (isPressed && isCharacterSelectable)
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
            // BaseSelectの場合、ドラッグ開始処理はしないので処理は無し
        }

        private void BaseCharacterLongTapped(BaseCharacterController baseCharacterController)
        {
            ShowingCharacterDetail(UserCharacter, true);
        }

        /// <summary>
        /// Always persists the chosen sort to the user model and flushes dirty data, even when the
        /// sort is unchanged; the grid is re-sorted only when the type or order actually differs.
        /// </summary>
        private void SetSortType(SortType sortType, Order order)
        {
            userModel.SortTypeCharacterEnhancementTarget = (byte)sortType;
            userModel.SortOrderCharacterEnhancementTarget = (byte)order;
            HeapManager.UpdateDirtyDao(false);

            if (currentSortType != sortType || currentOrder != order)
            {
                currentSortType = sortType;
                currentOrder = order;
                charactersGrid.Comparer = characterComparer.GetComparer(currentSortType, currentOrder);
                charactersGrid.Sort();
                // LastComparer is kept equal to the comparer now on the grid, as it is in
                // GetInitializer.
                characterComparer.LastComparer = charactersGrid.Comparer;
            }

            // With no tiles there are no detail labels to retarget, but the persisted sort and the
            // comparer above are already updated.
            if (listedUserCharacterMap == null || listedUserCharacterMap.Count == 0)
            {
                return;
            }

            // The sort type picks the property shown on each tile's detail label and on the
            // switch-timing controller, so the label always matches the current sort.
            UserCharacterModel.Properties property = ListedCharacterViewModelBase.GetPropertyForSortType(sortType);
            switchTimingCharacterController.DetailLabelTarget = property;
            if (listedUserCharacterMap != null)
            {
                foreach (ListedBaseCharacter listedCharacter in listedUserCharacterMap.Values)
                {
                    listedCharacter.SetDetailLabelTarget(property);
                }
            }
        }

        /// <summary>
        /// Filters characters only by AttributeID; this one check decides tap handling, press
        /// feedback, first-character choice and list availability.
        /// </summary>
        private bool IsCharacterSelectable(IUserCharacter userCharacter)
        {
            // 選択禁止
            if (userCharacter.AttributeID == 6
                    || userCharacter.AttributeID == 7)
            {
                return false;
            }
            return true;
        }
    }
}
