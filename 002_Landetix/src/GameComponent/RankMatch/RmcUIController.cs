/*
 * Builds and owns the rank-match UI pieces on demand. Most view controllers are loaded from a
 * Resources prefab, added as an NGUI child of this GameObject, initialized and cached in a field
 * the first time their property is read. Awake publishes the first instance through the static
 * Instance property, and the view controllers use it to reach shared pieces such as the background
 * blur. InitializeController must run before the top, prepare and ranking views are first read,
 * because they receive the resource cache when they are created. ClearAllUICache destroys the
 * cached views and nulls their fields, so later reads build fresh ones.
 */
using UnityEngine;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// Scene-level hub reached through Instance. It holds one lazily built controller per
    /// rank-match view, plus two references assigned in the inspector.
    /// </summary>
    public class RmcUIController : GameBehaviour
    {
        /// <summary>
        /// Cached UIRoot on this GameObject, filled on the first read of Root.
        /// </summary>
        private UIRoot __root;
        [SerializeField]
        private UIPanel dialogPanel;

        /// <summary>
        /// Set by the first Awake to run; later copies of this component leave it unchanged.
        /// </summary>
        private static RmcUIController instance = null;

        /// <summary>
        /// Each of these fields stays null until its property getter first runs. Most have a
        /// matching Is...Instantiated property that reads the field directly to tell whether the
        /// view exists without creating it.
        /// </summary>
        private RmcHeaderController __headerCtrl;
        private RmcFooterController __footerCtrl;
        private RmcTitleCutInController __uiTitleCtrl;
        private RmcUIOpeningController __uiOpeningCtrl;
        private RmcUIAdvanceController __uiAdvanceCtrl;
        private RmcUITimeLimitController __uiTimeLimitCtrl;
        private RmcUITopControler __uiTopCtrl;
        private RmcUnitSelectionTagsController __unitSelectionTagsCtrl;
        private RmcUIPrepareController __uiPrepareCtrl;
        private RmcUIStormController __uiStormCtrl;
        private RmcUIBackGroundBlurController __uiBackGroundBlurCtrl;
        private RmcUIOutOfEventPeriodController __uiOutOfEventPeriodCtrl;
        private RmcUIEndEventPeriodController __uiEndEventPeriodCtrl;
        private RmcUIRankingController __uiRankingCtrl;
        /// <summary>
        /// Assigned in the inspector rather than built on demand, and handed out as is by
        /// AfterSceneLoadBGCtrl.
        /// </summary>
        [SerializeField]
        private RmcAfterSceneLoadBGController afterSceneLoadBGCtrl;

        /// <summary>
        /// Copied from CachedResourceManager by InitializeController and null before that. The top,
        /// prepare and ranking views take whatever value it holds at the moment they are first
        /// built.
        /// </summary>
        private IResourceCache resourceCache;


        public UIRoot Root
        {
            get
            {
                // GetComponent runs only while the cache is empty, so later reads skip the
                // component lookup.
                if(__root == null)
                    __root = GetComponent<UIRoot>();
                return __root;
            }
        }

        public UIPanel DialogPanel
        {
            get { return dialogPanel; }
        }

        public RmcHeaderController HeaderCtrl
        {
            get
            {
                // Builds the header only on first access. It loads the prefab, instantiates it,
                // takes its controller and initializes it; every later read returns the cached
                // field.
                if (__headerCtrl == null)
                {
                    var headerPrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/HeaderContainer");
                    // NGUITools.AddChild instantiates the prefab as a child of this GameObject, so
                    // the view sits inside this UI hierarchy.
                    var go = NGUITools.AddChild(gameObject, headerPrefab);
                    __headerCtrl = go.GetComponent<RmcHeaderController>();
                    // The battle power model is read from RmcGlobalDataCache at creation time, so
                    // the global data cache must be ready before the header is first accessed.
                    __headerCtrl.Initialize(RmcGlobalDataCache.Instance.BattlePowerModel);
                }
                return __headerCtrl;
            }
        }

        public RmcFooterController FooterCtrl
        {
            get
            {
                // Same build-once pattern as the header, using the footer prefab and the same
                // model source.
                if (__footerCtrl == null)
                {
                    var footerPrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/FooterContainer");
                    var go = NGUITools.AddChild(gameObject, footerPrefab);
                    __footerCtrl = go.GetComponent<RmcFooterController>();
                    __footerCtrl.Initialize(RmcGlobalDataCache.Instance.BattlePowerModel);
                }
                return __footerCtrl;
            }
        }

        public RmcTitleCutInController UITitleCtrl
        {
            get
            {
                // Unlike the other lazily built views, the title cut-in and the time-limit view
                // are created here without an Initialize call.
                if (__uiTitleCtrl == null)
                {
                    var titlePrefab = Resources.Load<GameObject>("Prefabs/RankMatch/Title/RankMatchTitleCutin");
                    var go = NGUITools.AddChild(gameObject, titlePrefab);
                    __uiTitleCtrl = go.GetComponent<RmcTitleCutInController>();
                }
                return __uiTitleCtrl;
            }
        }

        public RmcUIOpeningController UIOpeningCtrl
        {
            get
            {
                if (__uiOpeningCtrl == null)
                {
                    var openingPrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/OpeningContainer");
                    var go = NGUITools.AddChild(gameObject, openingPrefab);
                    __uiOpeningCtrl = go.GetComponent<RmcUIOpeningController>();
                    // Initialize on the opening view only prepares anchors and marks it hidden;
                    // its content arrives later through Setup.
                    __uiOpeningCtrl.Initialize();
                }
                return __uiOpeningCtrl;
            }
        }

        public RmcUIAdvanceController UIAdvanceCtrl
        {
            get
            {
                if (__uiAdvanceCtrl == null)
                {
                    var advancePrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/AdvanceViewContainer");
                    var go = NGUITools.AddChild(gameObject, advancePrefab);
                    __uiAdvanceCtrl = go.GetComponent<RmcUIAdvanceController>();
                    // The header, footer, advance and prepare views each receive
                    // RmcGlobalDataCache.Instance.BattlePowerModel as it stands when that view is
                    // created.
                    __uiAdvanceCtrl.Initialize(RmcGlobalDataCache.Instance.BattlePowerModel);
                }
                return __uiAdvanceCtrl;
            }
        }

        public RmcUITimeLimitController UITimeLimitCtrl
        {
            get
            {
                if (__uiTimeLimitCtrl == null)
                {
                    var timeLimitPrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/TimeLimitContainer");
                    var go = NGUITools.AddChild(gameObject, timeLimitPrefab);
                    __uiTimeLimitCtrl = go.GetComponent<RmcUITimeLimitController>();
                }
                return __uiTimeLimitCtrl;
            }
        }

        public RmcUITopControler UITopCtrl
        {
            get
            {
                if (__uiTopCtrl == null)
                {
                    var topPrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/MainViewUIContainer");
                    var go = NGUITools.AddChild(gameObject, topPrefab);
                    __uiTopCtrl = go.GetComponent<RmcUITopControler>();
                    // Passes the resourceCache field as it is now, which is still null if
                    // InitializeController has not run yet.
                    __uiTopCtrl.Initialize(resourceCache);
                }
                return __uiTopCtrl;
            }
        }

        public RmcUnitSelectionTagsController UnitSelectionTagsCtrl
        {
            get
            {
                if (__unitSelectionTagsCtrl == null)
                {
                    var unitSelectionTagsPrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/ChooseUnitBtnContainer");
                    var go = NGUITools.AddChild(gameObject, unitSelectionTagsPrefab);
                    __unitSelectionTagsCtrl = go.GetComponent<RmcUnitSelectionTagsController>();

                    // The tag container is initialized with no arguments and depends on neither
                    // the cache nor the model.
                    __unitSelectionTagsCtrl.Initialize();
                }
                return __unitSelectionTagsCtrl;
            }
        }

        public RmcUIPrepareController UIPrepareCtrl
        {
            get
            {
                if (__uiPrepareCtrl == null)
                {
                    var preparePrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/StandbyViewUIContainer");
                    var go = NGUITools.AddChild(gameObject, preparePrefab);
                    __uiPrepareCtrl = go.GetComponent<RmcUIPrepareController>();
                    // Needs both the resource cache and the battle power model, so
                    // InitializeController and the global data cache must both be ready before the
                    // first access.
                    __uiPrepareCtrl.Initialize(resourceCache, RmcGlobalDataCache.Instance.BattlePowerModel);
                }
                return __uiPrepareCtrl;
            }
        }

        public RmcUIStormController UIStormCtrl
        {
            get
            {
                if (__uiStormCtrl == null)
                {
                    var stormPrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/StormContainer");
                    var go = NGUITools.AddChild(gameObject, stormPrefab);
                    __uiStormCtrl = go.GetComponent<RmcUIStormController>();
                    __uiStormCtrl.Initialize();
                }
                return __uiStormCtrl;
            }
        }
        public RmcUIBackGroundBlurController UIBackGroundBlurCtrl
        {
            get
            {
                // The blur is also created indirectly: the end-event and out-of-event views call
                // its Setup and Show through Instance, which builds it here on first use.
                if (__uiBackGroundBlurCtrl == null)
                {
                    var backGroundBlurPrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/BGBlurredContainer");
                    var go = NGUITools.AddChild(gameObject, backGroundBlurPrefab);
                    __uiBackGroundBlurCtrl = go.GetComponent<RmcUIBackGroundBlurController>();
                    __uiBackGroundBlurCtrl.Initialize();
                }
                return __uiBackGroundBlurCtrl;
            }
        }

        public RmcUIOutOfEventPeriodController UIOutOfEventPeriodCtrl
        {
            get
            {
                if (__uiOutOfEventPeriodCtrl == null)
                {
                    var outOfEventPeriodPrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/TimeOutContainer");
                    var go = NGUITools.AddChild(gameObject, outOfEventPeriodPrefab);
                    __uiOutOfEventPeriodCtrl = go.GetComponent<RmcUIOutOfEventPeriodController>();
                    // That view's Initialize deactivates its own GameObject, so it stays hidden
                    // until its Setup and Show are called.
                    __uiOutOfEventPeriodCtrl.Initialize();
                }
                return __uiOutOfEventPeriodCtrl;
            }
        }

        public RmcUIEndEventPeriodController UIEndEventPeriodCtrl
        {
            get
            {
                if (__uiEndEventPeriodCtrl == null)
                {
                    var endEventPeriodPrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/EventEndUIContainer");
                    var go = NGUITools.AddChild(gameObject, endEventPeriodPrefab);
                    __uiEndEventPeriodCtrl = go.GetComponent<RmcUIEndEventPeriodController>();
                    // Like the out-of-event view, the end-event view is hidden by its own
                    // Initialize right after it is built.
                    __uiEndEventPeriodCtrl.Initialize();
                }
                return __uiEndEventPeriodCtrl;
            }
        }

        public RmcUIRankingController UIRankingCtrl
        {
            get
            {
                if (__uiRankingCtrl == null)
                {
                    var rankingPrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/RankingListUIContainer");
                    var go = NGUITools.AddChild(gameObject, rankingPrefab);
                    __uiRankingCtrl = go.GetComponent<RmcUIRankingController>();
                    // The ranking list is the third view that takes the resource cache at
                    // creation.
                    __uiRankingCtrl.Initialize(resourceCache);
                }
                return __uiRankingCtrl;
            }
        }

        /// <summary>
        /// Checks the field instead of calling HeaderCtrl, so asking never instantiates the prefab;
        /// the same holds for the other Is...Instantiated properties.
        /// </summary>
        public bool IsHeaderCtrlInstantiated
        {
            get { return (__headerCtrl != null); }
        }

        public bool IsFooterCtrlInstantiated
        {
            get { return (__footerCtrl != null); }
        }

        public bool IsUIOpeningCtrlInstantiated
        {
            get { return __uiOpeningCtrl != null; }
        }

        public bool IsUIAdvanceCtrlInstantiated
        {
            get { return __uiAdvanceCtrl != null; }
        }

        public bool IsUITopCtrlInstantiated
        {
            get { return __uiTopCtrl != null; }
        }

        public bool IsUnitSelectionTagsCtrlInstantiated
        {
            get { return __unitSelectionTagsCtrl != null; }
        }

        public bool IsUIPrepareCtrlInstantiated
        {
            get { return __uiPrepareCtrl != null; }
        }

        public bool IsUIStormCtrlInstantiated
        {
            get { return __uiStormCtrl != null; }
        }

        public bool IsUIBackGroundBlurInstantiated
        {
            get { return __uiBackGroundBlurCtrl != null; }
        }

        public bool IsUIOutOfEventPeriodCtrlInstantiated
        {
            get { return __uiOutOfEventPeriodCtrl != null; }
        }

        public bool IsUIEndEventPeriodCtrlInstantiated
        {
            get { return __uiEndEventPeriodCtrl != null; }
        }

        public bool IsUIRankingCtrlInstantiated
        {
            get { return __uiRankingCtrl != null; }
        }

        public RmcAfterSceneLoadBGController AfterSceneLoadBGCtrl
        {
            get { return afterSceneLoadBGCtrl; }
        }

        /// <summary>
        /// The same reference that was handed to the top, prepare and ranking views, exposed for
        /// other callers.
        /// </summary>
        public IResourceCache ResourceCache
        {
            get { return resourceCache; }
        }

        /// <summary>
        /// Returns the instance registered in Awake, which is null before any RmcUIController has
        /// woken.
        /// </summary>
        public static RmcUIController Instance
        {
            get { return instance; }
        }

        private void Awake()
        {
            // A later copy logs a warning and returns, so Instance keeps pointing at the first
            // controller while the later one stays in the scene.
            if (instance != null)
            {
                Debug.LogWarning("RmUIController is already initialized.");
                return;
            }

            instance = this;
        }

        /// <summary>
        /// Call this before the first read of UITopCtrl, UIPrepareCtrl or UIRankingCtrl. Those
        /// getters hand the cache to the new view only once, at creation.
        /// </summary>
        public void InitializeController()
        {
            resourceCache = CachedResourceManager.Instance.ResourceCache;
        }

        /// <summary>
        /// Tears down the built views via ClearAllUICache; it leaves resourceCache and Instance
        /// set.
        /// </summary>
        public void FinalizeController()
        {
            ClearAllUICache();
        }

        /// <summary>
        /// For each view that exists, asks it to clear and destroy itself and then nulls the field.
        /// Nulling the field is what makes the matching getter rebuild the view and its
        /// Is...Instantiated flag read false. A second call does nothing for fields that are
        /// already null.
        /// </summary>
        public void ClearAllUICache()
        {
            if (__headerCtrl != null)
            {
                __headerCtrl.ClearAndDestroySelf();
                // Without this reset the getter would keep returning the controller that was just
                // destroyed.
                __headerCtrl = null;
            }
            if (__footerCtrl != null)
            {
                __footerCtrl.ClearAndDestroySelf();
                __footerCtrl = null;
            }
            if (__uiOpeningCtrl != null)
            {
                __uiOpeningCtrl.ClearAndDestroySelf();
                __uiOpeningCtrl = null;
            }
            if (__uiAdvanceCtrl != null)
            {
                __uiAdvanceCtrl.ClearAndDestroySelf();
                __uiAdvanceCtrl = null;
            }
            if (__uiTopCtrl != null)
            {
                __uiTopCtrl.ClearAndDestroySelf();
                __uiTopCtrl = null;
            }
            if (__unitSelectionTagsCtrl != null)
            {
                __unitSelectionTagsCtrl.ClearAndDestroySelf();
                __unitSelectionTagsCtrl = null;
            }
            if (__uiPrepareCtrl != null)
            {
                __uiPrepareCtrl.ClearAndDestroySelf();
                __uiPrepareCtrl = null;
            }
            if (__uiStormCtrl != null)
            {
                __uiStormCtrl.ClearAndDestroySelf();
                __uiStormCtrl = null;
            }
            if (__uiBackGroundBlurCtrl != null)
            {
                __uiBackGroundBlurCtrl.ClearAndDestroySelf();
                __uiBackGroundBlurCtrl = null;
            }
            if (__uiOutOfEventPeriodCtrl != null)
            {
                __uiOutOfEventPeriodCtrl.ClearAndDestroySelf();
                __uiOutOfEventPeriodCtrl = null;
            }
            if (__uiEndEventPeriodCtrl != null)
            {
                __uiEndEventPeriodCtrl.ClearAndDestroySelf();
                __uiEndEventPeriodCtrl = null;
            }
            if (__uiRankingCtrl != null)
            {
                __uiRankingCtrl.ClearAndDestroySelf();
                __uiRankingCtrl = null;
            }
        }
    }
}
