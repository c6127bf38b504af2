/*
 * Drives the gacha portal screen as a state machine. It spawns the frame, background and banner
 * prefabs, then waits while the player looks at the portal. From there it leaves for the City
 * scene, hands over to the gacha top controller with the chosen banner, or reloads product data
 * and rebuilds itself. The scene parameter chooses between the animated portal entry and a direct
 * jump to the gacha top, which still passes through In but under a shown filter and a touch guard.
 * Each exit state calls Close on every spawned object and then polls IsClosed each frame before
 * moving on.
 */
using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Scene;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Login;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Gacha;
using Landetix.Model.Inventory;
using Landetix.Model.SceneParameter;
using Landetix.SceneRoot;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
    public class GachaPortalController : GachaStateMachineObjectBase<GachaPortalController, GachaPortalController.State>, IBackKeyAcceptable
    {
        [SerializeField]
        private GachaRoot gachaRoot;

        [SerializeField]
        private GachaTopController gachaTopCtrl;

        [SerializeField]
        private Transform backUITransform;

        [SerializeField]
        private Transform frontPanelTransfrom;

        [SerializeField]
        private Transform middleUITransform;

        [SerializeField]
        private Transform frontUITranform;

        /// <summary>
        /// Spawned in index order by SpawnObject. Index 0 must carry GachaPortalFrame and index 2
        /// GachaPortalBanner. Every entry needs an IGachaPortalObject and a GachaObjectBase
        /// component, because the exit states call Close and read IsClosed on each one.
        /// </summary>
        [SerializeField]
        private GameObject[] prefabObjects;

        /// <summary>
        /// Shown with zero duration for the direct jump to the gacha top, so the portal built
        /// underneath stays covered, then faded out over 0.1 seconds when that jump ends.
        /// </summary>
        [SerializeField]
        private AnimationObject backgroundFilter;

        /// <summary>
        /// Spawned portal objects in prefab order. PortalFrame and PortalBanner read fixed
        /// positions 0 and 2, so they only work after SpawnObject has filled the list.
        /// </summary>
        private List<GameObject> allObjectList = new List<GameObject>();

        /// <summary>
        /// Banner that ToGachaTop hands to the gacha top controller. It is set either by a banner
        /// click within the valid period or from the scene parameter on a direct jump.
        /// </summary>
        private GachaPortalBannerMasterEntry clickedPortalBannerMasterEntry;

        private GachaModel gachaModel;

        /// <summary>
        /// Set only when the product reload in UpdateProduct succeeds. DestroyAllObjects clears it,
        /// so it lasts from that success until OutForReload rebuilds the portal.
        /// </summary>
        private bool isProductUpdated;

        /// <summary>
        /// True from ToGachaTopDirectly until EndForTransitToGachaTopDirectly runs; while set, In
        /// goes on to OutForGachaTop instead of Wait.
        /// </summary>
        private bool isToGachaTopDirectly;

        /// <summary>
        /// Read in Initialize. On a direct jump, In takes the banner entry from it, and it is set
        /// to null when the jump ends.
        /// </summary>
        private GachaSceneParameter sceneParameter;

        public GachaPortalBanner PortalBanner
        {
            get
            {
                // Position 2 is the banner prefab. The frame's In state polls this to learn when
                // the banner has reached its wait state.
                return this.allObjectList[2].GetComponent<GachaPortalBanner>();
            }
        }

        public GachaPortalFrame PortalFrame
        {
            get
            {
                // Position 0 is the frame prefab, the one whose city button is wired in
                // SpawnObject.
                return this.allObjectList[0].GetComponent<GachaPortalFrame>();
            }
        }

        public bool IsGachaTutorial
        {
            get
            {
                return this.gachaRoot.IsGachaTutorial;
            }
        }

        /// <summary>
        /// Registers the controller as the back-key target and fires the portal start tutorial
        /// trigger. It then builds the states in the same order as the State enum declares them and
        /// picks the first state from the scene parameter.
        /// </summary>
        public override void Initialize()
        {
            HistoryManager.PushBackableElem(this);
            Singleton<TutorialDirector>.Instance.TryProgress(Landetix.Dao.MasterData.TutorialProcess.TutorialFlowTrigger.GachaPortalStart, null);
            this.stateList.Add(new GachaPortalController.StateIn());
            this.stateList.Add(new GachaPortalController.StateWait());
            this.stateList.Add(new GachaPortalController.StateOut());
            this.stateList.Add(new GachaPortalController.StateOutForGachaTop());
            this.stateList.Add(new GachaPortalController.StateToGachaTop());
            this.stateList.Add(new GachaPortalController.StateUpdateProduct());
            this.stateList.Add(new GachaPortalController.StateOutForReload());
            this.stateList.Add(new GachaPortalController.StateToGachaTopDirectly());
            this.stateMachine = new StateMachine<GachaPortalController>(this);
            this.gachaModel = ModelFacade.Get<GachaModel>();
            this.sceneParameter = SceneSwitcher.GetAndDestroyParam<GachaSceneParameter>();
            // No parameter or mode Portal gives the normal animated entry. Mode Top skips the portal
            // and goes straight to the gacha top.
            if (this.sceneParameter == null || this.sceneParameter.SceneTransitionMode == GachaSceneParameter.TransitionMode.Portal)
            {
                this.ChangeState(GachaPortalController.State.In);
                return;
            }
            // If the mode is neither Portal nor Top, no state is entered here.
            if (this.sceneParameter.SceneTransitionMode == GachaSceneParameter.TransitionMode.Top)
            {
                this.ChangeState(GachaPortalController.State.ToGachaTopDirectly);
            }
        }

        /// <summary>
        /// Only the idle Wait state reacts to the back key. Presses during entry or exit
        /// animations, reloads or the gacha top hand-over are ignored.
        /// </summary>
        public void Back()
        {
            if (!base.IsCurrentState(GachaPortalController.State.Wait))
            {
                return;
            }
            this.Close();
        }

        /// <summary>
        /// Instantiates each prefab under its layer and wires it to this controller and the shared
        /// GachaModel before calling its Initialize. The order matters because the frame reads
        /// GachaModel during its own setup.
        /// </summary>
        private void SpawnObject()
        {
            this.allObjectList.Clear();
            for (int i = 0; i < this.prefabObjects.Length; i++)
            {
                Transform parent = null;
                // Index 0 goes to the front UI layer, 1 to the front panel and 2 to the middle UI,
                // matching GachaPortalObject; any further index gets a null parent.
                switch (i)
                {
                    case 0:
                    {
                        parent = this.frontUITranform;
                        break;
                    }
                    case 1:
                    {
                        parent = this.frontPanelTransfrom;
                        break;
                    }
                    case 2:
                    {
                        parent = this.middleUITransform;
                        break;
                    }
                }
                GameObject spawnedObject = GachaUITools.SpawnPrefab(this.prefabObjects[i], parent);
                IGachaPortalObject portalObject = spawnedObject.GetComponent(typeof(IGachaPortalObject)) as IGachaPortalObject;
                portalObject.GachaPortalCtrl = this;
                portalObject.GachaModel = this.gachaModel;
                portalObject.Initialize(parent);
                // The frame's city button leaves for the City scene through Close and the Out
                // state, the same path the back key uses.
                if (i == 0)
                {
                    GachaPortalFrame portalFrame = spawnedObject.GetComponent<GachaPortalFrame>();
                    portalFrame.OnCityButtonClickAction = () => {
                        this.Close();
                    };
                }
                if (i == 2)
                {
                    GachaPortalBanner portalBanner = spawnedObject.GetComponent<GachaPortalBanner>();
                    // A banner outside its valid period is not opened. The player is offered the
                    // product reload popup instead.
                    portalBanner.OnBannerButtonClickedAction += (GachaPortalBannerMasterEntry e) => {
                        if (!e.IsValidPeriod)
                        {
                            this.ShowWarningPopupOnUpdateProduct();
                            return;
                        }
                        this.clickedPortalBannerMasterEntry = e;
                        this.ChangeState(GachaPortalController.State.OutForGachaTop);
                    };
                }
                this.allObjectList.Add(spawnedObject);
            }
            this.gachaRoot.SpawnGlowflyEffect();
        }

        /// <summary>
        /// Clearing isProductUpdated here ties the reload flag to the lifetime of the spawned
        /// objects.
        /// </summary>
        private void DestroyAllObjects()
        {
            foreach (GameObject allObject in this.allObjectList)
            {
                UnityEngine.Object.Destroy(allObject);
            }
            this.allObjectList.Clear();
            this.isProductUpdated = false;
        }

        private void SetAllObjectsActive(bool isActive)
        {
            foreach (GameObject allObject in this.allObjectList)
            {
                allObject.SetActive(isActive);
            }
        }

        public void ToStateIn()
        {
            this.ChangeState(GachaPortalController.State.In);
        }

        public override void Close()
        {
            this.ChangeState(GachaPortalController.State.Out);
        }

        /// <summary>
        /// The popup is skipped during the gacha tutorial. Otherwise its confirm callback starts
        /// the product reload.
        /// </summary>
        private void ShowWarningPopupOnUpdateProduct()
        {
            if (this.IsGachaTutorial)
            {
                return;
            }
            GachaUITools.ShowWarningPopupOnDataUpdated(Text.Get("gacha.update_product_warning_message", new object[0]), () => {
                this.ChangeState(GachaPortalController.State.UpdateProduct);
            });
        }

        /// <summary>
        /// Undoes what ToGachaTopDirectly set up. It fades the filter out, drops the used scene
        /// parameter, clears the direct flag and releases the touch guard under the same key.
        /// </summary>
        private void EndForTransitToGachaTopDirectly()
        {
            this.HideFilter(0.1f);
            this.sceneParameter = null;
            this.isToGachaTopDirectly = false;
            TouchGuardManager.Unguard("GachaSceneParameter.Top");
        }

        public void ShowFilter(float duration)
        {
            this.backgroundFilter.TweenAlpha(null, true, duration);
        }

        public void HideFilter(float duration)
        {
            this.backgroundFilter.TweenAlpha(null, false, duration);
        }

        private class StateIn : State<GachaPortalController>
        {
            public StateIn()
            {
            }

            /// <summary>
            /// Rebuilds the portal from scratch on every entry, so reaching In again after a failed
            /// reload or after OutForReload gives a freshly spawned set. Example: valid banners
            /// exist but no products are loaded, so the warning shows. On a direct jump this also
            /// ends the jump, leaving the flag false below, and the state moves to Wait instead of
            /// the gacha top.
            /// </summary>
            public override void Enter(GachaPortalController owner)
            {
                HudManager.ShowFooter(HudMode.Gacha, false);
                owner.DestroyAllObjects();
                owner.SpawnObject();
                List<GachaPortalBannerMasterEntry> validPeriodPortalBanner = owner.gachaModel.GetValidPeriodPortalBanner();
                if (validPeriodPortalBanner != null && validPeriodPortalBanner.Count > 0 && !owner.gachaModel.IsProductsExist)
                {
                    owner.ShowWarningPopupOnUpdateProduct();
                    if (owner.isToGachaTopDirectly)
                    {
                        owner.EndForTransitToGachaTopDirectly();
                    }
                }
                // Still set only on a direct jump that passed the product check. The banner comes
                // from the scene parameter, which is non-null here because ToGachaTopDirectly is
                // entered only for the Top mode.
                if (owner.isToGachaTopDirectly)
                {
                    owner.clickedPortalBannerMasterEntry = owner.sceneParameter.PortalBannerEntry;
                    owner.ChangeState(GachaPortalController.State.OutForGachaTop);
                    return;
                }
                owner.ChangeState(GachaPortalController.State.Wait);
            }

            public override void Execute(GachaPortalController owner)
            {
            }

            public override void Exit(GachaPortalController owner)
            {
            }
        }

        /// <summary>
        /// Idle state while the player browses. Back checks for it, and input arrives through the
        /// banner and city button callbacks.
        /// </summary>
        private class StateWait : State<GachaPortalController>
        {
            public StateWait()
            {
            }

            public override void Enter(GachaPortalController owner)
            {
            }

            public override void Execute(GachaPortalController owner)
            {
            }

            public override void Exit(GachaPortalController owner)
            {
            }
        }

        private class StateOut : State<GachaPortalController>
        {
            private bool isExecutedOut;

            private readonly string touchGuardKey;

            public StateOut() : base()
            {
                this.touchGuardKey = "GachaPortalController.StateOut";
            }

            /// <summary>
            /// Blocks touches while the objects animate out, and tells each one to close.
            /// </summary>
            public override void Enter(GachaPortalController owner)
            {
                TouchGuardManager.Guard(this.touchGuardKey);
                this.isExecutedOut = false;
                foreach (GameObject allObject in owner.allObjectList)
                {
                    allObject.GetComponent<GachaObjectBase>().Close();
                }
            }

            /// <summary>
            /// Polls every frame until each object reports IsClosed; with an empty list this passes
            /// at once. isExecutedOut limits the scene switch and tutorial trigger to one call
            /// while the state stays current.
            /// </summary>
            public override void Execute(GachaPortalController owner)
            {
                bool allClosed = true;
                foreach (GameObject allObject in owner.allObjectList)
                {
                    if (allObject.GetComponent<GachaObjectBase>().IsClosed)
                    {
                        continue;
                    }
                    allClosed = false;
                    break;
                }
                if (allClosed && !this.isExecutedOut)
                {
                    Singleton<TutorialDirector>.Instance.TryProgress(Landetix.Dao.MasterData.TutorialProcess.TutorialFlowTrigger.GachaPortalToCity, null);
                    SceneSwitcher.SwitchScene(Scenes.City, null, string.Empty);
                    TouchGuardManager.Unguard(this.touchGuardKey);
                    this.isExecutedOut = true;
                }
            }

            public override void Exit(GachaPortalController owner)
            {
            }
        }

        private class StateOutForGachaTop : State<GachaPortalController>
        {
            public StateOutForGachaTop()
            {
            }

            /// <summary>
            /// Closes the portal objects like Out, but without a touch guard.
            /// </summary>
            public override void Enter(GachaPortalController owner)
            {
                foreach (GameObject allObject in owner.allObjectList)
                {
                    allObject.GetComponent<GachaObjectBase>().Close();
                }
            }

            public override void Execute(GachaPortalController owner)
            {
                bool allClosed = true;
                foreach (GameObject allObject in owner.allObjectList)
                {
                    if (allObject.GetComponent<GachaObjectBase>().IsClosed)
                    {
                        continue;
                    }
                    allClosed = false;
                    break;
                }
                if (!allClosed)
                {
                    return;
                }
                // Once all objects are closed they are destroyed before the hand-over to the gacha
                // top.
                owner.DestroyAllObjects();
                owner.ChangeState(GachaPortalController.State.ToGachaTop);
            }

            public override void Exit(GachaPortalController owner)
            {
            }
        }

        private class StateToGachaTop : State<GachaPortalController>
        {
            public StateToGachaTop()
            {
            }

            /// <summary>
            /// clickedPortalBannerMasterEntry comes either from a banner click or from the scene
            /// parameter. Outside the tutorial, only the Normal and Box product types have a
            /// launch here.
            /// </summary>
            public override void Enter(GachaPortalController owner)
            {
                owner.SetAllObjectsActive(false);
                if (!owner.IsGachaTutorial)
                {
                    if (owner.clickedPortalBannerMasterEntry.ProductType == Landetix.Dao.MasterData.ProductType.Normal)
                    {
                        owner.gachaTopCtrl.LaunchAllObjectsWithItemSetComm(owner.clickedPortalBannerMasterEntry);
                    }
                    else if (owner.clickedPortalBannerMasterEntry.ProductType == Landetix.Dao.MasterData.ProductType.Box)
                    {
                        owner.gachaTopCtrl.LaunchAllObjectsForBoxGacha(owner.clickedPortalBannerMasterEntry);
                    }
                }
                else
                {
                    owner.gachaTopCtrl.LaunchAllObjectsForTutorial(owner.clickedPortalBannerMasterEntry);
                }
                // Pushing the top controller makes it the back-key target while the gacha top is
                // shown; the portal itself stays in this state.
                HistoryManager.PushBackableElem(owner.gachaTopCtrl);
                // On a direct jump the filter is lifted only now, after the top has been launched.
                if (owner.isToGachaTopDirectly)
                {
                    owner.EndForTransitToGachaTopDirectly();
                }
                Singleton<TutorialDirector>.Instance.TryProgress(Landetix.Dao.MasterData.TutorialProcess.TutorialFlowTrigger.GachaTopStart, null);
            }

            public override void Execute(GachaPortalController owner)
            {
            }

            public override void Exit(GachaPortalController owner)
            {
            }
        }

        private class StateToGachaTopDirectly : State<GachaPortalController>
        {
            public StateToGachaTopDirectly()
            {
            }

            /// <summary>
            /// Sets the direct flag, blocks touches and shows the filter with zero duration. It
            /// then runs the normal In path, so the portal is still built underneath before the
            /// hand-over.
            /// </summary>
            public override void Enter(GachaPortalController owner)
            {
                owner.isToGachaTopDirectly = true;
                TouchGuardManager.Guard("GachaSceneParameter.Top");
                owner.ShowFilter(0f);
                owner.ChangeState(GachaPortalController.State.In);
            }

            public override void Execute(GachaPortalController owner)
            {
            }

            public override void Exit(GachaPortalController owner)
            {
            }
        }

        private class StateUpdateProduct : State<GachaPortalController>
        {
            private IJob loadGachaProducts;

            private LoadingIndicator loadingIndicator;

            private readonly string touchGuardKey;

            public StateUpdateProduct()
            {
                this.touchGuardKey = "GachaPortalController.StateUpdateProduct";
            }

            /// <summary>
            /// Clears the cached gacha products and reloads them as a job. It shows a loading
            /// indicator and the HUD filter and blocks touches until the job finishes.
            /// </summary>
            public override void Enter(GachaPortalController owner)
            {
                this.loadGachaProducts = LoadProductsInfo.RemoveGachaProductsCacheAndReload();
                JobManager.Run(this.loadGachaProducts);
                this.loadingIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
                HudManager.Filter.Show(null);
                TouchGuardManager.Guard(this.touchGuardKey);
            }

            /// <summary>
            /// Waits for the job to finish. Whatever the result, the indicator, filter and guard
            /// are released and GachaModel is reinitialised. Success goes to OutForReload to
            /// rebuild both the portal and the gacha top; failure only logs and returns to In,
            /// which respawns the portal.
            /// </summary>
            public override void Execute(GachaPortalController owner)
            {
                if (!this.loadGachaProducts.IsDone)
                {
                    return;
                }
                if (this.loadGachaProducts.IsSuccess)
                {
                    owner.isProductUpdated = true;
                }
                else if (!this.loadGachaProducts.IsSuccess)
                {
                    Debug.LogError(this.loadGachaProducts.ErrorObj);
                }
                this.loadingIndicator.Close();
                HudManager.Filter.Hide(null);
                TouchGuardManager.Unguard(this.touchGuardKey);
                owner.gachaModel.ReInitialize();
                owner.ChangeState(owner.isProductUpdated ? GachaPortalController.State.OutForReload : GachaPortalController.State.In);
            }

            public override void Exit(GachaPortalController owner)
            {
            }
        }

        private class StateOutForReload : State<GachaPortalController>
        {
            public StateOutForReload()
            {
            }

            /// <summary>
            /// Entered only after a successful reload, so isProductUpdated is true on arrival.
            /// </summary>
            public override void Enter(GachaPortalController owner)
            {
                foreach (GameObject allObject in owner.allObjectList)
                {
                    allObject.GetComponent<GachaObjectBase>().Close();
                }
            }

            /// <summary>
            /// Once every object is closed, this destroys and reinitialises the gacha top
            /// controller's objects. It then destroys the portal's own objects, which clears the
            /// flag, and returns to In to respawn them.
            /// </summary>
            public override void Execute(GachaPortalController owner)
            {
                bool allClosed = true;
                foreach (GameObject allObject in owner.allObjectList)
                {
                    if (allObject.GetComponent<GachaObjectBase>().IsClosed)
                    {
                        continue;
                    }
                    allClosed = false;
                    break;
                }
                if (!allClosed || !owner.isProductUpdated)
                {
                    return;
                }
                owner.gachaTopCtrl.DestroyAllObjects();
                owner.gachaTopCtrl.Initialize();
                owner.DestroyAllObjects();
                owner.ChangeState(GachaPortalController.State.In);
            }

            public override void Exit(GachaPortalController owner)
            {
            }
        }

        /// <summary>
        /// Names the spawn positions used in SpawnObject and by PortalFrame and PortalBanner: Frame
        /// 0, Background 1, Banner 2.
        /// </summary>
        private enum GachaPortalObject
        {
            Frame,
            Background,
            Banner
        }

        /// <summary>
        /// Declared in the same order in which Initialize adds the states to stateList.
        /// </summary>
        public enum State
        {
            In,
            Wait,
            Out,
            OutForGachaTop,
            ToGachaTop,
            UpdateProduct,
            OutForReload,
            ToGachaTopDirectly
        }
    }
}
