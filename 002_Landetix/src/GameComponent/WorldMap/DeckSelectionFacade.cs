/*
 * Drives the deck selection screen shown before the player enters a war field.
 * CreateDeckSelectionView builds a view model from the user's normal decks and lets
 * DeckSelectionViewBuilder assemble the screen. Once the builder reports that the deck is ready,
 * it wires the resulting controller's events to handlers here. Each branch chooses between the
 * normal and the limited flow with the view model's HasLimitedMaster, so the controller type, the
 * deck ID and the gate-keeper deck all follow the same test. Initialize must run first, because
 * later handlers read the dialog panel, scenario builder and current scene it stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Landetix.Model;
using TeldaRel;
using Landetix.GameComponent.WorldMap.RewardDetail;
using Landetix.GameComponent.WorldMap.EnemyUnitsDetail;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Deck.Controller;
using Landetix.Model.Deck;
using Landetix.Model.WorldMap;
using Landetix.Model.WarField;
using Landetix.Model.WorldMap.RewardDetail;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.Hud;
using Landetix.Model.SceneParameter;
using Landetix.GameComponent.CharacterDetail;
using Landetix.Model.Character;
using Landetix.GameComponent.Common.Sound;
using Landetix.Dao.MasterData;
using Landetix.Library;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.DeckOrganize;
using Landetix.Model.Inventory;
using Landetix.Model.Scenario;

namespace Landetix.GameComponent.WorldMap
{
  public class DeckSelectionFacade : GameBehaviour
  {
    private UIPanel dialogPanel;

    /// <summary>
    /// Raised after the back button has torn down the screen. It starts as an empty delegate, so
    /// invoking it never needs a null check.
    /// </summary>
    public Action DeckSelectionViewBackButtonTap = () => { };
    /// <summary>
    /// Raised only when the gate keeper lets the player enter the war field, after the entry sound
    /// and the cover filter.
    /// </summary>
    public Action GoToWarFieldButtonTap = () => { };

    private DeckSelectionViewModel deckSelectionViewModel;
    /// <summary>
    /// Read through the view model, so it is available only after CreateDeckSelectionView has run.
    /// </summary>
    public LimitedWarFieldThemeModel LimitedWarFieldThemeModel
    {
      get { return this.deckSelectionViewModel.LimitedWarFieldThemeModel; }
    }

    private DeckSelectionViewBuilder deckSelectionViewBuilder;

    private DeckSelectionBaseController deckSelectionController;

    [SerializeField]
    private WarFieldGateKeeperFacade gateKeeperFacade;
    [SerializeField]
    private GameObject characterDetailPrefab;
    private CharacterFacade characterFacade = new CharacterFacade();

    private ScenarioModelBuilder scenarioModelBuilder;

    /// <summary>
    /// The deck ID is stored on the shared UserModel, so the choice outlives this screen.
    /// </summary>
    private byte CurrentDeckID
    {
      get
      {
        return ModelFacade.Get<UserModel>().CurrentDeckID;
      }
      set
      {
        ModelFacade.Get<UserModel>().CurrentDeckID = value;
        // Reads the stored value back and copies it to BeforeCurrentDeckID unless it is one of
        // DeckConst.HiddenByUserDeckIds. Selecting such a deck therefore leaves the previous other
        // choice recorded.
        var deckId = ModelFacade.Get<UserModel>().CurrentDeckID;
        if (!DeckConst.HiddenByUserDeckIds.Contains(deckId))
        {
          ModelFacade.Get<UserModel>().BeforeCurrentDeckID = deckId;
        }
      }
    }
    
    /// <summary>
    /// Held from the start of the build until the controller is wired, so no tap reaches a
    /// half-built screen.
    /// </summary>
    private string touchGuardKeyForDeckInitializing = "WorldMapRoot.touchGuardKeyForDeckInitializing";

    private Scenes currentScene;
    void Start()
    {

    }

    void Update()
    {

    }

    public void Initialize(UIPanel dialogPanel, ScenarioModelBuilder scenarioModelBuilder, Scenes currentScene)
    {
      this.scenarioModelBuilder = scenarioModelBuilder;
      this.dialogPanel = dialogPanel;
      this.currentScene = currentScene;
    }

    /// <summary>
    /// Kept for the scene-switch callbacks and the gate keeper, which need the war field ID,
    /// entrance resource and scenario ID.
    /// </summary>
    private AbstractWarFieldViewModel selectedWarFieldViewModel;
    public void CreateDeckSelectionView(AbstractWarFieldViewModel warFieldViewModel)
    {      
      selectedWarFieldViewModel = warFieldViewModel;
      // Only normal decks go into the map. The limited deck is built separately by ID in
      // InitializeGateKeeperFacade.
      var map = new UserDeckModelBuilder().BuildNormal();
      deckSelectionViewModel = new DeckSelectionViewModel(map, warFieldViewModel);
      var resourceCache = TeldaRel.Singleton<CachedResourceManager>.Instance;

      deckSelectionViewBuilder = this.GetComponent<DeckSelectionViewBuilder>();
      deckSelectionViewBuilder.Initialize(resourceCache, deckSelectionViewModel);
      // Released at the end of CreateDeckSelectionGameObject, which runs only when the built
      // controller raises its deck-initialized event.
      TouchGuardManager.Guard(touchGuardKeyForDeckInitializing);
      // The current deck ID is passed so that the normal screen opens on the deck last chosen.
      StartCoroutine(deckSelectionViewBuilder.BuildEnumerator((go) =>
      {
        if (!this.deckSelectionViewModel.HasLimitedMaster())
        {
          this.CreateDeckSelectionGameObject<DeckSelectionController>(warFieldViewModel ,go);
        } 
        else
        {
          this.CreateDeckSelectionGameObject<LimitedDeckSelectionController>(warFieldViewModel ,go);
        }
                
      },this.CurrentDeckID));
    }

    /// <summary>
    /// Takes the controller of type T from the built screen, displays it and subscribes the
    /// handlers below. T must match the HasLimitedMaster test, because GetHelperListViewCondition
    /// casts back to that same type.
    /// </summary>
    private void CreateDeckSelectionGameObject<T>(AbstractWarFieldViewModel warFieldViewModel ,GameObject go)
    where T : DeckSelectionBaseController
    {
      this.deckSelectionController = go.GetComponent<T>();
      this.deckSelectionController.Display(() =>
      {
        Debug.Log("deck selection displayed");
      });
      this.deckSelectionController.GotoHelperListButtonTapped += this.OnGotoHelperListButtonTapped;
      this.deckSelectionController.GotoWarFieldButtonTapped += this.OnGotoWarFieldButtonTapped;
      this.deckSelectionController.TapDeckOrganizeButton += this.OnTappedDeckOrganizeButton;
      // Limited war fields always use DeckConst.LimitedWarFieldDeckId, so deck changes there are
      // not written to the user model.
      this.deckSelectionController.ChangeCurrentDeckID += (currentDeckID) =>
      {
        if (!this.deckSelectionViewModel.HasLimitedMaster())
        {
          this.CurrentDeckID = currentDeckID;
        }
      };
      this.deckSelectionController.BackButtonTapped += () =>
      {
        // Marks the war field as deselected before the screen is disposed.
        warFieldViewModel.SetToBeDeselected();
        this.OnDeckSelectionBackButtonTapped();
      };
      this.deckSelectionController.CharacterDetailRequested += ShowCharacterDetail;
      this.deckSelectionController.DeckCharacterTapped += DeckCharacterTapped;
      this.deckSelectionController.TapAutoDeckOrganizeButton += this.AutoDeckOrganizeButton;
      TouchGuardManager.Unguard(touchGuardKeyForDeckInitializing);
    }


    /// <summary>
    /// Restores the header, destroys the screen through the builder, then notifies the owner.
    /// </summary>
    private void OnDeckSelectionBackButtonTapped()
    {
      HudManager.ShowHeader(HudMode.ReinforcementScenario);
      deckSelectionViewBuilder.Dispose();
      this.DeckSelectionViewBackButtonTap();
    }
    
    private void OnGotoHelperListButtonTapped (Action onSuccess)
    {
      StartCoroutine(this.OnGotoHelperListButtonTappedEnumerator(onSuccess));
    }

    /// <summary>
    /// The gate keeper is rebuilt before each check, so it sees the deck and helper chosen at tap
    /// time. The onSuccess action comes from the controller.
    /// </summary>
    private IEnumerator OnGotoHelperListButtonTappedEnumerator (Action onSuccess)
    {
      // The guard spans the gate-keeper setup, which can take several frames while it waits for
      // the selected deck.
      TouchGuardManager.Guard("LimitedScenarioRoot.OnGotoHelperListButtonTapped");
      yield return StartCoroutine (this.InitializeGateKeeperFacade());

      gateKeeperFacade.CheckIfEnterable(onSuccess, false);
      TouchGuardManager.Unguard("LimitedScenarioRoot.OnGotoHelperListButtonTapped");
    }

    private void OnGotoWarFieldButtonTapped ()
    {
      StartCoroutine(this.OnGotoWarFieldButtonTappedEnumerator());
    }

    private IEnumerator OnGotoWarFieldButtonTappedEnumerator ()
    {
      TouchGuardManager.Guard("LimitedScenarioRoot.OnGotoWarFieldButtonTapped");
      yield return StartCoroutine(this.InitializeGateKeeperFacade());

      // Entry feedback: a sound, then a full cover filter, before the owner moves on to the war
      // field.
      Action onSuccess = () => 
      {
        TeldaRel.Singleton<DeALAudio>.Instance.Play("Common3DSE", "Horagai");
        deckSelectionController.CoverWithFilter(1f);
        this.GoToWarFieldButtonTap();
      };
      gateKeeperFacade.CheckIfEnterable(onSuccess, true);

      TouchGuardManager.Unguard("LimitedScenarioRoot.OnGotoWarFieldButtonTapped");
    }

    private void AutoDeckOrganizeButton()
    {

    }

    /// <summary>
    /// Opens the deck editor that fits the current war field type. The gate keeper also receives
    /// this as its deck-organize action.
    /// </summary>
    private void OnTappedDeckOrganizeButton()
    {
      if (!deckSelectionViewModel.HasLimitedMaster())
      {
        this.GotoDefaultDeckOrganizeRestriction();
      }
      else
      {
        this.GotoLimitedDeckOrganizeRestriction();
      }
    }

    /// <summary>
    /// Opens the deck editor on the current normal deck. The editor's back action returns to this
    /// scene with the same war field and entrance.
    /// </summary>
    void GotoDefaultDeckOrganizeRestriction()
    {
      ScenarioSelectionSceneParameter scenarioSelectionSceneParameter = new ScenarioSelectionSceneParameter(this.selectedWarFieldViewModel.Model.ID, this.selectedWarFieldViewModel.Model.WarFieldEntranceResource);
      Action restrictionFailedCallback = () => 
      {
        SceneSwitcher.SwitchScene(this.currentScene, scenarioSelectionSceneParameter);
      };
      var deckOrganizeSceneParameter = 
        new DeckOrganizeSceneParameter(
          DeckOrganizeSceneParameter.InnerSceneType.Select
          , this.CurrentDeckID
          , backButtonCallback: restrictionFailedCallback);
      SceneSwitcher.SwitchScene(Scenes.DeckOrganize, deckOrganizeSceneParameter);
    }

    /// <summary>
    /// 夏以降 新属性戦用デッキ編成へ 
    /// </summary>
    void GotoLimitedDeckOrganizeRestriction()
    {
      ScenarioSelectionSceneParameter callbackSceneParamater = new ScenarioSelectionSceneParameter(this.selectedWarFieldViewModel.Model.ID, this.selectedWarFieldViewModel.Model.WarFieldEntranceResource);
      // Passed as the editor's back action. It reopens the current scene on the same war field ID
      // and entrance resource.
      Action restrictionFailedCallback = () =>
      {
        SceneSwitcher.SwitchScene(this.currentScene, callbackSceneParamater);
      };

      // The editor opens the fixed limited deck as a special organize, restricted by the theme's
      // enter conditions.
      var simpleDeckOrganizeRestriction = this.GetSimpleDeckOrganizeRestriction();
      var deckOrganizeSceneParameter = 
        new DeckOrganizeSceneParameter(
          DeckOrganizeSceneParameter.InnerSceneType.Select
          , DeckConst.LimitedWarFieldDeckId
          , isSpecialOrganize: true
          , backButtonCallback: restrictionFailedCallback
          , deckOrganizeRestriction: simpleDeckOrganizeRestriction);
      SceneSwitcher.SwitchScene(Scenes.DeckOrganize, deckOrganizeSceneParameter);
    }

    /// <summary>
    /// Turns the limited theme into editor rules. Only characters that meet the enter condition
    /// pass the filter, the deck cost and rarity cost limits come from the theme, and unit
    /// restrictions start empty.
    /// </summary>
    private SimpleDeckOrganizeRestriction GetSimpleDeckOrganizeRestriction()
    {
      Predicate<IUserCharacter> filter = 
        (IUserCharacter character) => this.LimitedWarFieldThemeModel.IsClearedEnterCondition(character);
      // Extra-feature matching is set only when the theme has the ExtraFeatureToLimit enter
      // condition; otherwise null is passed.
      ExtraFeautureParam extra = this.LimitedWarFieldThemeModel.HasEnterConditionType(EnterConditionType.ExtraFeatureToLimit) ? 
                                   new ExtraFeautureParam(this.LimitedWarFieldThemeModel.EnterConditionMaster.MatchTypeID, this.LimitedWarFieldThemeModel.EnterConditionMaster.ExtraFeatureList) 
                                   : null;
      return new SimpleDeckOrganizeRestriction(filter, this.LimitedWarFieldThemeModel.GetDeckCostLimit(), new UnitRestrictions(), this.LimitedWarFieldThemeModel.GetDeckRarityCostLimit(), this.deckSelectionViewModel.HasLimitedMaster(), extraFeatureParam: extra);
    }
   
    private void OnTappedCityButton()
    {
      SceneSwitcher.SwitchScene(Scenes.City);
    }

    /// <summary>
    /// Plays the confirm sound and adds a character detail dialog under the dialog panel, one depth
    /// above it so that it draws on top.
    /// </summary>
    private void ShowCharacterDetail(IOrganizedUserCharacter userCharacter)
    {
      TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay");

      GameObject go = NGUITools.AddChild(this.dialogPanel.gameObject, characterDetailPrefab);
      CharacterDetailController controller = go.GetComponent<CharacterDetailController>();
      controller.Initialize(userCharacter);
      controller.SetPanelDepth(this.dialogPanel.depth+1);
    }

    /// <summary>
    /// Opens the editor in swap mode on the tapped unit and slot of the current deck. The editor's
    /// back action returns to this war field.
    /// </summary>
    private void DeckCharacterTapped(BaseController baseController, UnitController unitController, UserDeckCharacterController userDeckCharacterController)
    {
      // Tapping a deck character does nothing on limited war fields.
      if (this.deckSelectionViewModel.HasLimitedMaster())
      {
        return;
      }
      TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "Select_Normal");
      ScenarioSelectionSceneParameter callbackSceneParamater = new ScenarioSelectionSceneParameter(this.selectedWarFieldViewModel.Model.ID, this.selectedWarFieldViewModel.Model.WarFieldEntranceResource);
      Action restrictionFailedCallback = () =>
      {
        SceneSwitcher.SwitchScene(this.currentScene, callbackSceneParamater);
      };

      DeckOrganizeSceneParameter deckOrganizeSceneParameter = new DeckOrganizeSceneParameter(DeckOrganizeSceneParameter.InnerSceneType.Swap, this.CurrentDeckID, unitController.DeckUnitModel.UnitID, userDeckCharacterController.ViewModel.SlotID.Value, backButtonCallback: restrictionFailedCallback);
      SceneSwitcher.SwitchScene(Scenes.DeckOrganize, deckOrganizeSceneParameter);
    }
    
    /// <summary>
    /// The cast through object follows the same HasLimitedMaster test used when the controller type
    /// was chosen. If the two disagreed, `as` would yield null and reading the property would
    /// throw.
    /// </summary>
    private HelperListViewCondition GetHelperListViewCondition()
    {
      if(!this.deckSelectionViewModel.HasLimitedMaster())
      {
        return ((object)this.deckSelectionController as DeckSelectionController).HelperListViewCondition;
      } 
      else
      {
        return ((object)this.deckSelectionController as LimitedDeckSelectionController).HelperListViewCondition;
      }
    }

    /// <summary>
    /// Builds a WarFieldGateKeeperModel from the user, the deck, the war field, its scenario, the
    /// chosen helper, the current Unix time in seconds and the war field ticket inventory. It then
    /// hands that model to the facade together with the deck-organize and city actions.
    /// </summary>
    private IEnumerator InitializeGateKeeperFacade()
    {
      HelperListViewCondition helperListViewCondition = this.GetHelperListViewCondition();
      UserDeckModel userDeckModel = null;
      if (!this.deckSelectionViewModel.HasLimitedMaster())
      {
        // Yields one frame at a time until the selected deck appears in the deck map, and only
        // then reads it.
        while (!this.deckSelectionViewModel.DeckMap.ContainsKey(this.deckSelectionViewModel.CurrentSelectedDeck))
        {
          yield return null;
        }
        userDeckModel = this.deckSelectionViewModel.DeckMap[this.deckSelectionViewModel.CurrentSelectedDeck];
      }
      else
      {
        // Limited war fields check the fixed limited deck instead of the selected one.
        userDeckModel = new UserDeckModelBuilder().BuildByID(DeckConst.LimitedWarFieldDeckId);
      }

      var gateKeeper = new WarFieldGateKeeperModel(
        ModelFacade.Get<UserModel>(), 
        userDeckModel, 
        this.selectedWarFieldViewModel.Model, 
        scenarioModelBuilder.BuildByScenarioID(selectedWarFieldViewModel.Model.ScenarioID, this.selectedWarFieldViewModel.Model.WarFieldEntranceResource),
        helperListViewCondition.ChosenFriendCharacterModel,
        this.characterFacade,
        DateUtil.UnixTimeAsSecs(),
        InventoryModel.WarFieldTicket());
      gateKeeperFacade.Initialize(gateKeeper, this.gateKeeperFacade.gameObject, this.OnTappedDeckOrganizeButton, this.OnTappedCityButton);
    }

  }
}
