/*
 * Runs the world-map deck selection screen. It connects serialized NGUI widgets to a
 * DeckSelectionViewModel and to injected sub-views for reward detail, enemy detail, helper list
 * and deck confirmation, and moves them through a DeckSelectionState machine. Each assignment that
 * changes CurrentState runs OnChangeState, which shows at most one sub-view and sets the four
 * navigation buttons for that state. Button taps either change state or are passed to the owner
 * through the public events. A subclass fills the protected fields in its own Initialize and then
 * calls OnInitialize, and it overrides the empty display, hide and deck-part coroutines.
 */
namespace Landetix.GameComponent.WorldMap
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using TeldaRel;
  using TeldaRel.Localize;
  using TeldaRel.Scene;
  using Deck.Controller;
  using Library.Resource;
  using UnityEngine;
  using Common;
  using Common.UI;
  using Common.Sound;
  using Friend;
  using Model;
  using Model.Character;
  using Model.Deck;
  using Model.WorldMap;
  using Tutorial;
  using TutorialProcess = Dao.MasterData.TutorialProcess;

  public abstract class DeckSelectionBaseController : GameBehaviour, IBackKeyAcceptable
  {
    [SerializeField]
    protected UIWidget backButton;
    [SerializeField]
    protected GameObject fadeInObject;
    [SerializeField]
    protected UILabel titleLabel;
    [SerializeField]
    protected UIButton gotoHelperListButton;
    [SerializeField]
    protected UIButton gotoDeckConfirmationButton;
    [SerializeField]
    protected UIButton gotoWarFieldButton;
    [SerializeField]
    protected UIButton gotoDeckOrganizeButton;
    [SerializeField]
    protected UIButton deckSelectButton;
    [SerializeField]
    protected UILabel winConditionLabel;
    [SerializeField]
    protected UIButton detailToggleButton;
    [SerializeField]
    protected UIButton deckOrganizeButton;
    [SerializeField]
    protected GameObject conditionGO;
    [SerializeField]
    protected GameObject filterSpriteGO;
    [SerializeField]
    protected DeckNameController deckNameController;
    protected GameObject filterPanelGO;
    protected RewardDetail.RewardDetailController rewardDetailController;
    protected EnemyUnitsDetail.EnemyUnitsDetailController enemyUnitsDetailController;
    protected HelperListView helperListView;
    protected DeckConfirmationView deckConfirmationView;
    protected DeckSelectionViewModel deckSelectionViewModel;
    protected HelperListViewCondition helperListViewCondition;
    protected IResourceCache resourceCache;
    /// <summary>
    /// The initial value is set without the setter, so OnChangeState does not run for it.
    /// OnInitialize therefore sets the buttons to match DeckSelectionView by hand.
    /// </summary>
    protected DeckSelectionState currentState = DeckSelectionState.DeckSelectionView;
    /// <summary>
    /// Length in seconds of the fade tweens for the detail toggle and for the deck selection parts
    /// faded by subclasses.
    /// </summary>
    protected float AnimDuration = 0.2f;

    /// <summary>
    /// Values start at 1, so a default (zero) DeckSelectionState falls into the throwing default
    /// branch of OnChangeState.
    /// </summary>
    public enum DeckSelectionState { DeckSelectionView = 1, EnemyDetailView, RewardsDetailView, HelperListView, DeckConfirmationView, AbortAlertView }
    /// <summary>
    /// Every event starts with an empty delegate, so raising one with no subscribers does not
    /// throw.
    /// </summary>
    public event Action BackButtonTapped = delegate { };
    public event Action GotoWarFieldButtonTapped = delegate { };
    public event Action TapDeckOrganizeButton = delegate { };
    public event Action<byte> ChangeCurrentDeckID = delegate { };
    public event Action SelectDeck = delegate { };
    /// <summary>
    /// The argument is a continuation, and the screen enters HelperListView only when a listener
    /// invokes it.
    /// </summary>
    public event Action<Action> GotoHelperListButtonTapped = delegate { };
    public event Action<BaseController, UnitController, UserDeckCharacterController> DeckCharacterTapped = delegate { };
    public event Action<IOrganizedUserCharacter> CharacterDetailRequested = delegate { };

    public virtual event Action InitializeDeckDone = delegate { };

    public virtual event Action TapAutoDeckOrganizeButton = delegate { };

    public HelperListViewCondition HelperListViewCondition { get { return this.helperListViewCondition; } }
    /// <summary>
    /// Assigning the current value again is ignored. OnChangeState therefore runs only on a real
    /// transition, and its coroutines and tutorial triggers are not repeated.
    /// </summary>
    protected DeckSelectionState CurrentState { get { return this.currentState; } set
    {
      if(this.currentState == value) return;
      this.currentState = value;
      this.OnChangeState();
    } }
    /// <summary>
    /// The base returns false, and the subclass reports whether its deck carousel is still
    /// snapping.
    /// </summary>
    public virtual bool IsDeckSnapping { get { return false; } }

    /// <summary>
    /// Both overloads do nothing here. A subclass overrides the one that matches its deck select
    /// controller and must set the protected fields before it calls OnInitialize.
    /// </summary>
    public virtual void Initialize(
      CachedResourceManager cachedResourceManager, 
      DeckSelectionViewModel deckSelectionViewModel, 
      RewardDetail.RewardDetailController rewardDetailController, 
      EnemyUnitsDetail.EnemyUnitsDetailController enemyUnitsDetailController, 
      HelperListView helperListView, 
      HelperListViewCondition helperListViewCondition, 
      DeckConfirmationView deckConfirmationView, 
      SimpleDeckSelectController simpleDeckSelectController,
      byte? deckID = null)
    {
      // 継承先でのみ使用するように暫定修正
    }

    public virtual void Initialize(
      CachedResourceManager cachedResourceManager,
      DeckSelectionViewModel deckSelectionViewModel,
      RewardDetail.RewardDetailController rewardDetailController,
      EnemyUnitsDetail.EnemyUnitsDetailController enemyUnitsDetailController,
      HelperListView helperListView,
      HelperListViewCondition helperListViewCondition,
      DeckConfirmationView deckConfirmationView,
      LimitedDeckSelectController limitedDeckSelectController,
      byte? deckID = null)
    {
      // 継承先でのみ使用するように暫定修正
    }

    #region Initialize Method && properties

    /// <summary>
    /// Needs deckSelectionViewModel, helperListViewCondition and the serialized widgets to be set
    /// first. It makes the fade object transparent and fills the title and win condition text from
    /// the view model. It also hides the detail toggle and enables only the helper list and
    /// organize buttons, as DeckSelectionView expects.
    /// </summary>
    protected virtual void OnInitialize()
    {
      this.fadeInObject.GetComponent<UIWidget>().alpha = 0f;
      this.titleLabel.text = this.deckSelectionViewModel.Title;
      this.winConditionLabel.text = Text.Get("war_field.deck_selection.win_condition", this.deckSelectionViewModel.WinConditionText);
      // Passing true gives a zero-length tween, so the toggle is hidden after one frame instead of
      // fading out.
      this.StartCoroutine(this.SetDisableDetailToggleButtonEnumerator(true));
      this.detailToggleButton.GetComponent<UIToggleButtonController>().ValueChanged += this.OnToggleValueChanged;
      this.detailToggleButton.GetComponent<UIToggleButtonController>().Clicked += this.OnClickToggleButton; 
      this.gotoHelperListButton.isEnabled = true;
      this.gotoDeckConfirmationButton.isEnabled = false;
      this.gotoWarFieldButton.isEnabled = false;
      this.gotoDeckOrganizeButton.isEnabled = true;
      this.deckSelectButton.isEnabled = false;

      // A helper choice enables the confirmation button only while the helper list is showing. In
      // other states, OnChangeState sets that button from ChosenFriendCharacterModel when the
      // helper list is entered.
      this.helperListViewCondition.OnSetFriendCharaterModel += isChosenFriendCharacterValid => {
        if(this.CurrentState == DeckSelectionState.HelperListView) {
          this.gotoDeckConfirmationButton.isEnabled = isChosenFriendCharacterValid;
          // 助っ人選択
          Singleton<TutorialDirector>.Instance
            .TryProgress(TutorialProcess.TutorialFlowTrigger.SelectHelper);
        }
      };
      (this.filterSpriteGO.GetComponent<UISprite>()).alpha = 0.01f;
      // The filter panel is the sprite's parent, and it stays inactive until CoverWithFilter
      // activates it.
      this.filterPanelGO = this.filterSpriteGO.transform.parent.gameObject;
      this.filterPanelGO.SetActive(false);

      // チュートリアル用マスク
      Singleton<TutorialDirector>.Instance
        .RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.WorldMapGotoHelperSelection, 
		                          this.gotoHelperListButton.gameObject);
      // The helper list, war field and deck organize buttons are registered with TutorialDirector
      // under their own mask IDs.
      Singleton<TutorialDirector>.Instance
        .RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.WorldMapGotoWarFieldButtonSelection,
		                          this.gotoWarFieldButton.gameObject);
      Singleton<TutorialDirector>.Instance
        .RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.DeckSelectionDeckOrganizeSelection,
		                          this.deckOrganizeButton.gameObject);
    }

    #endregion

    #region Display Methods

    /// <summary>
    /// Starts the overridable display coroutine. The base coroutine yields nothing, so without an
    /// override the callback is never invoked.
    /// </summary>
    public virtual void Display(Action callback)
    {
      this.StartCoroutine(this.GetDisplayEnumerator(callback));
    }

    #endregion

    #region Back Methods

    /// <summary>
    /// The back key from IBackKeyAcceptable takes the same path as the on-screen back button.
    /// </summary>
    public virtual void Back()
    {
      this.OnBackButtonTapped();
    }

    /// <summary>
    /// Moves back one level. From the deck list it pops this element from HistoryManager and hides,
    /// raising BackButtonTapped only when the hide coroutine calls back. From confirmation it
    /// returns to the helper list, and from any detail, helper list or abort state it returns to
    /// the deck list.
    /// </summary>
    public virtual void OnBackButtonTapped()
    {
      switch(this.CurrentState) {
      case DeckSelectionState.DeckSelectionView:
        HistoryManager.PopBackableElem();
        this.StartCoroutine(this.GetHideEnumerator(() => {
          this.BackButtonTapped();
        }));
        break;
      case DeckSelectionState.DeckConfirmationView:
        this.CurrentState = DeckSelectionState.HelperListView;
        break;
      default:
        this.CurrentState = DeckSelectionState.DeckSelectionView;
        break;
      }
    }

    #endregion

    /// <summary>
    /// The state change is handed to listeners as onSuccess. If only the empty default delegate is
    /// subscribed, the helper list never opens.
    /// </summary>
    public virtual void OnGotoHelperListButtonTapped()
    {
      Action onSuccess = () => {
        this.CurrentState = DeckSelectionState.HelperListView;
      };
      this.GotoHelperListButtonTapped(onSuccess);
    }

    public virtual void OnGotoDeckConfirmationButtonTapped()
    {
      this.CurrentState = DeckSelectionState.DeckConfirmationView;
    }

    public virtual void OnGotoWarFieldButtonTapped()
    {
      this.GotoWarFieldButtonTapped();
    }

    public virtual void OnDeckSelectButtonTapped()
    {
      this.SelectDeck();
    }

    public virtual void Hide(Action callback = null)
    {
      this.StartCoroutine(this.GetHideEnumerator(callback));
    }

    /// <summary>
    /// Activates the filter panel and fades its sprite from its current alpha (0.01 after
    /// OnInitialize) to fully opaque over duration seconds.
    /// </summary>
    public virtual void CoverWithFilter(float duration)
    {
      this.filterPanelGO.SetActive(true);
      TweenAlpha.Begin(this.filterSpriteGO, duration, 1.0f);
    }

    /// <summary>
    /// The base ignores the detail button, and subclasses decide what it does.
    /// </summary>
    public virtual void OnDetailButtonTapped()
    {
      // do nothing
    }

    public virtual void OnDeckOrganizeButtonTapped()
    {
      this.TapDeckOrganizeButton();
    }

    public virtual void DisableBackButton()
    {
      this.backButton.GetComponent<UIButton>().isEnabled = false;
    }

    public virtual void EnableDeckSelectButton()
    {
      this.deckSelectButton.isEnabled = true;
    }

    #region On General Events

    /// <summary>
    /// Makes deckNum the view model's current deck and shows that deck's name, so DeckMap must
    /// contain deckNum.
    /// </summary>
    protected virtual void OnSnappedToDeck(byte deckNum)
    {
      this.deckSelectionViewModel.SetCurrentDeck(deckNum);
      this.deckNameController.DeckName = this.deckSelectionViewModel.DeckMap[deckNum].Name;
    }

    /// <summary>
    /// On shows rewards and off shows enemy units, so any toggle change leaves the deck list view.
    /// </summary>
    protected virtual void OnToggleValueChanged(bool toggled)
    {
      if(toggled)
      {
        this.CurrentState = DeckSelectionState.RewardsDetailView;
      }
      else
      {
        this.CurrentState = DeckSelectionState.EnemyDetailView;
      }
    }

    /// <summary>
    /// Plays the button's configured click sound only when both the bank and the cue name are
    /// non-empty.
    /// </summary>
    protected virtual void OnClickToggleButton()
    {
      string bank = this.detailToggleButton.gameObject.GetComponent<GameButton>().SeOnClickBank;
      string seName = this.detailToggleButton.gameObject.GetComponent<GameButton>().SeOnClick;
      global::Debug.Log(bank + " " + seName);
      if (!string.IsNullOrEmpty(bank) && !string.IsNullOrEmpty(seName)) {
        Singleton<DeALAudio>.Instance.Play(bank, seName);
      }
    }

    protected virtual void OnCharacterDetailRequested(IOrganizedUserCharacter userCharacter)
    {
      this.CharacterDetailRequested(userCharacter);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Each branch hides the sub-views that the state does not use, shows the one it does, and sets
    /// the four navigation buttons. The fades of the detail toggle and the deck parts run as
    /// coroutines, so they finish after this method returns. Entering the helper list or
    /// confirmation also advances the tutorial.
    /// </summary>
    protected virtual void OnChangeState()
    {
      switch(this.CurrentState)
      {
      case DeckSelectionState.DeckSelectionView:
        this.StartCoroutine(this.SetDisableDetailToggleButtonEnumerator());
        this.StartCoroutine(this.SetEnableDeckSelectionParts());
        this.rewardDetailController.Hide();
        this.StartCoroutine(this.enemyUnitsDetailController.Hide());
        this.helperListView.Hide();
        this.deckConfirmationView.Hide();
        this.gotoHelperListButton.isEnabled = true;
        this.gotoDeckConfirmationButton.isEnabled = false;
        this.gotoWarFieldButton.isEnabled = false;
        this.gotoDeckOrganizeButton.isEnabled = true;
        break;
      case DeckSelectionState.EnemyDetailView:
        this.StartCoroutine(this.SetEnableDetailToggleButtonEnumerator());
        this.StartCoroutine(this.SetDisableDeckSelectionParts());
        this.rewardDetailController.Hide();
        this.StartCoroutine(this.enemyUnitsDetailController.Show());
        this.helperListView.Hide();
        this.deckConfirmationView.Hide();
        this.gotoHelperListButton.isEnabled = false;
        this.gotoDeckConfirmationButton.isEnabled = false;
        this.gotoWarFieldButton.isEnabled = false;
        this.gotoDeckOrganizeButton.isEnabled = false;
        break;
      case DeckSelectionState.RewardsDetailView:
        this.StartCoroutine(this.SetEnableDetailToggleButtonEnumerator());
        this.StartCoroutine(this.SetDisableDeckSelectionParts());
        this.StartCoroutine(this.enemyUnitsDetailController.Hide());
        this.rewardDetailController.Display();
        this.helperListView.Hide();
        this.deckConfirmationView.Hide();
        this.gotoHelperListButton.isEnabled = false;
        this.gotoDeckConfirmationButton.isEnabled = false;
        this.gotoWarFieldButton.isEnabled = false;
        this.gotoDeckOrganizeButton.isEnabled = false;
        break;
      case DeckSelectionState.HelperListView:
        this.StartCoroutine(this.SetDisableDetailToggleButtonEnumerator());
        this.StartCoroutine(this.SetDisableDeckSelectionParts());
        this.rewardDetailController.Hide();
        this.StartCoroutine(this.enemyUnitsDetailController.Hide());
        this.helperListView.Show();
        this.deckConfirmationView.Hide();
        this.gotoHelperListButton.isEnabled = false;
        // Confirmation is enabled only once a helper has been chosen. Later choices update it
        // through the handler added in OnInitialize.
        this.gotoDeckConfirmationButton.isEnabled = this.helperListViewCondition.ChosenFriendCharacterModel != null;
        this.gotoWarFieldButton.isEnabled = false;
        this.gotoDeckOrganizeButton.isEnabled = false;
        Singleton<TutorialDirector>.Instance
          .TryProgress(TutorialProcess.TutorialFlowTrigger.ShowHelperList);
        break;
      case DeckSelectionState.DeckConfirmationView:
        this.StartCoroutine(this.SetDisableDetailToggleButtonEnumerator());
        this.StartCoroutine(this.SetDisableDeckSelectionParts());
        this.rewardDetailController.Hide();
        this.StartCoroutine(this.enemyUnitsDetailController.Hide());
        this.helperListView.Hide();
        // The confirmation view is rebuilt on every entry rather than only shown again.
        this.InitializeDeckConfirmationView();
        this.gotoHelperListButton.isEnabled = false;
        this.gotoDeckConfirmationButton.isEnabled = false;
        this.gotoWarFieldButton.isEnabled = true;
        this.gotoDeckOrganizeButton.isEnabled = false;
        Singleton<TutorialDirector>.Instance
          .TryProgress(TutorialProcess.TutorialFlowTrigger.ShowHelperConfirm);
        break;
      case DeckSelectionState.AbortAlertView:
        this.StartCoroutine(this.SetDisableDetailToggleButtonEnumerator());
        this.StartCoroutine(this.SetDisableDeckSelectionParts());
        this.rewardDetailController.Hide();
        this.StartCoroutine(this.enemyUnitsDetailController.Hide());
        this.helperListView.Hide();
        this.deckConfirmationView.Hide();
        this.gotoHelperListButton.isEnabled = false;
        this.gotoDeckConfirmationButton.isEnabled = this.helperListViewCondition.ChosenFriendCharacterModel != null;
        this.gotoWarFieldButton.isEnabled = false;
        this.gotoDeckOrganizeButton.isEnabled = false;
        break;
      default:
        // Reached only for values outside the enum, such as 0.
        throw new Exception("State is invalid:" + this.CurrentState);
      }
    }

    /// <summary>
    /// After one frame, fades the toggle to 0.01 alpha and turns off its BoxCollider at once, so it
    /// cannot be tapped while it fades. With withoutAnimation set, the duration is 0.
    /// </summary>
    protected virtual IEnumerator SetDisableDetailToggleButtonEnumerator(bool withoutAnimation = false)
    {
      var duration = 0f;
      if(!withoutAnimation)
      {
        duration = this.AnimDuration;
      }
      yield return null;
      var alpha = TweenAlpha.Begin(this.detailToggleButton.gameObject, duration, 0.01f);
      this.detailToggleButton.GetComponent<BoxCollider>().enabled = false;
      alpha.AddOnFinished(() => {});
      yield break;
    }

    /// <summary>
    /// Mirrors the disable coroutine: after one frame it fades to full alpha, re-enables the
    /// collider and activates the object.
    /// </summary>
    protected virtual IEnumerator SetEnableDetailToggleButtonEnumerator(bool withoutAnimation = false)
    {
      var duration = 0f;
      if(!withoutAnimation)
      {
        duration = this.AnimDuration;
      }

      yield return null;
      TweenAlpha.Begin(this.detailToggleButton.gameObject, duration, 1f);
      this.detailToggleButton.GetComponent<BoxCollider>().enabled = true;
      this.detailToggleButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Re-enables the helper list button collider that the swipe, flick and snap-to handlers turned
    /// off, then reports the new deck ID.
    /// </summary>
    protected virtual void DeckSnapped(byte deckID)
    {
      this.gotoHelperListButton.GetComponent<Collider>().enabled = true;
      this.ChangeCurrentDeckID(deckID);
    }

    /// <summary>
    /// While the deck carousel moves, the helper list button ignores touches until DeckSnapped
    /// turns its collider back on.
    /// </summary>
    protected virtual void DeckSwipeStarted()
    {
      this.gotoHelperListButton.GetComponent<Collider>().enabled = false;
    }

    protected virtual void DeckFlickSnapStarted()
    {
      this.gotoHelperListButton.GetComponent<Collider>().enabled = false;
    }

    protected virtual void DeckSnapToStarted()
    {
      this.gotoHelperListButton.GetComponent<Collider>().enabled = false;
    }

    protected virtual void ChildDeckCharacterTapped(BaseController baseController, UnitController unitController, UserDeckCharacterController characterController)
    {
      this.DeckCharacterTapped(baseController, unitController, characterController);
    }

    /// <summary>
    /// Uses the user's DeckCostMax as the cost limit, the current deck from DeckMap, and the chosen
    /// helper. Touch is guarded under a fixed key until the initializer coroutine ends, and then
    /// the view is shown. The guard and unguard must use the same string.
    /// </summary>
    protected virtual void InitializeDeckConfirmationView()
    {
      this.deckConfirmationView.gameObject.SetActive(true);
      var userModel = ModelFacade.Get<UserModel>();
      var costLimit = (uint)userModel.DeckCostMax;
      var deckModel = this.deckSelectionViewModel.DeckMap[this.deckSelectionViewModel.CurrentSelectedDeck];
      var initializer = this.deckConfirmationView.GetInitializer(this.resourceCache, deckModel, costLimit, this.helperListViewCondition);
      TouchGuardManager.Guard("DeckSelectionBaseController.InitializeDeckConfirmationView");
      Singleton<CoroutineManager>.Instance.StartCoroutine(initializer, () => {
        TouchGuardManager.Unguard("DeckSelectionBaseController.InitializeDeckConfirmationView");
        this.deckConfirmationView.Show();
      });
    }

    /// <summary>
    /// The base does not animate display, hide or the deck parts, and DeckSelectionController
    /// supplies these coroutines.
    /// </summary>
    protected virtual IEnumerator GetDisplayEnumerator(Action callback)
    {
      yield break;
    }

    protected virtual IEnumerator GetHideEnumerator(Action callback)
    {
      yield break;
    }

    protected virtual IEnumerator SetDisableDeckSelectionParts()
    {
      yield break;
    }

    protected virtual IEnumerator SetEnableDeckSelectionParts()
    {
      yield break;
    }

    #endregion

    /// <summary>
    /// The base does nothing when auto organize is tapped.
    /// </summary>
    public virtual void OnAutoOrganizeButtonTapped()
    {

    }
  }
}
