/*
 * Assembles the deck selection screen in stages. BuildEnumerator runs the reward, enemy units,
 * helper list and deck confirmation builders in parallel and counts their completion callbacks. It
 * then instantiates either the normal or the limited screen prefab and hands it the built
 * sub-views. The chosen controller raises InitializeDeckDone when its deck is ready, and that
 * passes the screen root to the callback given to BuildEnumerator. Initialize must run before
 * BuildEnumerator; Dispose destroys both the sub-views and the screen root.
 */
using System.Collections;
using TeldaRel;
using UnityEngine;
using Landetix.Model.WorldMap;
using Landetix.Model.WorldMap.RewardDetail;
using Landetix.GameComponent.WorldMap.RewardDetail;
using Landetix.Model.WarField;
using Landetix.GameComponent.WorldMap.EnemyUnitsDetail;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.Friend;
using Landetix.Model.Deck;
using Landetix.GameComponent.Common;
using System.Collections.Generic;
using Landetix.Library;
using Landetix.Model;

namespace Landetix.GameComponent.WorldMap
{
  /// <summary>
  /// Only three of the five sibling builders are enforced here. HelperListViewBuilder and
  /// DeckConfirmationViewBuilder must be added to the same GameObject separately, because
  /// Initialize fetches them with GetComponent.
  /// </summary>
  [RequireComponent(typeof(RewardDetailViewBuilder))]
  [RequireComponent(typeof(EnemyUnitsCellViewBuilder))]
  [RequireComponent(typeof(EnemyUnitsDetailViewBuilder))]
  public class DeckSelectionViewBuilder : GameBehaviour
  {
    /// <summary>
    /// Root prefab and deck-list prefab for the normal screen. The limited pair below plays the
    /// same roles.
    /// </summary>
    [SerializeField]
    private GameObject deckSelectionPrefab;
    [SerializeField]
    private GameObject simpleDeckSelectPrefab;
    [SerializeField]
    private GameObject limitedDeckSelectionPrefab;
    [SerializeField]
    private GameObject limitedDeckSelectPrefab;

    
    private RewardDetailViewBuilder rewardDetailViewBuilder;
    private EnemyUnitsDetailViewBuilder enemyUnitsDetailViewBuilder;
    private EnemyUnitsCellViewBuilder enemyUnitsCellViewBuilder;
    private HelperListViewBuilder helperListViewBuilder;
    private DeckConfirmationViewBuilder deckConfirmationViewBuilder;

    private CachedResourceManager cachedResourceManager;
    private DeckSelectionViewModel deckSelectionViewModel;

    private RewardDetailController rewardDetailController;
    private EnemyUnitsDetailController enemyUnitsDetailController;
    private HelperListView helperListView;
    private DeckConfirmationView deckConfirmationView;

    /// <summary>
    /// Root of the built screen. Each build replaces it, and Dispose destroys it.
    /// </summary>
    private GameObject baseGameObject;
    /// <summary>
    /// Caches the view model and the sibling builders, all of which BuildEnumerator reads.
    /// </summary>
    public void Initialize(CachedResourceManager cachedResourceManager, DeckSelectionViewModel deckSelectionViewModel)
    {
      this.cachedResourceManager = cachedResourceManager;
      this.deckSelectionViewModel = deckSelectionViewModel;
      rewardDetailViewBuilder = this.GetComponent<RewardDetailViewBuilder>();
      enemyUnitsDetailViewBuilder = this.GetComponent<EnemyUnitsDetailViewBuilder>();
      enemyUnitsCellViewBuilder = this.GetComponent<EnemyUnitsCellViewBuilder>();
      helperListViewBuilder = this.GetComponent<HelperListViewBuilder>();
      deckConfirmationViewBuilder = this.GetComponent<DeckConfirmationViewBuilder>();
    }

    public IEnumerator BuildEnumerator(System.Action<GameObject> onComplete, byte deckID)
    {
      // Without a view model nothing is built, and any earlier screen root is destroyed so that no
      // stale screen remains.
      if(this.deckSelectionViewModel == null)
      {
        if(this.baseGameObject != null)
        {
          Destroy(baseGameObject);
        }
        yield break;
      }
      
      var rewardViewModel = new WarFieldRewardDetailViewModelBuilder().BuildByWarFieldModel(this.deckSelectionViewModel.WarFieldModel);
      var helperListViewCondition = new HelperListViewCondition(deckSelectionViewModel.WarFieldModel);
      // Helper retrieval starts here so that it runs while the sub-views are being built.
      helperListViewCondition.StartRetrieveHelperList();

      // Each expected callback adds one to waitCount before its initializer is queued, and each
      // callback adds one to waitedCount. With four builders plus the parallel runner's own
      // completion, waitCount ends at 5, and the loop below exits once all 5 callbacks have fired.
      int waitCount = 0;
      int waitedCount = 0;
      waitCount++;
      var initializers = new List<IEnumerator>();
      Debug.Log("DeckSelectionViewBuilder BuildEnumerator");
      initializers.Add(
        this.rewardDetailViewBuilder.BuildInitializer(this.gameObject, rewardViewModel, (controller) =>
        {
          this.rewardDetailController = controller; 
          waitedCount++;
          Debug.Log("RewardDetailViewBuilder BuildEnumerator Done");
        }));
      var enemyDeck = new EnemyDeckFactory().CreateDeck(this.deckSelectionViewModel.WarFieldModel.ID, 2, null);

      waitCount++;
      initializers.Add(this.enemyUnitsDetailViewBuilder.BuildEnumerator(this.gameObject, enemyDeck, this.enemyUnitsCellViewBuilder, (controller) =>
      {
        this.enemyUnitsDetailController = controller;
        waitedCount++;
        Debug.Log("EnemyUnitsDetailViewBuilder BuildEnumerator Done");
      }));

      waitCount++;
      initializers.Add(this.helperListViewBuilder.BuildEnumerator(this.gameObject, cachedResourceManager.ResourceCache, helperListViewCondition, (helperListView) => 
      {
        this.helperListView = helperListView;
        waitedCount++;
        Debug.Log("HelperListView BuildEnumerator Done");
      }));

      waitCount++;
      initializers.Add(this.deckConfirmationViewBuilder.BuildEnumerator(this.gameObject, cachedResourceManager.ResourceCache, (deckConfirmationView) => 
      {
        this.deckConfirmationView = deckConfirmationView;
        waitedCount++;
        Debug.Log("DeckConfirmationView BuildEnumerator Done");
      }));

      waitCount++;
      // Runs all four initializers together. Its completion callback is the fifth count.
      TeldaRel.Singleton<CoroutineManager>.Instance.StartCoroutineParallelly(initializers, () => 
      {
        waitedCount++;
      });

      // Polls once per frame. The sub-view fields are set only after their callbacks have run.
      while(waitedCount < waitCount)
      {
        yield return null;
      }
      
      // The screen type follows HasLimitedMaster, the same test Dispose uses to find the
      // controller to unsubscribe.
      if (!this.deckSelectionViewModel.HasLimitedMaster())
      {
        StartCoroutine(this.DefaultDeckBuildRoutine(onComplete, deckID, helperListViewCondition));
      }
      else
      {
        StartCoroutine(this.LimitedDeckBuildRoutine(onComplete, deckID, helperListViewCondition));
      }
    }

    /// <summary>
    /// Builds the limited screen. Unlike the normal routine, it gives its controller no deck ID.
    /// </summary>
    private IEnumerator LimitedDeckBuildRoutine(
      System.Action<GameObject> onComplete, 
      byte deckID, 
      HelperListViewCondition helperListViewCondition)
    {
      this.baseGameObject = NGUITools.AddChild(this.gameObject, this.limitedDeckSelectionPrefab);
      var limitedDeckSelect = NGUITools.AddChild(baseGameObject, this.limitedDeckSelectPrefab);
      // Anchors the deck list to the root so that it follows the root's layout.
      limitedDeckSelect.GetComponent<UIWidget>().SetAnchor(baseGameObject);
      var limitedDeckSelectController = limitedDeckSelect.GetComponent<LimitedDeckSelectController>();

      limitedDeckSelectController.SetScrollViewPanelDepth(6);

      var limitedDeckSelectionController = this.baseGameObject.GetComponent<LimitedDeckSelectionController>();
      limitedDeckSelectionController.Initialize(this.cachedResourceManager,
                                        this.deckSelectionViewModel,
                                        this.rewardDetailController,
                                        this.enemyUnitsDetailController,
                                        this.helperListView,
                                        helperListViewCondition,
                                        this.deckConfirmationView,
                                        limitedDeckSelectController);

      // The completion callback is stored here and invoked only when the controller raises
      // InitializeDeckDone, not when this routine ends.
      limitedDeckSelectionController.InitializeDeckDone += this.OnDeckInitialized;
      this.buildCompletedCallback = onComplete;
      yield break;
    }

    private IEnumerator DefaultDeckBuildRoutine(
      System.Action<GameObject> onComplete, 
      byte deckID, 
      HelperListViewCondition helperListViewCondition)
    {
      this.baseGameObject = NGUITools.AddChild(this.gameObject, this.deckSelectionPrefab);
      var simpleDeckSelect = NGUITools.AddChild(this.baseGameObject, this.simpleDeckSelectPrefab);
      simpleDeckSelect.GetComponent<UIWidget>().SetAnchor(this.baseGameObject);
      var simpleDeckSelectController = simpleDeckSelect.GetComponent<SimpleDeckSelectController>();

      simpleDeckSelectController.SetScrollViewPanelDepth(6);

      var deckSelectionController = this.baseGameObject.GetComponent<DeckSelectionController>();
      // The deck ID tells the controller which deck to show first.
      deckSelectionController.Initialize(this.cachedResourceManager,
                                        this.deckSelectionViewModel,
                                        this.rewardDetailController,
                                        this.enemyUnitsDetailController,
                                        this.helperListView,
                                        helperListViewCondition,
                                        this.deckConfirmationView,
                                        simpleDeckSelectController,
                                        deckID);

      deckSelectionController.InitializeDeckDone += this.OnDeckInitialized;
      this.buildCompletedCallback = onComplete;
      yield break;
    }

    /// <summary>
    /// Destroys each sub-view through its builder, then the screen root.
    /// </summary>
    public void Dispose()
    {
      this.rewardDetailViewBuilder.DestroyRewardDetailView();
      enemyUnitsCellViewBuilder.DestroyCells();
      enemyUnitsDetailViewBuilder.DestroyRewardDetailView();
      helperListViewBuilder.DestroyHelperListView();
      deckConfirmationViewBuilder.DestroyDeckConfrimationView();
      this.GameObjectDispose();
    }

    private void GameObjectDispose()
    {
      // Nothing is unsubscribed or destroyed if no screen was built.
      if (this.baseGameObject == null)
      {
        return;
      }
      // Unsubscribes from the same controller type the build chose before destroying the root.
      if (deckSelectionViewModel.HasLimitedMaster())
      {
        this.baseGameObject.GetComponent<LimitedDeckSelectionController>().InitializeDeckDone -= this.OnDeckInitialized;
      }
      else
      {
      this.baseGameObject.GetComponent<DeckSelectionController>().InitializeDeckDone -= this.OnDeckInitialized;
      }
      Destroy(this.baseGameObject);
    }

    /// <summary>
    /// Set by the build routines. OnDeckInitialized passes it the screen root.
    /// </summary>
    System.Action<GameObject> buildCompletedCallback;
    void OnDeckInitialized()
    {
      this.buildCompletedCallback(this.baseGameObject);
    }

    void Start()
    {

    }

    void Update()
    {

    }

  }
}
