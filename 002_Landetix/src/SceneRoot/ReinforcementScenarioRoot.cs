/*
 * Runs the reinforcement scenario screen, which moves the player between a scenario list, a war
 * field list and a deck selection view, each owned by a facade component on the same object.
 * Initialize consumes the scene parameter and wires the facades' events back into this root, then
 * runs the initializer, which sets the background and calls ShowScenarioList. Without a parameter
 * the list opens once the background slide-in ends; with one, the scenario or war field the player
 * came back from is rebuilt. A character count over capacity is settled before either path
 * continues, and the header, footer and back-key history wait for the scene transition to finish.
 * Touch input is guarded by string keys while views are built; each Guard is matched by an Unguard
 * with the same key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.AssetBundle;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.CharacterBanishment;
using AutoBanishment = Landetix.GameComponent.CharacterBanishment.AutoBanishment;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.UI;
using static Landetix.GameComponent.Common.UI.BackgroundColorFilter;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Shop;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.WorldMap;
using Landetix.GameComponent.WorldMap.Limited;
using Landetix.Model.WorldMap;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Friend;
using Landetix.Model.Inventory;
using Landetix.Model.Scenario;
using Landetix.Model.SceneParameter;
using Landetix.Model.WarField;
using UnityEngine;
using Landetix.Model.WorldMap.Limited;

namespace Landetix.SceneRoot
{
    /// <summary>
    /// These attributes keep the facade components on this object, so the GetComponent lookups in
    /// Initialize find them.
    /// </summary>
    [RequireComponent(typeof(DeckSelectionFacade))]
    [RequireComponent(typeof(LimitedScenarioSelectionViewBuilder))]
    [RequireComponent(typeof(WarFieldSelectionViewBuilder))]
    [RequireComponent(typeof(LimitedScenarioSelectionFacade))]
    [RequireComponent(typeof(WarFieldSelectionFacade))]
    public class ReinforcementScenarioRoot : SceneRoot, IBackKeyAcceptable
    {
        /// <summary>
        /// This is the top offset handed to the war field selection facade when it is initialized.
        /// </summary>
        const float WarFieldListTopPosition = -340f;
        Landetix.Model.WarField.WarFieldModelBuilder     warFieldModelBuilder;
        Landetix.Model.Scenario.ScenarioModelBuilder     scenarioModelBuilder;
		
		/// <summary>
		/// These are fetched in Initialize from this object's components and stay null until then,
		/// so the event handlers below rely on Initialize having run.
		/// </summary>
		DeckSelectionFacade		  deckSelectionFacade		   = null;
		WarFieldSelectionFacade	  warFieldSelectionFacade	   = null;
		LimitedScenarioSelectionFacade limitedScenarioSelectionFacade = null;
		
		[SerializeField]GameObject capacityOverDialogPrefab		 = null;
        [SerializeField]UIPanel    dialogPanel				     = null;
		[SerializeField]GameObject titleAndTabGameObject			  = null;
		[SerializeField]ReinforcementToggleController reinforcementToggleController = null;

        FriendCharacterModel           friendCharacterModel;
        /// <summary>
        /// This is consumed from SceneSwitcher in Initialize. It is null when the scene opens
        /// without a parameter, and that null selects the fresh-entry path in GetInitializer and
        /// ShowScenarioList.
        /// </summary>
        ScenarioSelectionSceneParameter  scenarioSelectionSceneParameter;    
        /// <summary>
        /// Filled from the resource cache in LoadResources and shown through backgroundTexture; it
        /// is released with the cache in OnSceneUnloadStarted.
        /// </summary>
        private Texture2D background;
        [SerializeField]UITexture backgroundTexture;
        
        /// <summary>
        /// Set by OnSceneTransitionFinished. ShowHudEnumerator polls this flag, so the HUD and
        /// back-key history are set up only after the transition has ended.
        /// </summary>
        private bool isTransitionFinished = false;


        /// <summary>
        /// Adds the candle glow effect as a sibling of the background texture, on the 2DUI layer at
        /// a fixed offset of (420, -300). This happens before base.Start, which initializes either
        /// at once or after the login coroutine.
        /// </summary>
        protected override void Start ()
        {
            var um = GameObject.Instantiate( ParticlePrefabManager.LoadPrefab("Prefabs/Battle/Effects/UIEffect/fx_scenario_candle_glow01")) as GameObject;
            um.transform.parent = this.backgroundTexture.transform.parent;
            um.layer = LayerMask.NameToLayer("2DUI");
            um.transform.localPosition = new Vector3( 420f,-300f,0.0f);
            um.transform.localScale = Vector3.one;

            base.Start ();
        }

        protected override void Initialize ()
        {
            base.Initialize ();

            TutorialDirector.Instance.PrepareFirstTime( TutorialID.FirstLimitedScenarioOpen);

            // The parameter must be read before the initializer starts, because GetInitializer and
            // ShowScenarioList both branch on it.
            scenarioSelectionSceneParameter = GetSceneParameter();

            // create components
            limitedScenarioSelectionFacade = gameObject.GetComponent<LimitedScenarioSelectionFacade>();
            limitedScenarioSelectionFacade.Initialize();
            limitedScenarioSelectionFacade.ScenarioSelect += OnScenarioSelected;
            
			this.scenarioModelBuilder           = new ScenarioModelBuilder();
			this.warFieldModelBuilder			= new WarFieldModelBuilder();

			this.warFieldSelectionFacade	 = gameObject.GetComponent<WarFieldSelectionFacade>();
			this.warFieldSelectionFacade.Initialize(ModelFacade.Get<UserModel>(), InventoryModel.WarFieldTicket(), WarFieldListTopPosition);
			this.warFieldSelectionFacade.WarFieldBackButtonTap += OnWarFieldBackButtonTapped;
			this.warFieldSelectionFacade.WarFieldSelect += OnWarFieldSelected;
			
			this.deckSelectionFacade		 = gameObject.GetComponent<DeckSelectionFacade>();
			this.deckSelectionFacade.Initialize(dialogPanel, this.scenarioModelBuilder, Scenes.ReinforcementScenario);
			this.deckSelectionFacade.DeckSelectionViewBackButtonTap += OnDeckSelectionViewBackButtonTapped;
            this.deckSelectionFacade.GoToWarFieldButtonTap          += OnGoToWarFieldButtonTapped;

            // GetInitializer has no yield before its final yield break, so StartCoroutine runs it,
            // and with it ShowScenarioList, to completion inside this call.
            StartCoroutine(GetInitializer(ShowScenarioList));
        }

        protected override void OnSceneLoadFinished ()
        {
            
        }

        protected override void OnSceneTransitionFinished ()
        {
            isTransitionFinished = true;
        }
	    
        /// <summary>
        /// Guards touches and loads the background synchronously. On fresh entry it places the
        /// background at x = 400 and plays the slide-in; on return it places it at the origin. It
        /// then runs the optional callback and resets the HUD anchors before unguarding.
        /// </summary>
        IEnumerator GetInitializer(Action callback=null)
        {

            TouchGuardManager.Guard("LimitedScenarioRoot.GetInitializer");
            
            // This drives LoadResources by hand. Because that iterator ends in yield break, the
            // first MoveNext performs the load and returns false, so the loop body never runs.
            while (LoadResources().MoveNext()) { }
                
            this.backgroundTexture.mainTexture = background;

            if( scenarioSelectionSceneParameter == null)
            {
                this.backgroundTexture.gameObject.transform.localPosition = new Vector3(400f, 0f, 0f);
                Animation anim = this.backgroundTexture.gameObject.GetComponent<Animation>();
                anim.Play("BackGroundMoveIn");
            }
                else
            {
                this.backgroundTexture.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
            }
            
            if (callback != null)
                callback();

            HudManager.ResetAnchors ();

            TouchGuardManager.Unguard("LimitedScenarioRoot.GetInitializer");
            yield break;
        }

	    /// <summary>
	    /// Fetches the background texture from the shared resource cache by path; it is written as
	    /// an iterator so the caller drives it.
	    /// </summary>
	    private IEnumerator LoadResources()
        {
            background = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>("Textures/LimitedScenario/BG/LimitedBackground.png");
            yield break;
	    }

        /// <summary>
        /// Yields one frame at a time while the background animation plays. ShowScenarioList uses
        /// it to hold the list back until the slide-in started in GetInitializer has finished; it
        /// ends at once if nothing is playing.
        /// </summary>
        IEnumerator GetWaitAnimationEndedEnumerator()
        {
            Animation anim = this.backgroundTexture.gameObject.GetComponent<Animation>();
            while(anim.isPlaying)
            {
                yield return null;
            }
            yield break;
        }


        /// <summary>
        /// The callback runs only once the character count is, or becomes, within capacity. When
        /// the count is over, the header is hidden and the auto banishment step runs first; the
        /// capacity window opens only if the count is still over afterwards.
        /// </summary>
        private void HandleCapacityOverFixing(Action callback = null){
            if(InventoryModel.IsCharacterCountAboveCapacity()){
                HudManager.HideHeader(null,false);
                AutoBanishment.ProcessBeforeCapacityOverFixing.Execute(gameObject,dialogPanel.gameObject,BgFilterType.WARFIELD ,()=>{
                    // The count is checked again because the auto banishment step may already have
                    // brought it back under capacity.
                    if(InventoryModel.IsCharacterCountAboveCapacity()){
                        ShowCapacityOverFixingWindow(callback);
                    } else {
                        if (callback != null)
                            callback();
                    }
                });
            } else {
                if (callback != null)
                    callback();
            }
        }

        /// <summary>
        /// Opens the capacity window with the WARFIELD background filter. When the window closes,
        /// the flow continues through the callback only if the window reports IsFixed; otherwise
        /// the player is sent to the City scene instead.
        /// </summary>
        private void ShowCapacityOverFixingWindow(Action callback)
        {
            var overFixingWindow = GameDialogFactory.OpenDialog<CapacityOverFixingWindow>(gameObject, capacityOverDialogPrefab);
            overFixingWindow.BgColorFilterActive = true;
            overFixingWindow.BgColorFilterType = ShopDialog.BgFilterType.WARFIELD;
            overFixingWindow.OnDialogCloseAction += () => 
            {
                if (overFixingWindow.IsFixed)
                {
                    if(callback != null)
                        callback();
                }else
                    SceneSwitcher.SwitchScene (Scenes.City, null, string.Empty);
            };
        }

        /// <summary>
        /// Precondition: the parameter must carry a war field ID, otherwise a
        /// NullReferenceException is thrown. Only the WarField return path calls this.
        /// </summary>
        private uint GetWarFieldIDBackFromDeckOrganize()
        {
            if(!scenarioSelectionSceneParameter.WarFieldID.HasValue)
                throw new NullReferenceException("ScenarioSelectionSceneParameter warFieldID is not set");
            
            return scenarioSelectionSceneParameter.WarFieldID.Value;
        }

        /// <summary>
        /// The same rule holds for the scenario ID, which the Scenario return path needs.
        /// </summary>
        private uint GetScenarioIDFromScenarioParameter()
        {
            if(!scenarioSelectionSceneParameter.ScenarioID.HasValue)
                throw new NullReferenceException("ScenarioSelectionSceneParameter scenarioID is not set");
            
            return scenarioSelectionSceneParameter.ScenarioID.Value;
        }

        private WarFieldEntranceResource GetWarFieldEntranceResourceFromDeckOrganize()
        {
            return scenarioSelectionSceneParameter.WarFieldEntranceResource;
        }

        /// <summary>
        /// Despite its name, this runs synchronously. It rebuilds the scenario list for the
        /// parameter's scenario ID with the Stamina entrance. If a scenario ends up selected, the
        /// list is hidden and that scenario's war field list is shown; otherwise the HUD is shown
        /// over the plain list.
        /// </summary>
        private void ShowWarFieldSelectionViewEnumerator()
        {
            reinforcementToggleController.Initialize(ReinforcementToggleController.ToggleMode.Open);

            HudManager.ShowHeader(HudMode.ReinforcementScenario);
            var scenarioID = GetScenarioIDFromScenarioParameter();

            limitedScenarioSelectionFacade.CreateAndDisplayImmediately(ScenarioTypeName.ReinforcementScenario,
                                                                       scenarioID,
                                                                       WarFieldEntranceResource.Stamina);

            // SelectedScenario is read straight after the immediate build, and a null result
            // leaves the player on the scenario list.
            var selectedScenario = limitedScenarioSelectionFacade.SelectedScenario;
            if (selectedScenario != null)
            {
                limitedScenarioSelectionFacade.HideImmediately();
                warFieldSelectionFacade.CreateAndDisplayImmediately(selectedScenario);
            }
            else
            {
                StartCoroutine(ShowHudEnumerator());
            }
        }

        /// <summary>
        /// Restores deck selection after a return from deck organization. The war field model built
        /// from the stored ID and entrance resource supplies the scenario ID; the scenario list is
        /// then built and hidden, and the war field list is created with the stored cell selected.
        /// The touch guard is held across every yielded frame.
        /// </summary>
        private IEnumerator GetShowDeckSelectionViewFromDeckOrganize()
        {
            TouchGuardManager.Guard("LimitedScenarioRoot.GetShowDeckSelectionViewFromDeckOrganize");

            var warFieldID = GetWarFieldIDBackFromDeckOrganize();
            var warFieldEntranceResource = GetWarFieldEntranceResourceFromDeckOrganize();

            // The toggle is set from the entrance resource the player used, so the tabs match the
            // lists rebuilt below.
            reinforcementToggleController.Initialize(warFieldEntranceResource);

            var warFieldModel = warFieldModelBuilder.BuildByWarFieldID(warFieldID, warFieldEntranceResource);
            limitedScenarioSelectionFacade.CreateAndDisplayImmediately(ScenarioTypeName.ReinforcementScenario,
                                                                       warFieldModel.ScenarioID,
                                                                       warFieldEntranceResource);
            limitedScenarioSelectionFacade.HideImmediately();
            var selectedScenarioViewModel = limitedScenarioSelectionFacade.SelectedScenario;
     
            var createWarFieldSelectionEnumerator = warFieldSelectionFacade.CreateAndSelectCellImmediately(selectedScenarioViewModel, warFieldID);
            // Passes each yielded value of the nested enumerator up to Unity, so this coroutine
            // resumes only when cell creation and selection are complete.
            while (createWarFieldSelectionEnumerator.MoveNext()) { yield return createWarFieldSelectionEnumerator.Current; }        
            // A non-null selection means the stored war field cell was found; deck selection then
            // opens over it and the title fades out.
            if (warFieldSelectionFacade.SelectedWarFieldViewModel != null)
            {
                deckSelectionFacade.CreateDeckSelectionView(warFieldSelectionFacade.SelectedWarFieldViewModel);
                HideTitle();
            }
            else
            {
                // Fallback: the initializer reruns without a callback just to restore the
                // background, then the scenario list, title and HUD are shown.
                StartCoroutine(GetInitializer());
                limitedScenarioSelectionFacade.Display();
                ShowTitle();
                StartCoroutine(ShowHudEnumerator());
            }
            TouchGuardManager.Unguard("LimitedScenarioRoot.GetShowDeckSelectionViewFromDeckOrganize");
        }
        

	    
#region Public Method
        public void OnTapWorldMapButton()
        {
            SceneSwitcher.SwitchScene (Scenes.WorldScenario, null, string.Empty);
        }
        
        /// <summary>
        /// The guard is held while the war field list is hidden and disposed and the scenario list
        /// is hidden, in that order. The list is then rebuilt for the Stamina entrance; the unguard
        /// comes before the rebuild, so input is open while the new list appears.
        /// </summary>
        public void OnTapToggleReinforcementScenario()
        {
            const string tapToggleReinforcementName = "ReinforcementScenarioRoot.OnTapToggleReinforcementScenario";
            TouchGuardManager.Guard(tapToggleReinforcementName);
            
            warFieldSelectionFacade.HideAndDispose(() =>
            {
                limitedScenarioSelectionFacade.Hide(() =>
                {
                    TouchGuardManager.Unguard(tapToggleReinforcementName);

                    limitedScenarioSelectionFacade.CreateAndDisplay(ScenarioTypeName.ReinforcementScenario, WarFieldEntranceResource.Stamina, null);
                });
            });
        }

        /// <summary>
        /// Follows the same sequence as the Stamina toggle, but rebuilds the list for the war field
        /// ticket entrance.
        /// </summary>
        public void OnTapToggleWarFieldTicketScenario()
        {
            const string tapToggleWarFieldName = "ReinforcementScenarioRoot.OnTapToggleWarFieldTicketScenario";
            TouchGuardManager.Guard(tapToggleWarFieldName);
            
            warFieldSelectionFacade.HideAndDispose(() =>
            {
                limitedScenarioSelectionFacade.Hide(() =>
                {
                    TouchGuardManager.Unguard(tapToggleWarFieldName);
                    
                    limitedScenarioSelectionFacade.CreateAndDisplay(ScenarioTypeName.ReinforcementScenario, WarFieldEntranceResource.WarFieldTicket, null);
                });
            });
        }
#endregion

        /// <summary>
        /// Hides the footer, re-enables the HUD camera and disposes every cached resource, which
        /// includes the background texture loaded in LoadResources.
        /// </summary>
        protected override void OnSceneUnloadStarted ()
        {
            HudManager.HideFooter(null, false);
            HudManager.SetCameraActive(true);
            CachedResourceManager.Instance.ResourceCache.DisposeAllResources();
        }

        #region Util
        /// <summary>
        /// Takes the parameter through GetAndDestroyParam; a null result means the scene was opened
        /// without one.
        /// </summary>
        private ScenarioSelectionSceneParameter GetSceneParameter()
        {
            var scenarioSelectionSceneParameter = SceneSwitcher.GetAndDestroyParam<ScenarioSelectionSceneParameter>();
            if (scenarioSelectionSceneParameter == null)
            {
                return null;
            }
            return scenarioSelectionSceneParameter;
        }

        /// <summary>
        /// Waits for isTransitionFinished, then shows the header and footer and resets the back-key
        /// history to this root alone, so the back key reaches Back(). It then fires the
        /// after-enter tutorial trigger. Several paths start it, so it can run more than once in
        /// one visit.
        /// </summary>
        IEnumerator ShowHudEnumerator()
		{
            TouchGuardManager.Guard("LimitedScenarioRoot.ShowHudEnumerator");
            
            while (!isTransitionFinished)
                yield return null;

            HudManager.ShowHeader(HudMode.ReinforcementScenario);
            HudManager.ShowFooter(HudMode.ReinforcementScenario, false);
            HistoryManager.PopAllBackableElem();
            HistoryManager.PushBackableElem(this);
            
            
            TutorialDirector.Instance.TryProgress( TutorialFlowTrigger.AfterEnterLimitedScenario, null);

            TouchGuardManager.Unguard("LimitedScenarioRoot.ShowHudEnumerator");
		}
        #endregion // Util Private Method
        
        #region Action Method
        /// <summary>
        /// Going back from the war field list restores the HUD and shows the scenario list again.
        /// </summary>
        void OnWarFieldBackButtonTapped()
        {
            StartCoroutine(ShowHudEnumerator());
            limitedScenarioSelectionFacade.Display();
        }
        
        /// <summary>
        /// Going back from deck selection brings the title back and returns to the war field list.
        /// </summary>
        void OnDeckSelectionViewBackButtonTapped(){
            ShowTitle();
            warFieldSelectionFacade.DisplayFromDeckSelection();
        }

        void OnScenarioSelected(LimitedScenarioViewModel scenarioViewModel)
        {
            warFieldSelectionFacade.CreateAndDisplay(scenarioViewModel, null);
        }

        /// <summary>
        /// Picking a war field fades out the title and builds deck selection for that field.
        /// </summary>
        void OnWarFieldSelected(AbstractWarFieldViewModel warFieldViewModel)
        {
            HideTitle();
            deckSelectionFacade.CreateDeckSelectionView(warFieldViewModel);
        }

        void OnGoToWarFieldButtonTapped()
        {
            SceneSwitcher.SwitchScene(Scenes.WarField, null, string.Empty);
        }
        
        /// <summary>
        /// Fades the title and tab group to full opacity over 0.2 seconds.
        /// </summary>
        void ShowTitle()
        {
            TweenAlpha.Begin(titleAndTabGameObject, 0.2f, 1f);
        }

        void HideTitle()
        {
            // Fades the group to alpha 0.01 over 0.2 seconds.
            TweenAlpha.Begin(titleAndTabGameObject, 0.2f, 0.01f);
        }
        #endregion
       
        #region IBackKeyAcceptable Method
		/// <summary>
		/// The back key removes this root from the history and then leaves through the footer's
		/// city button handler, just as tapping that button does.
		/// </summary>
		public void Back()
		{
            HistoryManager.PopBackableElem();
            HudManager.Footer.OnClickGoToCityButton();
		}
        #endregion

        /// <summary>
        /// On fresh entry this opens the toggle, guards touches and runs serially: wait for the
        /// slide-in, build the Stamina list (unguarding when the facade calls back), show the
        /// title, settle capacity, then show the HUD. On return it hides the footer at once and
        /// settles capacity before restoring the view by SelectedType. Any other type throws
        /// NotSupportedException.
        /// </summary>
        void ShowScenarioList()
        {
            if( scenarioSelectionSceneParameter == null){
                const string showScenarioListName = "LimitedScenarioRoot.ShowScenarioList";
                reinforcementToggleController.Initialize(ReinforcementToggleController.ToggleMode.Open);
                TouchGuardManager.Guard(showScenarioListName);
                StartCoroutine(Enumerator.GetSerialized( new List< IEnumerator > {
                    GetWaitAnimationEndedEnumerator(),
                    Landetix.Library.Enumerator.GetCallbackEnumerator(() => {
                        limitedScenarioSelectionFacade.CreateAndDisplay(ScenarioTypeName.ReinforcementScenario, WarFieldEntranceResource.Stamina, 
                        () => {
                            TouchGuardManager.Unguard(showScenarioListName);
                        });
                        ShowTitle();
                        HandleCapacityOverFixing(()=>
                        {
                            StartCoroutine(ShowHudEnumerator());
                        });
                    })
                }));
            } else {

                HudManager.Footer.Hide(null, false);
                HandleCapacityOverFixing(() => { 
                    switch (scenarioSelectionSceneParameter.SelectedType)
                    {
                        case SelectedType.Scenario:
                            ShowWarFieldSelectionViewEnumerator();
                            break;
                        case SelectedType.WarField:
                            StartCoroutine(GetShowDeckSelectionViewFromDeckOrganize());
                            break;
                        default:
                            throw new NotSupportedException("no type for:" + scenarioSelectionSceneParameter.SelectedType);
                    }
                });
            }
        }   

    }
}
