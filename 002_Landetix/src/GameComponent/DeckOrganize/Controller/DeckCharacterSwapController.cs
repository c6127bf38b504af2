/*
 * Lets the player fill or swap the character slots of one deck unit from a scrollable, sortable
 * list of their characters. GetInitializer must run first: it builds the list entries, keyed by
 * instance ID, and wires the list and unit events to this controller. Each opening coroutine then
 * binds the deck and unit, sets up the unit view and refreshes every entry's unit, cost,
 * rarity-cost and same-name marks for the selected slot. Tapping a list entry runs the swap checks
 * and, if they all pass, makes it the replace candidate. The swap button either sets the slot
 * directly or, when the slot is occupied, hands the choice to a confirm scene through an event and
 * a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Localize;

using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.DeckOrganize;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Deck;
using Landetix.Model.DeckOrganize;
using Landetix.Model.DeckUnit;
using Landetix.Model.User;

using MateAnimatorExt;

namespace Landetix.GameComponent.DeckOrganize.Controller
{
  public partial class DeckCharacterSwapController : GameBehaviour
  {
    // MARK: -
    // MARK: enum declaration

    private enum MainAnimationTake {
      /// <summary>
      /// Each take is played by its ToString() name, so renaming a member also changes which
      /// animator take is played.
      /// </summary>
      Opening,
      OpeningForSwapConfirm,
      OpeningForDirectStartUp,
      Closing,
      ClosingForSwapConfirm,
    };

    // MARK: -
    // MARK: enum declaration

    public enum State {
      /// <summary>
      /// Whether a list entry is picked as the replace candidate. It decides which button group is
      /// visible and which marks the list shows.
      /// </summary>
      CharacterNotSelected,
      CharacterSelected,
    };

    // MARK: -
    // MARK: field declaration

    [SerializeField]
    private GameObject unitGameObject;
  
    /// <summary>
    /// Instantiated once under the grid as the first entry; tapping it clears the selected slot.
    /// </summary>
    [SerializeField]
    private GameObject removeCharaPrefab;
  
    /// <summary>
    /// Instantiated under the UIRoot each time the sort button is clicked; the dialog reports the
    /// chosen sort type and order back.
    /// </summary>
    [SerializeField]
    private GameObject sortTypeDialogPrefab;
  
    [SerializeField]
    private UIScrollView uiCharactersScrollView;

    [SerializeField]
    private GameObject widgets;

    [SerializeField]
    private UIScrollableGrid uiScrollableGrid;

    [SerializeField]
    private GameObject unitDestination;
  
    [SerializeField]
    private UISwitchingLabel switchTimingLabel;
  
    [SerializeField]
    private ListCharacterController switchTimingCharacterController;
  
    [SerializeField]
    private UIPanel dialogPanel;

    /// <summary>
    /// Enabled by the opening coroutines and disabled at the end of the closing ones, so they only
    /// render while the screen is open.
    /// </summary>
    [SerializeField]
    private UIPanel[] panelsUnderControl;
  
    [SerializeField]
    private UIScrollBar characterScrollBar;

    [SerializeField]
    private UISprite alertWidgetSprite;

    [SerializeField]
    private UILabel alertWidgetLabel;

    /// <summary>
    /// Used at closing to snapshot the unit widget into a texture that shows on dummyUnitTexture
    /// while the real unit is hidden.
    /// </summary>
    [SerializeField]
    private RenderTextureController renderTextureController;
    
    [SerializeField]
    private UITexture dummyUnitTexture;

    [SerializeField]
    private AnimatorData mainAnimatorData;

    [SerializeField]
    private UIWidget characterNotSelectedButtons;

    [SerializeField]
    private UIWidget characterSelectedButtons;

    [SerializeField]
    private UIButton characterTypeChangeButton;

    /// <summary>
    /// Handed in by GetInitializer and reused for each unit view setup and for thumbnail unloading.
    /// </summary>
    private IResourceCache resourceCache;

    [SerializeField]
    private GameObject sortTypeButton;

    // MARK: -
    // MARK: field definition

    private readonly string LoadingVoiceGuard = "DeckCharacterSwapController.LoadingVoice";
    /// <summary>
    /// Together with currentOrder, the sort last applied; SetSortType skips any call that asks for
    /// this same pair.
    /// </summary>
    private SortType currentSortType;
    private Order currentOrder;
    private CharacterComparer<ListedSpecialFeatureUserCharacterModel> characterComparer;

    // MARK: -
    // MARK: private field declaration

    private UnitController unitController;
    /// <summary>
    /// Every listed character, keyed by instance ID. Only the remove entry is absent, so indexing
    /// it with a character that was never listed throws KeyNotFoundException.
    /// </summary>
    private IDictionary<uint, ListedSpecialFeatureUserCharacterModel> listedUserCharacterMap;

    /// <summary>
    /// Set once the closing fly-back reaches its target, and cleared again by each opening.
    /// </summary>
    private bool isUnitReachedToOriginalPosition;
    /// <summary>
    /// Set by the openings before their animations end and cleared at the very end of the normal
    /// closing.
    /// </summary>
    private bool isReadyToOpen;
    /// <summary>
    /// Tracks whether ScrollStarted has fired without a matching ScrollEnded.
    /// </summary>
    private bool isScrolling;

    private uint deckCostMax;
    /// <summary>
    /// Null turns off every rarity-cost check and mark in this class.
    /// </summary>
    private uint? rarityCostMax;

    /// <summary>
    /// Null makes IsExtraFeatureMatch always return false.
    /// </summary>
    private IExtraFeatureParam extraFeatureParam;

    private UIAtlas additiveDeckUIAtlas;

    // MARK: -
    // MARK: property declaration

    public State InnerState
    {
      // Reads the backing field; writes go through SetInnerState, which skips unchanged values.
      get
      {
        return innerState;
      }

      private set
      {
        SetInnerState(value);
      }
    }

    private State innerState;

    /// <summary>
    /// Instance ID of the list entry picked as the replace candidate, or null when none is picked.
    /// </summary>
    private uint? selectedListedCharacter
    {
      get
      {
        return _selectedListedCharacter;
      }
      // Clears IsSelected on the old entry before storing the new value, so at most one entry is
      // marked selected. Setting a value always updates InnerState, which toggles the button
      // groups; a value that is not in the map throws after the old mark is already cleared.
      set
      {
        if (_selectedListedCharacter.HasValue)
        {
          listedUserCharacterMap[_selectedListedCharacter.Value].IsSelected = false;
        }
        _selectedListedCharacter = value;
        if (_selectedListedCharacter.HasValue)
        {
          InnerState = State.CharacterSelected;
          listedUserCharacterMap[_selectedListedCharacter.Value].IsSelected = true;
        }
        else
        {
          InnerState = State.CharacterNotSelected;
        }
      }
    }

    private uint? _selectedListedCharacter;
  
    // MARK: -
    // MARK: public property declaration

    public IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> DeckModel { get; private set; }
    public TmpSpecialFeatureUserDeckUnitModel DeckUnitModel { get; private set; }
    /// <summary>
    /// Maps a deck ID and unit ID to the unit's world position in the deck view;
    /// GetClosingAnimation calls it with no null check, so it has to be set before closing.
    /// </summary>
    public Func<byte, byte, Vector3> UnitWorldPositionFunc { get; set; }

    // MARK: -
    // MARK: event handler

    public event Action CancelButtonClicked = () => {};

    public event Action DoneButtonClicked = () => {};

    /// <summary>
    /// Forwarded from the unit controller with DeckModel added; the arguments are the deck, the
    /// slot, the former character and the new character.
    /// </summary>
    public event Action<IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter>, byte, IOrganizedSpecialFeatureUserCharacter, IOrganizedSpecialFeatureUserCharacter> CharacterSetToSlot = (deck, slotID, beforeCharacter, afterCharacter) => {};

    public event Action<ISpecialFeatureUserCharacter> CharacterDetailRequested = character => {};

    public event Action ScrollStarted = () => {};

    public event Action ScrollEnded = () => {};

    public event Action ShowingDialog = () => {};

    public event Action DisposingDialog = () => {};
  
    /// <summary>
    /// Receives the swap request and a callback; the handler calls the callback with the character
    /// that was finally chosen.
    /// </summary>
    public event Action<SwapRequestModel, Action<ISpecialFeatureUserCharacter>> SwapConfirmRequested = (swapRequestModel, swapAction) => {};

    /// <summary>
    /// The last argument runs when the voice is done; SetSlotTo lifts its touch guard only from
    /// inside it.
    /// </summary>
    public event Action<uint, int, Action> VoiceRequested = (tmpCharacterId, motionIndex, voiceCallback) => {};

    public event Action<IUserCharacter> CharacterTypeChangeRequested = character => {};

    // MARK: -
    // MARK: lifecycle methods

    private void Awake()
    {
      // Makes sure the unit object carries a UnitController, which GetInitializer later fetches
      // without any check.
      Validator.HasComponent<UnitController>(unitGameObject);
    }

    /// <summary>
    /// Turns the scroll view's per-frame drag state into one start and one end event.
    /// </summary>
    private void Update()
    {
      if (!isScrolling && uiCharactersScrollView.isDragging)
      {
        isScrolling = true;
        ScrollStarted.Invoke();
      }
      // The end waits for zero momentum as well as the end of the drag, so a list still gliding
      // after release counts as scrolling.
      if (isScrolling && !uiCharactersScrollView.isDragging 
          && uiCharactersScrollView.currentMomentum == Vector3.zero)
      {
        isScrolling = false;
        ScrollEnded.Invoke();
      }
    }
    
    // MARK: -
    // MARK: public methods

    public IEnumerator GetInitializer(
      IResourceCache resourceCache,
      uint deckCostMax,
      IList<ISpecialFeatureUserCharacter> userCharacterModels,
      TimeLine timeLine,
      Predicate<IUserCharacter> isCharacterOrganizable,
      UIAtlas additiveDeckUIAtlas,
      uint? rarityCostMax = null,
      IExtraFeatureParam extraFeatureParam = null
    )
    {
      // Coroutine that builds the list and wires events, yielding one frame per listed character
      // to spread the work out. It has to finish before any opening coroutine runs, because those
      // index the map and the unit controller it sets up.
      List<IScrollableGridContent> contents;
      SpecialFeatureUserCharacterModel userCharacterModel;
      IEnumerator<ISpecialFeatureUserCharacter> sortedCharacterEn;
      ListedSpecialFeatureUserCharacterModel listedUserCharacterModel;
      GameObject child;
      ListedRemoveCharacter listedRemoveCharacter;
      UIButton sortOrderButton;
      
      contents = new List<IScrollableGridContent>();
      uiScrollableGrid.UseFocusButton = true;

      this.resourceCache = resourceCache;
      this.deckCostMax = deckCostMax;
      this.additiveDeckUIAtlas = additiveDeckUIAtlas;
      this.rarityCostMax = rarityCostMax;
      this.extraFeatureParam = extraFeatureParam;

      listedUserCharacterMap = new Dictionary<uint, ListedSpecialFeatureUserCharacterModel>();
      characterComparer = new CharacterComparer<ListedSpecialFeatureUserCharacterModel>();
      unitController = unitGameObject.GetComponent<UnitController>();
      // The remove entry is added before any character, so it is the first item in the contents
      // handed to the grid.
      listedRemoveCharacter = new ListedRemoveCharacter(NGUITools.AddChild(uiScrollableGrid.gameObject, removeCharaPrefab));
      contents.Add(listedRemoveCharacter);

      sortedCharacterEn = userCharacterModels.GetEnumerator();
      while (sortedCharacterEn.MoveNext())
      {
        // Only SpecialFeatureUserCharacterModel instances get an entry; any other implementation
        // of the interface is skipped and never enters the map.
        userCharacterModel = sortedCharacterEn.Current as SpecialFeatureUserCharacterModel;
        if (userCharacterModel == null)
        {
          continue;
        }
        // Organizability is decided once here by the caller's predicate. CharacterTapped and
        // CharacterPress ignore entries where it was false.
        listedUserCharacterModel = new ListedSpecialFeatureUserCharacterModel(resourceCache, null, false, isCharacterOrganizable.Invoke(userCharacterModel), userCharacterModel, timeLine, switchTimingLabel.GetTimingInfo, additiveDeckUIAtlas, false);
        listedUserCharacterModel.Tapped += CharacterTapped;
        listedUserCharacterModel.Press += CharacterPress;
        listedUserCharacterModel.LongTapped += CharacterLongTapped;
        listedUserCharacterModel.BeginSwipe += ChildCharacterBeginSwipe;
        // The grid builds the card; the marks that depend on the edited unit are set as it opens.
        listedUserCharacterMap[userCharacterModel.InstanceID] = listedUserCharacterModel;
        // Runs once, when the first character enters the map, so SetSortType gets past its
        // empty-map check. The saved sort type and order come from the user model's
        // enhancement-target settings.
        if (listedUserCharacterMap.Count == 1)
        {
          SetSortType((SortType)Landetix.Model.ModelFacade.Get<Landetix.Model.UserModel>().SortTypeCharacterEnhancementTarget, (Order)Landetix.Model.ModelFacade.Get<Landetix.Model.UserModel>().SortOrderCharacterEnhancementTarget);
        }
        contents.Add(listedUserCharacterModel);

        yield return null;
      }
      uiScrollableGrid.Contents = contents;
      
      unitController.CharacterSelected += UnitCharacterSelected;
      unitController.Initialized += UnitController_Initialized;
      unitController.CharacterTapped += UnitCharacterTapped;
      unitController.CharacterPress += UnitCharacterPressed;
      unitController.CharacterLongTapped += UnitCharacterLongTapped;
      listedRemoveCharacter.Tapped += RemoveButtonTapped;
      listedRemoveCharacter.Press += RemoveButtonPress;
      unitController.CharacterSetToSlot += UnitCharacterSetToSlot;
        
      // The focus button is looked up by its path under widgets, so the path has to match the
      // prefab hierarchy.
      child = widgets.transform.Find("Controller/FocusButton").gameObject;
      child.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => {
        uiCharactersScrollView.ResetPosition();
      }));

      sortOrderButton = sortTypeButton.GetComponent<UIButton>();
      // The dialog gets a fresh handler on each click. A null sort type means nothing was picked,
      // and sorting is left as it was.
      sortOrderButton.onClick.Add(new EventDelegate(() => {
        var dialog = NGUITools.AddChild(GetComponentInParent<UIRoot>().gameObject, sortTypeDialogPrefab);
        var controller = dialog.GetComponent<UserCharacterSortTypeDialogController>();
        controller.SortTypeSelected += (sortType, order) => {
          if (sortType.HasValue)
          {
            SetSortType(sortType.Value, order.Value);
            unitController.SetDetailLabelTarget(ListedCharacterViewModelBase.GetPropertyForSortType(sortType.Value));            
          }
        };
        controller.Open(currentSortType, currentOrder);
      }));

      // No deck unit is set yet: each opening sets up the unit and the list's marks for it.
      yield return null;
      
      // Sorts the contents with whichever comparer the grid holds at this point.
      RepositionCharactersGrid();

      yield return null;
    }

    /// <summary>
    /// Coroutine for the normal opening of a unit. It binds the deck and unit, fully sets up the
    /// unit view, refreshes every list mark for the selected slot, then flies the unit in from
    /// worldUnitStartPosition before playing the Opening take.
    /// </summary>
    public IEnumerator GetOpeningAnimation(
      IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckModel,
      TmpSpecialFeatureUserDeckUnitModel deckUnitModel,
      TimeLine timeLine,
      Vector3 worldUnitStartPosition,
      byte slotID
    )
    {
      uint waitCount;
      uint waitedCount;

      DeckModel = deckModel;
      DeckUnitModel = deckUnitModel;
      isUnitReachedToOriginalPosition = false;

      uiCharactersScrollView.verticalScrollBar = characterScrollBar;
      uiCharactersScrollView.showScrollBars = UIScrollView.ShowCondition.WhenDragging;

      TmpSpecialFeatureUserDeckUnitViewModel unitViewModel;
      IEnumerator unitInitializer;
      
      unitViewModel = new TmpSpecialFeatureUserDeckUnitViewModel(DeckUnitModel);
      unitInitializer = unitController.GetInitializer(resourceCache, unitViewModel, deckCostMax, slotID, timeLine, additiveDeckUIAtlas, switchTimingLabel.GetTimingInfo, null, rarityCostMax);
      // The unit initializer is drained in this same frame, so the unit view is complete before
      // the marks below read its selected slot.
      while (unitInitializer.MoveNext())
      {
      }
      
      unitController.IsLongTapIconEnabled = true;
      // The cost and rarity marks below are worked out against the slot the unit view now has
      // selected, so the view must be set up first.
      UpdateCharacterUnitID();
      SetCharacterCostOverLabel(deckCostMax);
      SetCharacterRarityCostOverLabel(rarityCostMax);
      UpdateCharacterSameNameLabel();
      UpdateListCharacterView();

      UpdateCharacterTypeChangeButton();

      yield return null;
      
      RepositionCharactersGrid();

      yield return null;

      // Counter pair: each tween adds one to waitCount and its finish callback adds one to
      // waitedCount; the loop below waits until both are equal.
      waitCount = 0;
      waitedCount = 0;

      Vector3 unitOriginalPosition;
      TweenPosition tweenPosition;

      unitOriginalPosition = unitDestination.transform.position;

      NGUITools.SetActive(dummyUnitTexture.gameObject, false);
      
      NGUITools.SetActive(unitGameObject, true);
      unitGameObject.GetComponent<UIWidget>().alpha = 1f;
      // Start and destination are world points, turned into the parent's local space because the
      // tween moves localPosition.
      unitGameObject.transform.localPosition = unitGameObject.transform.parent.InverseTransformPoint(worldUnitStartPosition);
      tweenPosition = TweenPosition.Begin(unitGameObject, 0.3f, unitGameObject.transform.parent.InverseTransformPoint(unitOriginalPosition));
      tweenPosition.method = UITweener.Method.EaseOut;
      waitCount++;
      tweenPosition.AddOnFinished(() => {
        waitedCount++;
      });

      SetPanelsEnabled(true);

      // Set before the tween ends, so anyone polling IsReadyToOpen can go on while the unit is
      // still moving.
      isReadyToOpen = true;
      
      while (waitedCount < waitCount) {
        yield return null;
      }

      // The take starts at time 0 only after the unit has arrived; mark animations are then synced
      // so the unit and list entries blink in step.
      mainAnimatorData.Stop();
      mainAnimatorData.PlayAtTime(MainAnimationTake.Opening.ToString(), 0, false);
      SyncAllMarkAnimation();
      yield break;
    }

    /// <summary>
    /// Re-shows the screen on return from the swap confirm scene without rebuilding anything.
    /// </summary>
    public IEnumerator GetOpeningAnimationForSwapConfirmScene()
    {
      mainAnimatorData.Stop();
      mainAnimatorData.PlayAtTime(MainAnimationTake.OpeningForSwapConfirm.ToString(), 0, false);
      SetPanelsEnabled(true);
      yield break;
    }

    /// <summary>
    /// Same setup as GetOpeningAnimation, but the unit is placed straight at its destination with
    /// no tween, and the direct start-up take is played.
    /// </summary>
    public IEnumerator GetOpeningAnimationForDirectStartUp(
      IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckModel,
      TmpSpecialFeatureUserDeckUnitModel deckUnitModel,
      TimeLine timeLine,
      byte slotID
    )
    {
      DeckModel = deckModel;
      DeckUnitModel = deckUnitModel;
      isUnitReachedToOriginalPosition = false;

      uiCharactersScrollView.verticalScrollBar = characterScrollBar;
      uiCharactersScrollView.showScrollBars = UIScrollView.ShowCondition.WhenDragging;

      TmpSpecialFeatureUserDeckUnitViewModel unitViewModel;
      IEnumerator unitInitializer;
      
      unitViewModel = new TmpSpecialFeatureUserDeckUnitViewModel(DeckUnitModel);
      unitInitializer = unitController.GetInitializer(resourceCache, unitViewModel, deckCostMax, slotID, timeLine, additiveDeckUIAtlas, switchTimingLabel.GetTimingInfo, null, rarityCostMax);
      while (unitInitializer.MoveNext())
      {
      }
      
      unitController.IsLongTapIconEnabled = true;
      UpdateCharacterUnitID();
      SetCharacterCostOverLabel(deckCostMax);
      SetCharacterRarityCostOverLabel(rarityCostMax);
      UpdateCharacterSameNameLabel();
      UpdateListCharacterView();

      yield return null;
      
      RepositionCharactersGrid();

      yield return null;
      
      unitGameObject.transform.localPosition = unitGameObject.transform.parent.InverseTransformPoint(unitDestination.transform.position);

      SetPanelsEnabled(true);

      isReadyToOpen = true;

      mainAnimatorData.Stop();
      mainAnimatorData.PlayAtTime(MainAnimationTake.OpeningForDirectStartUp.ToString(), 0, false);

      SetPanelsEnabled(true);
    }

    /// <summary>
    /// Coroutine that closes the screen. It swaps the live unit for a snapshot, flies the snapshot
    /// back to the unit's spot in the deck view, then fades it out.
    /// </summary>
    public IEnumerator GetClosingAnimation()
    {
      uint waitCount;
      uint waitedCount;

      waitCount = 0;
      waitedCount = 0;

      UIWidget unitWidget;
      unitWidget = unitGameObject.GetComponent<UIWidget>();

      Texture2D texture;
      // The live unit is hidden right after this, so only the snapshot is seen moving; the
      // snapshot copies the unit's position and size to match.
      texture = renderTextureController.GetTexture(unitWidget);
      dummyUnitTexture.mainTexture = texture;
      dummyUnitTexture.alpha = 1f;
      dummyUnitTexture.gameObject.transform.position = unitGameObject.transform.position;
      dummyUnitTexture.width = unitWidget.width;
      dummyUnitTexture.height = unitWidget.height;
      NGUITools.SetActive(dummyUnitTexture.gameObject, true);
      NGUITools.SetActive(unitGameObject, false);

      waitCount++;
      
      Vector3 worldPosition;
      // The target position comes from the deck and unit IDs bound by the last opening.
      worldPosition = UnitWorldPositionFunc.Invoke(DeckModel.DeckID, DeckUnitModel.UnitID);
      TweenPosition tweenPosition;
      tweenPosition = TweenPosition.Begin(dummyUnitTexture.gameObject, 0.3f, unitGameObject.transform.parent.InverseTransformPoint(worldPosition));
      tweenPosition.method = UITweener.Method.EaseOut;
      tweenPosition.AddOnFinished(() => {
        waitedCount++;
      });
      // The Closing take plays at the same time as the 0.3-second fly-back.
      mainAnimatorData.Stop();
      mainAnimatorData.PlayAtTime(MainAnimationTake.Closing.ToString(), 0f, false);
      
      while (waitedCount < waitCount) {
        yield return null;
      }
      
      // Set as soon as the snapshot arrives, before the fade, so a caller can act in step with the
      // arrival.
      isUnitReachedToOriginalPosition = true;

      yield return null; 

      waitCount++;
      TweenAlpha tweenAlpha;
      // The fade waits 0.2 seconds, then goes to 0.01 alpha over 0.2 seconds; the panels are
      // disabled only after it ends.
      tweenAlpha = TweenAlpha.Begin(dummyUnitTexture.gameObject, 0.2f, 0.01f);
      tweenAlpha.delay = 0.2f;
      tweenAlpha.AddOnFinished(() => {
        waitedCount++;
      });

      while (waitedCount < waitCount) {
        yield return null;
      }

      isReadyToOpen = false;
      SetPanelsEnabled(false);
      yield break;
    }

    /// <summary>
    /// Hides the screen while the swap confirm scene is shown; the list and unit state stay as they
    /// are.
    /// </summary>
    public IEnumerator GetClosingAnimationForSwapConfirmScene()
    {
      mainAnimatorData.Stop();
      mainAnimatorData.PlayAtTime(MainAnimationTake.ClosingForSwapConfirm.ToString(),0);
      SetPanelsEnabled(false);
      yield break;
    }

    /// <summary>
    /// Reads the grid contents in their current sorted order, skipping the remove entry and any
    /// other content that is not a listed character.
    /// </summary>
    public IList<ISpecialFeatureUserCharacter> GetSortedCharacters()
    {
      IList<ISpecialFeatureUserCharacter> characterList;
      ListedSpecialFeatureUserCharacterModel listedCharacterModel;
      
      characterList = new List<ISpecialFeatureUserCharacter>();
      foreach (var content in uiScrollableGrid.Contents)
      {
        listedCharacterModel = content as ListedSpecialFeatureUserCharacterModel;
        if (listedCharacterModel != null)
        {
          characterList.Add(listedCharacterModel.Character);
        }
      }
      Debug.LogWarning(string.Format("num of sorted characters: {0}", characterList.Count));
      return characterList;
    }

    /// <summary>
    /// Puts userCharacterModel, or null to clear, into slotID of the current unit. It then updates
    /// the deck model, both slot views, the unit marks on the list entries and every cost and name
    /// flag.
    /// </summary>
    public void SetSlotTo(byte slotID, ISpecialFeatureUserCharacter userCharacterModel)
    {
      CharacterChange<IOrganizedSpecialFeatureUserCharacter> characterChange;
      Action onVoiceCompleted;

      // Placing the character that already sits in the slot does nothing, not even the sound. Null
      // on an empty slot gets past this check and goes on.
      if (DeckUnitModel.GetCharacter(slotID) != null && userCharacterModel != null 
          && DeckUnitModel.GetCharacter(slotID).InstanceID == userCharacterModel.InstanceID)
      {
        return;
      }
      Singleton<DeALAudio>.Instance.Play("CommonUISE", "SelectDeck");

      // The deck model does the actual placement and reports any character it displaced, with the
      // unit and slot that character moved to.
      characterChange = DeckModel.SetCharacter(DeckUnitModel.UnitID, slotID, userCharacterModel);

      // swap character views
      unitController.SetSlotTo(slotID, characterChange.SpecifiedCharacter);
      if (userCharacterModel != null)
      {
        listedUserCharacterMap[userCharacterModel.InstanceID].UnitID = DeckUnitModel.UnitID;
      }
      if (characterChange.ReplacedCharacter != null)
      {
        listedUserCharacterMap[characterChange.ReplacedCharacter.InstanceID].UnitID = characterChange.ReplacedUnitID;
      }
      // When the displaced character stays inside this same unit, its new slot in the unit view is
      // redrawn too. ReplacedSlotID is taken to have a value in that case.
      if (characterChange.ReplacedUnitID == DeckUnitModel.UnitID)
      {
        unitController.SetSlotTo(characterChange.ReplacedSlotID.Value, characterChange.ReplacedCharacter);
      }

      // Only placing a character, not clearing, moves the selection on to the next empty slot and
      // plays a voice.
      if (userCharacterModel != null)
      {
        SelectNextSlot();
        
        // Touches stay blocked from here until the VoiceRequested handler calls onVoiceCompleted;
        // a handler that never calls it leaves the guard on.
        TouchGuardManager.Guard(LoadingVoiceGuard);
        onVoiceCompleted = () => {
          TouchGuardManager.Unguard(LoadingVoiceGuard);
        };
        VoiceRequested.Invoke(userCharacterModel.CharacterID, 17, onVoiceCompleted);
      }

      SetCharacterCostOverLabel(deckCostMax);
      SetCharacterRarityCostOverLabel(rarityCostMax);
      UpdateCharacterSameNameLabel();
      unitController.UpdateView();
      RepositionCharactersGrid();
    }

    /// <summary>
    /// Does the same work as the click handler added in GetInitializer: it opens the sort dialog
    /// with the current sort and applies the choice.
    /// </summary>
    public void SortOrderButtonClicked()
    {
      var dialog = NGUITools.AddChild(GetComponentInParent<UIRoot>().gameObject, sortTypeDialogPrefab);
      var controller = dialog.GetComponent<UserCharacterSortTypeDialogController>();
      controller.SortTypeSelected += (sortType, order) => {
        if (sortType.HasValue)
        {
          SetSortType(sortType.Value, order.Value);
          unitController.SetDetailLabelTarget(ListedCharacterViewModelBase.GetPropertyForSortType(sortType.Value));
        }
      };
      controller.Open(currentSortType, currentOrder);
    }

    /// <summary>
    /// Does nothing when the selected slot is empty, which matches the disabled state
    /// UpdateCharacterTypeChangeButton gives the button.
    /// </summary>
    public void OnCharacterTypeChangeButtonTapped()
    {
      IOrganizedSpecialFeatureUserCharacter selectedUserCharacterModel;
      
      selectedUserCharacterModel = unitController.GetSelectedSlotUserCharacterModel();
      if (selectedUserCharacterModel == null)
      {
        return;
      }
      CharacterTypeChangeRequested.Invoke(selectedUserCharacterModel);
    }

    public bool IsUnitReachedToOriginalPosition()
    {
      return isUnitReachedToOriginalPosition;
    }

    public bool IsReadyToOpen()
    {
      return isReadyToOpen;
    }

    public void MyCancelButtonClicked()
    {
      CancelButtonClicked.Invoke();
    }

    public void MyDoneButtonClicked()
    {
      DoneButtonClicked.Invoke();
    }

    public void OnToHeadPressed()
    {
      uiCharactersScrollView.ResetPosition();
    }

    /// <summary>
    /// Has each list entry redraw itself from its current flags.
    /// </summary>
    public void UpdateListCharacterView()
    {
      foreach (var listedUserCharacterModel in listedUserCharacterMap.Values)
      {
        listedUserCharacterModel.OnUpdateView();
      }
    }

    public void OnDeselectCharacter()
    {
      // Clearing the selection also moves InnerState to CharacterNotSelected, which resets the
      // marks and the replace candidate.
      selectedListedCharacter = default(uint?);
    }

    /// <summary>
    /// A list entry has to be selected first; SwapCharacters reads selectedListedCharacter.Value.
    /// </summary>
    public void OnSwapButtonTapped()
    {
      SwapCharacters();
    }

    /// <summary>
    /// Refreshes one character in both the unit view and the list; the instance ID must be listed.
    /// </summary>
    public void UpdateCharacterView(uint instanceID)
    {
      unitController.UpdateCharacterView(instanceID);   
      listedUserCharacterMap[instanceID].OnUpdateView();
    }

    // MARK: -
    // MARK: private methods

    private void SetInnerState(State state)
    {
      // Both button groups go to alpha 0 first, and only the group for the new state comes back,
      // so exactly one group is visible.
      if (innerState == state)
      {
        return;
      }
      characterNotSelectedButtons.GetComponent<UIWidget>().alpha = 0f;
      characterSelectedButtons.GetComponent<UIWidget>().alpha = 0f;
      innerState = state;
      // With no candidate picked, clan, type and attribute marks are cleared on the list and on
      // the unit, and the replace candidate is reset to slot 0 with no character.
      if (innerState == State.CharacterNotSelected)
      {
        characterNotSelectedButtons.GetComponent<UIWidget>().alpha = 1f;
        foreach (var listedModel in listedUserCharacterMap.Values)
        {
          listedModel.IsClanMarkShown = false;
          listedModel.IsCharacterTypeShown = false;
          listedModel.IsAttributeMarkEmphasized = false;
        }
        unitController.SetShownClanID(null);
        unitController.SetEmphasizedAttributeID(null);

        unitController.DeckUnitViewModel.SetReplaceCandidate(0, null);
        unitController.UpdateView();
      }
      else if (innerState == State.CharacterSelected)
      {
        // Only the character type marks are turned on here; clan and attribute marks are set by
        // CharacterTapped once it knows the picked character.
        characterSelectedButtons.GetComponent<UIWidget>().alpha = 1f;
        foreach (var listedModel in listedUserCharacterMap.Values)
        {
          listedModel.IsCharacterTypeShown = true;
        }
      }
    }
    
    private void OnDragFinished()
    {
      UnloadUnusedResources();
    }

    /// <summary>
    /// Frees cached character thumbnails that no visible grid entry needs. It keeps the thumbnail
    /// and mask paths of the entries now shown and disposes every other cached path under the
    /// character thumbnail folder.
    /// </summary>
    private void UnloadUnusedResources()
    {
      IList<uint> characterIDs;
      IList<string> texturePaths;
      IList<string> unusedResourcePaths;
      ListedSpecialFeatureUserCharacterModel shownCharacterModel;

      characterIDs = new List<uint>();
      foreach (var shownContent in uiScrollableGrid.ShownContents)
      {
        shownCharacterModel = shownContent as ListedSpecialFeatureUserCharacterModel;
        if (shownCharacterModel != null)
        {
          characterIDs.Add(shownCharacterModel.Character.CharacterID);
        }
      }
      
      texturePaths = new List<string>();
      foreach (var characterID in characterIDs)
      {
        texturePaths.Add(Path.Character.Thumbnail(characterID));
        texturePaths.Add(Path.Character.ThumbnailMask(characterID));
      }

      unusedResourcePaths = new List<string>();
      // Each cached path is checked with a linear IndexOf, so the cost grows with cached paths
      // times twice the number of visible entries.
      foreach (var cachedPath in resourceCache.CachedResourceList)
      {
        if (texturePaths.IndexOf(cachedPath) < 0 && cachedPath.StartsWith("Textures/Character/Thumbnails"))
        {
          unusedResourcePaths.Add(cachedPath);
        }
      }

      foreach (var unusedPath in unusedResourcePaths)
      {
        Debug.Log(string.Format("unloading unused asset: {0}", unusedPath));
        Singleton<CachedResourceManager>.Instance.DisposeResource(unusedPath);       
      }
    }

    private void RepositionCharactersGrid()
    {
      uiScrollableGrid.Sort();
    }

    /// <summary>
    /// Applies a sort and order to the grid, then points every detail label at the property that
    /// matches the sort type. An unchanged pair returns early, as does an empty map, though the
    /// comparer is already set by then.
    /// </summary>
    private void SetSortType(SortType sortType, Order order)
    {
      if (currentSortType == sortType && currentOrder == order)
      {
        return;
      }
      currentSortType = sortType;
      currentOrder = order;
      uiScrollableGrid.Comparer = characterComparer.GetComparer(currentSortType, currentOrder);
      if (listedUserCharacterMap == null || listedUserCharacterMap.Count == 0)
      {
        return;
      }
      // The sort is timed with realtimeSinceStartup and logged in milliseconds; for example a gap
      // of 0.0125 seconds logs as 12.5000msec.
      var before = Time.realtimeSinceStartup;
      uiScrollableGrid.Sort();
      // The comparer that was just used is stored back on the shared characterComparer.
      characterComparer.LastComparer = uiScrollableGrid.Comparer;
      Debug.Log(string.Format("Consumed {0:F4}msec for sort", (Time.realtimeSinceStartup - before) * 1000f));
      UserCharacterModel.Properties detailProperty;

      detailProperty = ListedCharacterViewModelBase.GetPropertyForSortType(sortType);
      unitController.SetDetailLabelTarget(detailProperty);
      switchTimingCharacterController.SetDetailLabelTarget(detailProperty);
      if (listedUserCharacterMap != null)
      {
        foreach (var listedUserCharacterModel in listedUserCharacterMap.Values)
        {
          listedUserCharacterModel.SetDetailLabelTarget(detailProperty);
        }
      }
    }

    /// <summary>
    /// Text key built from the numeric value of the sort type.
    /// </summary>
    private string GetSortTypeLabel(SortType sortType)
    {
      return Text.Get(string.Format("deck.organize.ui.sort_type.{0}", (byte)sortType));
    }

    /// <summary>
    /// Moves the selection only when the unit reports a next slot and that slot is empty; otherwise
    /// the current slot stays selected.
    /// </summary>
    private void SelectNextSlot()
    {
      byte? nextSlotID;
      nextSlotID = unitController.GetNextSlotID();
      if (nextSlotID.HasValue && unitController.DeckUnitViewModel.DeckUnitModel.GetCharacter(nextSlotID.Value) == null)
      {
        unitController.SelectCharacter(nextSlotID.Value);
      }
    }

    /// <summary>
    /// A different slot changes every cost, rarity and same-name result, so the list selection is
    /// cleared and all flags are recomputed.
    /// </summary>
    private void UnitCharacterSelected(bool selectedTheSame)
    {
      selectedListedCharacter = default(uint?);
      SetCost(deckCostMax);
      SetCharacterCostOverLabel(deckCostMax);
      SetCharacterRarityCostOverLabel(rarityCostMax);
      UpdateCharacterSameNameLabel();
    }

    private void UnitCharacterTapped(UnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
    {
      Singleton<DeALAudio>.Instance.Play("CommonUISE", "Select_Normal");
      UpdateCharacterTypeChangeButton();
    }

    /// <summary>
    /// Pressing gives the slot a bounce and grays it out; letting go removes the gray.
    /// </summary>
    private void UnitCharacterPressed(UnitController unitController, SpecialFeatureUserDeckCharacterController characterController, bool isPressed)
    {
      if (isPressed)
      {
        characterController.Bounce();
        characterController.IsGrayOut = true;
      }
      else
      {
        characterController.IsGrayOut = false;
      }
    }

    /// <summary>
    /// Slots with no character do not raise a detail request.
    /// </summary>
    private void UnitCharacterLongTapped(UnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
    {
      if (characterController.ViewModel.SpecialFeatureUserCharacterModel != null)
      {
        CharacterDetailRequested.Invoke(characterController.ViewModel.SpecialFeatureUserCharacterModel);
      }
    }

    /// <summary>
    /// Raised once the unit has been set up. Each opening updates the list's marks for the unit itself,
    /// right after the unit's initializer, and nothing shows more to do then, so it does nothing.
    /// </summary>
    private void UnitController_Initialized()
    {
    }

    /// <summary>
    /// Removing is SetSlotTo with null on the selected slot, so it uses the same deck update and
    /// flag refresh.
    /// </summary>
    private void RemoveButtonTapped(RemoveCharacterController characterController)
    {
      SetSlotTo(unitController.GetSelectedSlotID(), null);
    }

    private void RemoveButtonPress(RemoveCharacterController characterController, bool isPressed)
    {
      if (isPressed)
      {
        characterController.SetGrayOut(true);
        characterController.Bounce();
      }
      else
      {
        characterController.SetGrayOut(false);
      }
    }

    /// <summary>
    /// Runs the checks for putting the tapped character into the selected slot. The first check
    /// that fails shows its alert and stops. If all pass, the character becomes the replace
    /// candidate and the list and unit show its clan and attribute.
    /// </summary>
    private void CharacterTapped(ListSpecialFeatureCharacterController characterController)
    {
      if (!characterController.IsOrganizable)
      {
        return;
      }
      
      ISpecialFeatureUserCharacter afterUserCharacter;
      ISpecialFeatureUserCharacter beforeUserCharacter = null;
      ISpecialFeatureUserCharacter selectedUserCharacter;
      byte costOverTargetUnitID;
      ListedSpecialFeatureUserCharacterModel selectedModel;
      bool isSameName;
      bool isLeaderCheckFailed = false;

      // Tapping the entry that is already the candidate does nothing.
      if (selectedListedCharacter != null && characterController.SpecialFeatureUserCharacter.InstanceID == selectedListedCharacter.Value)
      {
        return;
      }

      afterUserCharacter = characterController.SpecialFeatureUserCharacter;
      beforeUserCharacter = unitController.GetSelectedSlotUserCharacterModel();
      selectedModel = listedUserCharacterMap[afterUserCharacter.InstanceID];
      selectedUserCharacter = selectedModel.Character;
      // A non-zero result is the ID of the unit whose cost would be exceeded, and zero means no
      // unit would be.
      costOverTargetUnitID = IsCostOverIfSwap(selectedUserCharacter);
      isSameName = IsSameNameIfSwap(selectedUserCharacter);
      isLeaderCheckFailed = IsLeaderEmptyIfSwap(beforeUserCharacter, selectedUserCharacter);

      // The rarity check runs only when a rarity cap was given, and it is looked at after the
      // other checks fail to stop.
      byte costOverRarityTargetUnitId = 0;
      if (rarityCostMax != null)
      {
        costOverRarityTargetUnitId = IsRarityCostOverIfSwap(selectedUserCharacter);
      }
      
      if (costOverTargetUnitID != 0)
      {
        ShowAlertWidget(Text.Get("deck.organize.ui.cost_over"));
        return;
      }
      if (isSameName)
      {
        ShowAlertWidget(Text.Get("deck.organize.ui.same_name"));
        return;
      }
      if (isLeaderCheckFailed)
      {
        ShowAlertWidget(Text.Get("deck.organize.ui.select_leader"));
        return;
      }

      if (rarityCostMax != null && costOverRarityTargetUnitId != 0)
      {
        ShowAlertWidget(Text.Get("deck.organize.ui.rarity_cost_over"));
        return;
      }
      
      Singleton<DeALAudio>.Instance.Play("CommonUISE", "Select_Normal");
      // Setting this moves InnerState to CharacterSelected before the marks below are set.
      selectedListedCharacter = afterUserCharacter.InstanceID;

      foreach (var listedModel in listedUserCharacterMap.Values)
      {
        // For example, picking a character of clan 5 shows the clan mark on every listed character
        // of clan 5 and hides it on all others; attributes are compared the same way.
        listedModel.IsClanMarkShown = listedModel.Character.ClanModel.ID == afterUserCharacter.ClanModel.ID;
        listedModel.IsAttributeMarkEmphasized = listedModel.Character.AttributeID == afterUserCharacter.AttributeID;
      }
      unitController.SetShownClanID(afterUserCharacter.ClanModel.ID);
      unitController.SetEmphasizedAttributeID(afterUserCharacter.AttributeID);

      // The unit view shows the picked character as the candidate for the selected slot; nothing
      // changes in the deck model until SwapCharacters.
      unitController.DeckUnitViewModel.SetReplaceCandidate(unitController.GetSelectedSlotID(), afterUserCharacter);
      unitController.UpdateView();
    }

    /// <summary>
    /// Applies the replace candidate. An occupied slot goes through the confirm scene; an empty
    /// slot is set at once. A selected list entry is required, or .Value throws.
    /// </summary>
    private void SwapCharacters()
    {
      IList<ISpecialFeatureUserCharacter> sortedCharacterList;
      IOrganizedSpecialFeatureUserCharacter selectedUserCharacter;
      ISpecialFeatureUserCharacter afterUserCharacter;
      
      sortedCharacterList = GetSortedCharacters();
      selectedUserCharacter = unitController.GetSelectedSlotUserCharacterModel();
      afterUserCharacter = listedUserCharacterMap[selectedListedCharacter.Value].Character;
      if (selectedUserCharacter != null && afterUserCharacter != null)
      {
        Singleton<DeALAudio>.Instance.Play("CommonUISE", "Select_Normal");
        // The request carries the sorted list and the candidate's index in it, plus the checks as
        // delegates, so the confirm scene can run the same rules on the characters it offers.
        var swapRequestModel = new SwapRequestModel(
          selectedUserCharacter,
          DeckUnitModel.UnitID,
          unitController.GetSelectedSlotID(),
          sortedCharacterList,
          sortedCharacterList.IndexOf(afterUserCharacter),
          IsCostOverIfSwap,
          IsSameNameIfSwap,
          GetUnitIDOf,
          DeckUnitModel.GetProspectedCharacterTypeEffectApplicationModel,
          IsRarityCostOverIfSwap,
          IsExtraFeatureMatch
        );
        // The confirm scene may hand back another character, so cost and name are checked again
        // before the slot is set. On a failed check the selection is kept.
        Action<ISpecialFeatureUserCharacter> onConfirmCharacterSetDone = swapCharacter => {
          if (IsCostOverIfSwap(swapCharacter) == 0 && !IsSameNameIfSwap(swapCharacter))
          {
            SetSlotTo(unitController.GetSelectedSlotID(), swapCharacter);
            selectedListedCharacter = default(uint?);
          }
        };
        SwapConfirmRequested.Invoke(swapRequestModel, onConfirmCharacterSetDone);
      }
      else
      {
        SetSlotTo(unitController.GetSelectedSlotID(), afterUserCharacter);
        selectedListedCharacter = default(uint?);
      }
    }

    private void CharacterLongTapped(ListSpecialFeatureCharacterController characterController)
    {
      if (characterController.SpecialFeatureUserCharacter != null)
      {
        CharacterDetailRequested.Invoke(characterController.SpecialFeatureUserCharacter);
      }
    }

    /// <summary>
    /// Forwards the unit controller's slot change with the current deck added.
    /// </summary>
    private void UnitCharacterSetToSlot(byte slotID, IOrganizedSpecialFeatureUserCharacter formerCharacter, IOrganizedSpecialFeatureUserCharacter userCharacter)
    {
      CharacterSetToSlot.Invoke(DeckModel, slotID, formerCharacter, userCharacter);
    }

    /// <summary>
    /// Entries that cannot be organized give no press feedback.
    /// </summary>
    private void CharacterPress(ListSpecialFeatureCharacterController characterController, bool isPressed)
    {
      if (!characterController.IsOrganizable)
      {
        return;
      }
      if (isPressed)
      {
        characterController.Bounce();
        characterController.SetGrayOut(true);
      }
      else
      {
        characterController.SetGrayOut(false);
      }
    }

    /// <summary>
    /// Removes the press gray as soon as a swipe begins, so a scroll does not leave an entry
    /// grayed.
    /// </summary>
    private void ChildCharacterBeginSwipe(ListSpecialFeatureCharacterController characterController)
    {
      characterController.SetGrayOut(false);
    }

    /// <summary>
    /// The maxCost argument is not read; the unit controller refreshes its own cost label.
    /// </summary>
    private void SetCost(uint maxCost)
    {
      unitController.UpdateCostLabel();
    }

    /// <summary>
    /// Each entry gets the ID of the deck unit holding it, or null when the character is in no unit
    /// of this deck.
    /// </summary>
    private void UpdateCharacterUnitID()
    {
      foreach (var listedUserCharacterModel in listedUserCharacterMap.Values)
      {
        IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckUnit = DeckModel.GetDeckUnit(listedUserCharacterModel.Character.InstanceID);
        listedUserCharacterModel.UnitID = deckUnit == null ? (byte?)null : deckUnit.UnitID;
      }
    }

    /// <summary>
    /// Each entry is checked as if it went into the currently selected slot, so this has to run
    /// again whenever the selected slot changes.
    /// </summary>
    private void SetCharacterCostOverLabel(uint maxCost)
    {
      foreach (var listedUserCharacterModel in listedUserCharacterMap.Values)
      {
        listedUserCharacterModel.IsCostOver = 
          unitController.DeckUnitViewModel.DeckUnitModel.IsCostOverIfSet(unitController.GetSelectedSlotID(), listedUserCharacterModel.Character, maxCost);
      }
    }

    /// <summary>
    /// With no rarity cap the IsRarityCostOver flags are left as they are.
    /// </summary>
    private void SetCharacterRarityCostOverLabel(uint? rarityTotalCost)
    {
      if (rarityTotalCost == null)
      {
        return;
      }

      foreach (var listedUserCharacterModel in listedUserCharacterMap.Values)
      {
        listedUserCharacterModel.IsRarityCostOver =
          unitController.DeckUnitViewModel.DeckUnitModel.IsRarityCostOverIfSet(
          unitController.GetSelectedSlotID(), listedUserCharacterModel.Character, rarityTotalCost.Value);
      }
    }

    private void UpdateCharacterSameNameLabel()
    {
      foreach (var listedUserCharacterModel in listedUserCharacterMap.Values)
      {
        listedUserCharacterModel.IsSameName = IsSameNameIfSwap(listedUserCharacterModel.Character);
      }
    }

    /// <summary>
    /// Checks both sides of a swap. First, whether this unit would go over the cap with the
    /// character in its selected slot. Then, if the character already sits in another unit, whether
    /// that unit would go over by taking this slot's character in return. It returns the ID of the
    /// first unit that would go over, or 0.
    /// </summary>
    private byte IsCostOverIfSwap(ISpecialFeatureUserCharacter userCharacterModel)
    {
      uint selectedCost = deckCostMax;

      if (unitController.DeckUnitViewModel.DeckUnitModel.IsCostOverIfSet(unitController.GetSelectedSlotID(), userCharacterModel, selectedCost))
      {
        return unitController.DeckUnitViewModel.DeckUnitModel.UnitID;
      }

      IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckUnit = DeckModel.GetDeckUnit(userCharacterModel.InstanceID);
      ISpecialFeatureUserCharacter selectedCharacter = unitController.GetSelectedSlotUserCharacterModel();

      // The return check runs only when the character is already in a unit and the selected slot
      // holds a character; moving into an empty slot checks only this unit.
      if (deckUnit != null && selectedCharacter != null)
      {
        if (deckUnit.IsCostOverIfSet(deckUnit.GetSlotID(userCharacterModel.InstanceID).Value, selectedCharacter, selectedCost))
        {
          return deckUnit.UnitID;
        }
      }
      return 0;
    }

    // MARK: レアリティコスト変更部分
    private byte IsRarityCostOverIfSwap(ISpecialFeatureUserCharacter userCharacterModel)
    {
      // Same two-sided check as IsCostOverIfSwap, against rarityCostMax, and 0 whenever no rarity
      // cap was given.
      if (rarityCostMax != null)
      {
        uint selectedCost = rarityCostMax.Value;

        if (unitController.DeckUnitViewModel.DeckUnitModel.IsRarityCostOverIfSet(unitController.GetSelectedSlotID(), userCharacterModel, selectedCost))
        {
          return unitController.DeckUnitViewModel.DeckUnitModel.UnitID;
        }

        IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckUnit = DeckModel.GetDeckUnit(userCharacterModel.InstanceID);
        ISpecialFeatureUserCharacter selectedCharacter = unitController.GetSelectedSlotUserCharacterModel();

        if (deckUnit != null && selectedCharacter != null)
        {
          if (deckUnit.IsRarityCostOverIfSet(deckUnit.GetSlotID(userCharacterModel.InstanceID).Value, selectedCharacter, selectedCost))
          {
            return deckUnit.UnitID;
          }
        }
      }
      return 0;
    }

    /// <summary>
    /// Builds the character's extra features from the parameter's list, then returns true when the
    /// character does not match the parameter's MatchTypeID. With no parameter it returns false,
    /// and MatchTypeID is taken to have a value.
    /// </summary>
    private bool IsExtraFeatureMatch(ISpecialFeatureUserCharacter userCharacterModel)
    {
      if (extraFeatureParam != null)
      {
        userCharacterModel.ExtraFeatureInitialize(extraFeatureParam.ExtraFeatureList);
        userCharacterModel.ExtraFeatureBuildByList(null);
        return !userCharacterModel.IsExtraFeatureMatch(extraFeatureParam.MatchTypeID.Value);
      }
      return false;
    }

    private bool IsSameNameIfSwap(ISpecialFeatureUserCharacter userCharacterModel)
    {
      return IsSameNameIfSwap(userCharacterModel, null);
    }

    /// <summary>
    /// The deck model makes the name check, for the selected slot of the current unit.
    /// </summary>
    private bool IsSameNameIfSwap(ISpecialFeatureUserCharacter userCharacterModel, IList<uint> jobIDs)
    {
      return DeckModel.IsSameNameIfSet(DeckUnitModel.UnitID, unitController.GetSelectedSlotID(), userCharacterModel, jobIDs);
    }

    /// <summary>
    /// True only when the selected slot is empty and the character being moved in is the leader of
    /// the unit it now belongs to, since that unit would lose its leader.
    /// </summary>
    private bool IsLeaderEmptyIfSwap(ISpecialFeatureUserCharacter formerCharacterModel, ISpecialFeatureUserCharacter latterCharacterModel)
    {
      if (formerCharacterModel == null && latterCharacterModel != null)
      {
        IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckUnit = DeckModel.GetDeckUnit(latterCharacterModel.InstanceID);
        if (deckUnit != null && deckUnit.GetLeaderCharacter() != null && deckUnit.GetLeaderCharacter().InstanceID == latterCharacterModel.InstanceID)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Null when the character is in no unit of the current deck.
    /// </summary>
    private byte? GetUnitIDOf(ISpecialFeatureUserCharacter userCharacter)
    {
      IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckUnit = DeckModel.GetDeckUnit(userCharacter.InstanceID);
      
      if (deckUnit == null)
        return null;

      return deckUnit.UnitID;
    }

    /// <summary>
    /// Any running alpha tween on the alert is destroyed first, so a new alert starts its timing
    /// over. It fades in over 0.2 seconds, holds for 1, fades out over 0.2 and is then hidden, 1.4
    /// seconds in all.
    /// </summary>
    private void ShowAlertWidget(string alert)
    {
      TweenAlpha tween;
      tween = alertWidgetSprite.gameObject.GetComponent<TweenAlpha>();
      if (tween != null)
      {
        Destroy(tween);
      }

      NGUITools.SetActive(alertWidgetSprite.gameObject, true);
      alertWidgetLabel.text = alert;
      alertWidgetSprite.alpha = 0;
      TweenAlpha showTween;
      showTween = TweenAlpha.Begin(alertWidgetSprite.gameObject, 0.2f, 1f);
      showTween.AddOnFinished(() => {
        TweenAlpha hideTween = TweenAlpha.Begin(alertWidgetSprite.gameObject, 0.2f, 0f);
        hideTween.delay = 1f;
        hideTween.AddOnFinished(() => {
          NGUITools.SetActive(alertWidgetSprite.gameObject, false);
          Destroy(hideTween);
        });
      });
    }

    /// <summary>
    /// Restarts the unit's mark animations and every list entry's detail label timing together, so
    /// they stay in step.
    /// </summary>
    private void SyncAllMarkAnimation()
    {
      unitController.SyncAllMarkAnimation();
      foreach (var model in listedUserCharacterMap.Values)
      {
        model.SyncDetailLabelTiming();
      }
    }

    private void SetPanelsEnabled(bool isEnabled)
    {
      foreach (UIPanel panel in panelsUnderControl)
      {
        panel.enabled = isEnabled;
      }
    }

    /// <summary>
    /// Enabled only while the selected slot holds a character.
    /// </summary>
    private void UpdateCharacterTypeChangeButton()
    {
      characterTypeChangeButton.isEnabled = (unitController.GetSelectedSlotUserCharacterModel() != null);
    }

    private string GetCostLabel(uint currentCost, uint maxCost)
    {
      return Text.Get("deck.organize.ui.cost", currentCost, maxCost);
    }

    /// <summary>
    /// The unit number's text comes from a key built with the unit ID, and is put into the title
    /// text.
    /// </summary>
    private string GetTitleLabel(byte unitID)
    {
      return Text.Get("deck.organize.ui.title", Text.Get("character_for_number." + unitID));
    }
  }
}
