/*
 * Implements the deck selection screen with a SimpleDeckSelectController carousel. Initialize
 * registers with HistoryManager, stores the injected views and subscribes the base handlers to the
 * carousel's snap, swipe and tap events. It then starts the carousel's initializer under a touch
 * guard and runs the base OnInitialize. The overridden coroutines fade the whole screen in and
 * out, and fade the carousel and condition display when leaving or returning to the deck list,
 * guarding touch while they run.
 */
namespace Landetix.GameComponent.WorldMap
{
  using System;
  using System.Collections;
  using TeldaRel;
  using TeldaRel.Scene;
  using UnityEngine;
  using Deck.Controller;
  using Common;
  using Common.UI;
  using Model.Character;

  public class DeckSelectionController : DeckSelectionBaseController
  {
    public override event Action InitializeDeckDone = delegate { };

    public SimpleDeckSelectController SimpleDeckSelectController { get; private set; }
    /// <summary>
    /// Reads from the carousel, so Initialize must have set SimpleDeckSelectController first.
    /// </summary>
    public override bool IsDeckSnapping { get { return this.SimpleDeckSelectController.IsSnapping; } }

    public override void Initialize(
      CachedResourceManager cachedResourceManager,
      Model.WorldMap.DeckSelectionViewModel deckSelectionViewModel,
      RewardDetail.RewardDetailController rewardDetailController,
      EnemyUnitsDetail.EnemyUnitsDetailController enemyUnitsDetailController,
      Landetix.GameComponent.Friend.HelperListView helperListView,
      Landetix.GameComponent.Friend.HelperListViewCondition helperListViewCondition,
      Landetix.GameComponent.Friend.DeckConfirmationView deckConfirmationView,
      SimpleDeckSelectController simpleDeckSelectController,
      byte? deckID = null
    )
    {
      // Pairs with the PopBackableElem that the base calls when backing out of the deck list.
      HistoryManager.PushBackableElem(this);
      this.resourceCache = cachedResourceManager.ResourceCache;
      this.deckSelectionViewModel = deckSelectionViewModel;
      this.rewardDetailController = rewardDetailController;
      this.enemyUnitsDetailController = enemyUnitsDetailController;
      this.helperListView = helperListView;
      this.helperListViewCondition = helperListViewCondition;
      this.deckConfirmationView = deckConfirmationView;
      this.SimpleDeckSelectController = simpleDeckSelectController;
      this.deckConfirmationView.CharacterDetailRequested += this.OnCharacterDetailRequested;
      // SnappedToDeck gets two handlers. OnSnappedToDeck is added first, so the view model's
      // current deck is updated before DeckSnapped raises ChangeCurrentDeckID.
      this.SimpleDeckSelectController.SnappedToDeck += this.OnSnappedToDeck;
      this.SimpleDeckSelectController.CharacterDetailRequested += this.OnCharacterDetailRequested;
      this.SimpleDeckSelectController.SnappedToDeck += this.DeckSnapped;
      this.SimpleDeckSelectController.SwipeStarted += this.DeckSwipeStarted;
      this.SimpleDeckSelectController.FlickSnapStarted += this.DeckFlickSnapStarted;
      this.SimpleDeckSelectController.SnapToStarted += this.DeckSnapToStarted;
      this.SimpleDeckSelectController.CharacterTapped += this.ChildDeckCharacterTapped;
      // デッキをInitialize
      var initializer = this.SimpleDeckSelectController.GetInitializer(cachedResourceManager.ResourceCache, deckSelectionViewModel.DeckMap, deckID: deckID);
      TouchGuardManager.Guard("DeckSelectionController.InitializeDeck");
      // InitializeDeckDone fires only after the carousel initializer completes, and touch stays
      // guarded until then.
      Singleton<CoroutineManager>.Instance.StartCoroutine(initializer, () => {
        this.InitializeDeckDone();
        TouchGuardManager.Unguard("DeckSelectionController.InitializeDeck");
      });

      // Runs immediately, without waiting for the deck initializer to finish.
      base.OnInitialize();
    }

    /// <summary>
    /// Ignored while the carousel is snapping; otherwise it sets the detail toggle to off.
    /// </summary>
    public override void OnDetailButtonTapped()
    {
      if(!this.SimpleDeckSelectController.IsSnapping)
      {
        this.detailToggleButton.GetComponent<UIToggleButtonController>().On = false;
      }
    }
    #region Methods executed between states

    /// <summary>
    /// Touch is guarded during the 0.5 s fade-in of fadeInObject. When the fade ends, the callback
    /// runs and then the guard is lifted. The carousel, if present, is displayed right away.
    /// </summary>
    protected override IEnumerator GetDisplayEnumerator(Action callback)
    {
      TouchGuardManager.Guard("DeckSelectionController.Display");
      // window animation start
      var tween = TweenAlpha.Begin(this.fadeInObject, 0.5f, 1.0f);
      if(callback != null)
      {
        tween.AddOnFinished(() => {
          callback();
        });
      }
      tween.AddOnFinished(() => {
        TouchGuardManager.Unguard("DeckSelectionController.Display");
      });
      // initialize DeckController
      if(this.SimpleDeckSelectController != null)
      {
        this.SimpleDeckSelectController.Display();
      }
      yield return null;
    }

    /// <summary>
    /// Fades the whole screen to transparent in 0.3 s under a touch guard. The carousel is hidden
    /// and the back button deactivated at once, not after the fade.
    /// </summary>
    protected override IEnumerator GetHideEnumerator(Action callback)
    {
      TouchGuardManager.Guard("DeckSelectionController.Hide");
      var tween = TweenAlpha.Begin(this.gameObject, 0.3f, 0.0f);
      if(callback != null)
      {
        tween.AddOnFinished(() => {
          callback();
        });
      }
      tween.AddOnFinished(() => {
        TouchGuardManager.Unguard("DeckSelectionController.Hide");
      });
      // Hide subobject
      this.SimpleDeckSelectController.Hide();
      this.backButton.gameObject.SetActive(false);
      yield return null;
    }

    /// <summary>
    /// Fades the carousel and condition display to 0.01 and guards touch for AnimDuration plus 0.01
    /// s (0.21 s at the default 0.2). Then it deactivates only the carousel, leaving conditionGO
    /// active but nearly transparent.
    /// </summary>
    protected override IEnumerator SetDisableDeckSelectionParts()
    {
      TweenAlpha.Begin(this.SimpleDeckSelectController.gameObject, this.AnimDuration, 0.01f);
      TweenAlpha.Begin(this.conditionGO, this.AnimDuration, 0.01f);
      TouchGuardManager.Guard("DeckSelectionController.SetDisableDeckSelectionParts");
      yield return new WaitForSeconds(this.AnimDuration + 0.01f);
      TouchGuardManager.Unguard("DeckSelectionController.SetDisableDeckSelectionParts");
      this.SimpleDeckSelectController.gameObject.SetActive(false);
    }

    /// <summary>
    /// The carousel is activated before its fade-in so the tween is visible, and touch is guarded
    /// for the same 0.21 s.
    /// </summary>
    protected override IEnumerator SetEnableDeckSelectionParts()
    {
      // SimpleDeck
      this.SimpleDeckSelectController.gameObject.SetActive(true);
      TweenAlpha.Begin(this.SimpleDeckSelectController.gameObject, this.AnimDuration, 1f);
      TweenAlpha.Begin(this.conditionGO, this.AnimDuration, 1f);
      TouchGuardManager.Guard("DeckSelectionController.SetEnableDeckSelectionParts");
      yield return new WaitForSeconds(this.AnimDuration + 0.01f);
      TouchGuardManager.Unguard("DeckSelectionController.SetEnableDeckSelectionParts");
    }

    #endregion
  }
}
