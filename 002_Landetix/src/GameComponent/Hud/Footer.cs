/*
 * Drives the footer HUD: floating city, war-field and advent-calendar buttons; a slide-out options
 * menu with character and "other" sub-menus; badges and balloons; and the city information bar.
 * Initialize wires the child buttons, the gold-update handler and the lock-state model, then calls
 * SetMode. SetMode decides, for each HudMode, which groups and buttons are visible and which
 * button for the current screen is disabled. Show and Hide tween the left, right and center
 * groups, while OpenOptions and CloseOptions animate the option buttons under a touch guard and
 * keep this object on the back-key history stack. Click handlers close the menu, then run a
 * replaceable action or hide the footer and switch scenes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;

using TeldaRel.Localize;
using Landetix.Dao.PlayerData;

using TeldaRel;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using TeldaRel.DeAL;
using Landetix.Dao.MasterData;

using Landetix.GameComponent.Other.OtherView;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Inventory;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.Shop;
using Landetix.GameComponent.Other;
using Landetix.GameComponent.Character;

using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Hud;
using Landetix.Events;

using Landetix.GameComponent.Tutorial;
using Landetix.Model.Tutorial;
using Landetix.Model.Inventory;
using Landetix.Model.UserSetting;
using Landetix.Model.Character.Enhancement;
using Landetix.Model.SceneParameter;
using Landetix.Model.Gacha;
using Landetix.Model.Identification;

namespace Landetix.GameComponent.Hud {
	/// <summary>
	/// フッター共通クラス
	/// </summary>
	public class Footer : GameBehaviour, IBackKeyAcceptable {


		/// <summary>
		/// Values are cast to indices into subOptionsForChara, so their order must match the
		/// serialized array. Enhance, at index 0, is the button whose fade-in shows the enhancement
		/// balloon in OpenSubOptionsForChara.
		/// </summary>
		public enum CharaSubOptionsButton
		{
			Enhance = 0,
			Evolution,
			TraitTransmission,
			TraitInheritance,
			Banishment,
			List,
			Gallery
		}

		/// <summary>
		/// フッターの表示状態
		/// </summary>
		private enum FooterStatus
		{
			/// <summary>
			/// Tracked separately for the left, right and center groups so the tween methods can
			/// skip a group that is already in the requested state.
			/// </summary>
			Showed = 0,
			Hidden
		}

		/// <summary>
		/// オプションボタンの表示方法（サイズ違い）
		/// </summary>
		private enum OptionButtonMode
		{
			/// <summary>
			/// None is passed to SetOptionButton to leave the sprite untouched; Normal and Small
			/// are indices into optionButtonSpriteName.
			/// </summary>
			None = -1,
			Normal = 0,
			Small
		}

		/// <summary>
		/// オプションボタンの種類
		/// </summary>
		private enum OptionsButton
		{
			/// <summary>
			/// Values other than None index the options array. None is the "nothing disabled" value
			/// of disabledOptionsButton, and -1 never equals a loop index in
			/// SetEnableOtherOptionItems.
			/// </summary>
			None = -1,
			Deck = 0,
			Chara,
			Gacha,
			Inventory,
			Friend,
			Other
		}

		/// <summary>
		/// Cast to an index into subOptionsForOther by EnableOtherSubOptionsButton; that array's
		/// order is fixed by InitializeSubOptionsForOther.
		/// </summary>
		public enum OtherSubOptionsButton
		{
			Profile,
			Shop,
			Help,
			Settings,
		}

		/// <summary>
		/// Scale that sub-option buttons start at and shrink back to when their sub-menu closes;
		/// opening tweens them up to 1.
		/// </summary>
		private const float subOptionMinScale = 0.7f;
		private const float subOptionOpenDuration = 0.15f;
		/// <summary>
		/// Local x offset of the parked, off-screen option buttons. Initialize shifts each button
		/// right by this amount, and the open and close tweens move between x = 0 and x = 300.
		/// </summary>
		private const int optionOutPosition = 300;
		/// <summary>
		/// Stagger between option button tweens. If options held six buttons, opening would delay
		/// index 0 by 5 × 0.015 = 0.075 s and index 5 by 0; closing reverses the order.
		/// </summary>
		public const float OptionSlideInterval = 0.015f;
		public const float OptionSlideDuration = 0.15f;
		/// <summary>
		/// One touch-guard key is shared by the open and close animations, and it is released in
		/// the finishing callback of the last option's tween.
		/// </summary>
		private const string GlobalMenuTouchGuardKey = "GlobalMenuTouchGuard";

		// Floating Button
		[SerializeField]
		private FooterGoToCityButton goToCityButton = null;

		/// <summary>
		/// Its Initialize callback toggles optionCloseFilm, so the film also covers the screen
		/// while the war-field options are open.
		/// </summary>
		[SerializeField]
		private FooterWarFieldButton warFieldButton = null;

		[SerializeField]
		private FooterAdventCalendarButton adventCalendarButton = null;

		// Sub Button
		[SerializeField]
		private GameObject optionButton = null;

		/// <summary>
		/// Main option buttons, indexed by OptionsButton. They stay inactive and off-screen until
		/// OpenOptions slides them in.
		/// </summary>
		[SerializeField]
		private GameObject[] options = null;

		/// <summary>
		/// Character sub-menu buttons, indexed by CharaSubOptionsButton. They are hidden by
		/// InitializeSubOptionGO until the character option is pressed.
		/// </summary>
		[SerializeField]
		private GameObject[] subOptionsForChara = null;

		[SerializeField]
		private GameObject gachaButton = null;

		[SerializeField]
		private GameObject subOptionProfileButton = null;

		[SerializeField]
		private GameObject subOptionCommunicationButton = null;

		[SerializeField]
		private GameObject subOptionShopButton = null;

		[SerializeField]
		private GameObject subOptionHelpButton = null;

		[SerializeField]
		private GameObject subOptionOtherButton = null;

		/// <summary>
		/// Not serialized. It is built from the five serialized sub-option buttons in
		/// InitializeSubOptionsForOther, so it stays null until Initialize has run, and
		/// EnableAllButton cannot iterate it before then.
		/// </summary>
		private GameObject[] subOptionsForOther = null;

		// Badge
		[SerializeField]
		private GlobalMenuBadge optionButtonBadge;

		/// <summary>
		/// UpdateGlobalMenuBadge writes the same value to this badge and to evolutionButtonBadge.
		/// </summary>
		[SerializeField]
		private GlobalMenuBadge charaButtonBadge;

		[SerializeField]
		private GlobalMenuBadge gachaButtonBadge;

		[SerializeField]
		private GlobalMenuBadge evolutionButtonBadge;

		[SerializeField]
		private GlobalMenuBadge friendButtonBadge;

		/// <summary>
		/// Each balloon is shown only while its flag is set: the character ones by
		/// isEnhancementSuccessRateUp, the gacha one by isShowGachaBalloon, and the other and shop
		/// ones by isGemDiscount.
		/// </summary>
		[SerializeField]
		private Balloon characterBalloon = null;

		[SerializeField]
		private Balloon characterEnhancementBalloon = null;

		[SerializeField]
		private Balloon gachaBalloon = null;

		[SerializeField]
		private Balloon otherBalloon = null;

		[SerializeField]
		private Balloon shopBalloon = null;

		/// <summary>
		/// Each light is played and stopped together with the balloon of the same name and under
		/// the same flag.
		/// </summary>
		[SerializeField]
		private ButtonLight characterButtonLight = null;

		[SerializeField]
		private ButtonLight characterEnhancementButtonLight = null;

		[SerializeField]
		private ButtonLight gachaButtonLight = null;

		[SerializeField]
		private ButtonLight otherButtonLight = null;

		[SerializeField]
		private ButtonLight shopButtonLight = null;

		/// <summary>
		/// The three groups slide between local zero (shown) and their serialized *HidePos vectors
		/// (hidden) in TweenLeftItems, TweenRightItems and TweenCenterItems.
		/// </summary>
		[SerializeField]
		private GameObject leftItems = null;

		[SerializeField]
		private GameObject rightItems = null;

		[SerializeField]
		private GameObject centerItems = null;

		// Option Background
		[SerializeField]
		private GameObject optionCloseFilm = null;

		/// <summary>
		/// Shown only in the three scenario modes, with a per-mode setup call; every other SetMode
		/// branch hides it.
		/// </summary>
		[SerializeField]
		private ScenarioTypeSelector scenarioTypeSelector = null;

		[SerializeField]
		private GameObject cityInformationBar = null;

		/// <summary>
		/// HideImmediately snaps the left and right groups to these positions without tweening.
		/// </summary>
		[SerializeField]
		private Vector3 leftItemsHidePos = Vector3.zero;

		[SerializeField]
		private Vector3 rightItemsHidePos = Vector3.zero;

		[SerializeField]
		private Vector3 centerItemsHidePos = Vector3.zero;

		/// <summary>
		/// Assumes the banner starts slid in. The flag flips only in the Header's completion
		/// callback, so a second slide request made before that callback fires passes the check and
		/// is issued again.
		/// </summary>
		private bool isCityBannerSlideIn = true;

		[SerializeField]
		private FooterBackground footerBackground;

		/// <summary>
		/// Duration of the group slide tweens, and also the wait in HideCoroutine, so a Hide
		/// callback runs only after the slide-out has had time to finish.
		/// </summary>
		private readonly float optionButtonTweenTime = 0.5f;

		/// <summary>
		/// 各フッターシーンで設定可能なパラメーター
		/// </summary>
		private IDictionary<Scenes, object> sceneParameters = new Dictionary<Scenes, object>();

		// SpriteName order must be compatible with the enum OptionButtonMode
		private string[] optionButtonSpriteName = new string[] {
			"menu_btn",
			"menu_btn_s"
		};

		/// <summary>
		/// This action and the four below are replaceable through their Set… methods and restored
		/// to a built-in default by their Reset… methods, all of which Initialize calls.
		/// </summary>
		private Action evolutionMaterialsButtonAction = null;

		private Action inventoryItemsButtonAction = null;

		private Action otherButtonAction = null;

		private Action communicationButtonAction = null;

		private Action friendButtonAction = null;

		/// <summary>
		/// Fetched and initialized in Initialize.
		/// </summary>
		private FooterLeftItemsController leftItemsController = null;

		/// <summary>
		/// All three groups start Hidden, so the first Show tweens every active group in.
		/// </summary>
		private FooterStatus leftItemStatus = FooterStatus.Hidden;
		private FooterStatus rightItemStatus = FooterStatus.Hidden;
		private FooterStatus centerItemStatus = FooterStatus.Hidden;

		/// <summary>
		/// Option button for the screen currently shown, recorded when SetMode disables it.
		/// SetEnableOtherOptionItems skips it, so collapsing a sub-menu does not re-enable it.
		/// SetMode resets it to None before choosing a branch.
		/// </summary>
		private OptionsButton disabledOptionsButton = OptionsButton.None;

		private HudMode mode;
		/// <summary>
		/// Set at the start of OpenOptions and cleared when CloseOptions starts the slide-out, not
		/// when the tweens end.
		/// </summary>
		private bool isOptionsOpen = false;
		/// <summary>
		/// The sub-menu flags are likewise set and cleared at the start of their open and close
		/// methods, before any fade finishes.
		/// </summary>
		private bool isSubOptionsForCharaOpening = false;
		private bool isSubOptionsForOtherOpening = false;

		/// <summary>
		/// Holds the lock state of the Battle, Castle and Option buttons and reports changes
		/// through ChangeLockedState, which OnChangeLockedState turns into Lock and Unlock calls.
		/// </summary>
		private FooterLockStateModel footerLockStateModel = null;

		/// <summary>
		/// Cached by the default evolution-materials action so a second press shows the existing
		/// popup instead of instantiating another one.
		/// </summary>
		private CityDialogBase evolutionMaterialsDialog;

		private CityDialogBase inventoryItemsDialog;

		/// <summary>
		/// One-shot hook. OnClickOptionCloseFilm invokes it and then clears it, and SetMode also
		/// clears it on every mode change.
		/// </summary>
		public Action OnClickOptionCloseFilmAction = null;

		/// <summary>
		/// Write-only from outside through IsEvolutionalCharaExist. The three flags below are
		/// recomputed by the Check… methods in Show and OpenOptions.
		/// </summary>
		private bool isEvolutionalCharaExist = false;
		private bool isEnhancementSuccessRateUp = false;
		private bool isShowGachaBalloon = false;
		private bool isGemDiscount = false;

		/// <summary>
		/// Kept in a field so OnDestroy can unregister the same delegate instance that Initialize
		/// registered.
		/// </summary>
		private InventoryModifiedEvent.HandleFunc goldUpdatedHandler = null;

		public bool IsOptionsOpen {
			get {
				return isOptionsOpen;
			}
		}

		/// <summary>
		/// In NonCity and NPCWarField the menu uses footerBackground as its backdrop; every other
		/// mode uses HudManager.Filter.
		/// </summary>
		public bool ShouldShowOptionBackground {
			get {
				return this.mode == HudMode.NonCity || mode == HudMode.NPCWarField;
			}
		}

		/// <summary>
		/// Takes effect only at the next UpdateGlobalMenuBadge.
		/// </summary>
		public bool IsEvolutionalCharaExist {
			set {
				isEvolutionalCharaExist = value;
			}
		}

		#region Initialize

		/// <summary>
		/// Must run once before any other member. SetMode is called only after footerLockStateModel
		/// exists, because it ends with UpdateLockedStateButton. The buttons are parked afterwards
		/// so the first OpenOptions slides them in from x = optionOutPosition.
		/// </summary>
		public void Initialize(HudMode mode = HudMode.NonCity)
		{
			this.leftItemsController = this.leftItems.GetComponent<FooterLeftItemsController>();
			this.leftItemsController.Initialize();

			this.goToCityButton.Initialize();
			this.warFieldButton.Initialize(delegate(bool value) {
				this.optionCloseFilm.SetActive(value);
			});
			this.adventCalendarButton.Initialize();
			this.scenarioTypeSelector.Initialize();

			// Any gold change rebuilds every badge, not only the ones that depend on currency.
			this.goldUpdatedHandler = delegate() {
				this.UpdateGlobalMenuBadge();
			};
			InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.GoldUpdated, this.goldUpdatedHandler);

			// Created before SetMode, whose final step calls Update on this model.
			this.footerLockStateModel = new FooterLockStateModel();
			this.footerLockStateModel.ChangeLockedState += this.OnChangeLockedState;

			SetMode(mode);

			// Registers these objects with the tutorial's touch masks so tutorial steps can
			// highlight them.
			Singleton<TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.FooterWarFieldOptionButtonSelection, this.warFieldButton.gameObject);
			Singleton<TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.OptionButtonSelection, this.optionButton);
			Singleton<TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.GachaButtonSelection, this.gachaButton);

			// The shift is relative to the position set in the prefab; OpenOptions later tweens
			// with absolute x values of optionOutPosition and 0.
			foreach (var button in this.options) {
				button.transform.localPosition += Vector3.right * optionOutPosition;
				button.SetActive(false);
			}
			foreach (var subOptionForChara in this.subOptionsForChara) {
				this.InitializeSubOptionGO(subOptionForChara);
			}

			// Builds subOptionsForOther before hiding its entries the same way as the character
			// buttons.
			this.InitializeSubOptionsForOther();

			this.optionCloseFilm.SetActive(false);

			// Installs the default actions; callers can later swap them through the Set… methods.
			this.ResetEvolutionMaterialsButtonAction();
			this.ResetInventoryItemsButtonAction();
			this.ResetOtherButtonEvent();
			this.ResetFriendButtonAction();
			this.ResetCommunicationButtonEvent();
		}

		#endregion Initialize

		/// <summary>
		/// シーンに設定をパラメータとして渡す
		/// </summary>
		/// <param name="scene">Scene.</param>
		/// <param name="sceneParameter">Scene parameter.</param>
		public void SetSceneParameter(Scenes scene, object sceneParameter) {
			// Overwrites any earlier entry for the same scene. Only the DeckOrganize and
			// ChallengeWarField entries are read, in SwitchToDeckScene and SwitchToProfileScene.
			this.sceneParameters[scene] = sceneParameter;
		}

		/// <summary>
		/// シーンパラメータをリセットする
		/// </summary>
		/// <param name="scene">Scene.</param>
		public void ResetSceneParameter(Scenes scene) {
			// Does nothing when no parameter is stored for the scene.
			if (this.sceneParameters.ContainsKey(scene)) {
				this.sceneParameters.Remove(scene);
			}
		}

		/// <summary>
		/// The insertion order fixes the indices: Profile is 0, Communication 1, Shop 2, Help 3 and
		/// Other 4.
		/// </summary>
		private void InitializeSubOptionsForOther()
		{
			var others = new List<GameObject>();
			others.Add(this.subOptionProfileButton);
			others.Add(this.subOptionCommunicationButton);
			others.Add(this.subOptionShopButton);
			others.Add(this.subOptionHelpButton);
			others.Add(this.subOptionOtherButton);
			this.subOptionsForOther = others.ToArray();

			foreach (var subOptionForOther in this.subOptionsForOther) {
				this.InitializeSubOptionGO(subOptionForOther);
			}
		}

		/// <summary>
		/// Hidden sub-option state: scaled down, transparent and inactive. The open tweens take
		/// alpha to 1 and scale to 1 from here.
		/// </summary>
		private void InitializeSubOptionGO(GameObject buttonGO)
		{
			buttonGO.transform.localScale = Vector3.one * subOptionMinScale;
			buttonGO.GetComponent<UISprite>().alpha = 0.0f;
			buttonGO.SetActive(false);
		}

		#region SetMode

		/// <summary>
		/// Applies one HudMode. Each branch decides the scenario selector, the city and war-field
		/// buttons, which item groups are active, the option button and the information bar.
		/// Screen-specific branches also disable the option or character sub-option leading to the
		/// screen already shown. Called from Initialize, Show, and OpenOptions through
		/// ResetCurrentMode.
		/// </summary>
		public void SetMode(HudMode mode)
		{
			this.mode = mode;

			// Cleared before branching so that only the current mode's disabled option survives.
			this.disabledOptionsButton = OptionsButton.None;

			this.OnClickOptionCloseFilmAction = null;

			// Puts the option button back under rightItems on every mode change.
			UIMisc.ChangeUIParent(optionButton, rightItems.transform);

			// アドベントカレンダーボタンは、カレンダー対象時以外は非表示が常に保証される
			if (this.mode != HudMode.NonCity) {
				this.adventCalendarButton.Hide();
			}

			// NonCity is the only mode that shows the war-field and advent-calendar buttons and
			// hides the go-to-city button.
			if (this.mode == HudMode.NonCity) {
				this.scenarioTypeSelector.Hide();
				this.goToCityButton.SetDefaultScale();
				this.goToCityButton.Hide();
				this.warFieldButton.Setup();
				this.warFieldButton.Show();
				this.adventCalendarButton.Setup ();
				this.adventCalendarButton.Show ();
				this.leftItems.SetActive(true);
				this.rightItems.SetActive(true);
				this.SetOptionButton(true, OptionButtonMode.Normal);
				this.cityInformationBar.SetActive(true);
				this.ResetCityInformationBarBackgroundAtlas();
			}
			else if (this.mode == HudMode.Gacha) {
				this.scenarioTypeSelector.Hide();
				this.leftItems.SetActive(false);
				this.rightItems.SetActive(true);
				this.SetOptionButton(false, OptionButtonMode.None);
				this.EnableOptionsButton(OptionsButton.Gacha, false);
				this.cityInformationBar.SetActive(false);
			}
			else if (this.mode == HudMode.CharacterBanishment) {
				this.scenarioTypeSelector.Hide();
				this.leftItems.SetActive(false);
				this.rightItems.SetActive(true);
				this.SetOptionButton(false, OptionButtonMode.None);
				this.EnableCharaSubOptionsButton(CharaSubOptionsButton.Banishment, false);
				this.cityInformationBar.SetActive(false);
			}
			else if (this.mode == HudMode.DeckOrganize) {
				this.scenarioTypeSelector.Hide();
				this.leftItems.SetActive(false);
				this.rightItems.SetActive(true);
				this.SetOptionButton(false, OptionButtonMode.None);
				this.EnableOptionsButton(OptionsButton.Deck, false);
				this.cityInformationBar.SetActive(false);
			}
			else if (this.mode == HudMode.CharacterEnhancement) {
				this.scenarioTypeSelector.Hide();
				this.leftItems.SetActive(false);
				this.rightItems.SetActive(true);
				this.SetOptionButton(false, OptionButtonMode.None);
				this.EnableCharaSubOptionsButton(CharaSubOptionsButton.Enhance, false);
				this.cityInformationBar.SetActive(false);
			}
			else if (this.mode == HudMode.CharacterEvolution) {
				this.scenarioTypeSelector.Hide();
				this.leftItems.SetActive(false);
				this.rightItems.SetActive(true);
				this.SetOptionButton(false, OptionButtonMode.None);
				this.EnableCharaSubOptionsButton(CharaSubOptionsButton.Evolution, false);
				this.cityInformationBar.SetActive(false);
			}
			else if (this.mode == HudMode.CharacterTraitTransmission) {
				this.scenarioTypeSelector.Hide();
				this.leftItems.SetActive(false);
				this.rightItems.SetActive(true);
				this.SetOptionButton(false, OptionButtonMode.None);
				this.EnableCharaSubOptionsButton(CharaSubOptionsButton.TraitTransmission, false);
				this.cityInformationBar.SetActive(false);
			}
			else if (this.mode == HudMode.CharacterTraitInheritance) {
				this.scenarioTypeSelector.Hide();
				this.leftItems.SetActive(false);
				this.rightItems.SetActive(true);
				this.SetOptionButton(false, OptionButtonMode.None);
				this.EnableCharaSubOptionsButton(CharaSubOptionsButton.TraitInheritance, false);
				this.cityInformationBar.SetActive(false);
			}
			else if (this.mode == HudMode.WorldScenario) {
				this.scenarioTypeSelector.SetupToWorldScenario();
				this.scenarioTypeSelector.Show();
				this.goToCityButton.SetSmallScale();
				this.goToCityButton.Show();
				this.warFieldButton.Hide();
				this.leftItems.SetActive(true);
				this.rightItems.SetActive(true);
				this.cityInformationBar.SetActive(false);
				this.SetOptionButton(true, OptionButtonMode.Normal);
			}
			else if (this.mode == HudMode.ReinforcementScenario) {
				this.scenarioTypeSelector.SetupToReinforcementScenario();
				this.scenarioTypeSelector.Show();
				this.goToCityButton.SetSmallScale();
				this.goToCityButton.Show();
				this.warFieldButton.Hide();
				this.leftItems.SetActive(true);
				this.rightItems.SetActive(true);
				this.cityInformationBar.SetActive(false);
				this.SetOptionButton(true, OptionButtonMode.Normal);
			}
			else if (this.mode == HudMode.EventScenario) {
				this.scenarioTypeSelector.SetupToEventScenarioButton();
				this.scenarioTypeSelector.Show();
				this.goToCityButton.SetSmallScale();
				this.goToCityButton.Show();
				this.warFieldButton.Hide();
				this.leftItems.SetActive(true);
				this.rightItems.SetActive(true);
				this.cityInformationBar.SetActive(false);
				this.SetOptionButton(true, OptionButtonMode.Normal);
			}
			else if (this.mode == HudMode.NPCWarField || this.mode == HudMode.Pvp) {
				this.scenarioTypeSelector.Hide();
				this.goToCityButton.SetSmallScale();
				this.goToCityButton.Show();
				this.warFieldButton.Hide();
				this.leftItems.SetActive(true);
				this.rightItems.SetActive(true);
				this.cityInformationBar.SetActive(true);
				this.SetOptionButton(true, OptionButtonMode.Normal);
			}
			else if (this.mode == HudMode.Profile) {
				this.scenarioTypeSelector.Hide();
				this.leftItems.SetActive(false);
				this.rightItems.SetActive(false);
				this.SetOptionButton(false, OptionButtonMode.None);
			}
			else if (this.mode == HudMode.CharacterOwnList) {
				this.scenarioTypeSelector.Hide();
				this.leftItems.SetActive(false);
				this.rightItems.SetActive(true);
				this.SetOptionButton(false, OptionButtonMode.None);
				this.EnableCharaSubOptionsButton(CharaSubOptionsButton.List, false);
				this.cityInformationBar.SetActive(false);
			}
			else if (this.mode == HudMode.CharacterDictionary) {
				this.scenarioTypeSelector.Hide();
				this.leftItems.SetActive(false);
				this.rightItems.SetActive(true);
				this.SetOptionButton(false, OptionButtonMode.None);
				this.EnableCharaSubOptionsButton(CharaSubOptionsButton.Gallery, false);
				this.cityInformationBar.SetActive(false);
			}
			else if (this.mode == HudMode.RankMatch) {
				this.scenarioTypeSelector.Hide();
				this.goToCityButton.SetSmallScale();
				this.goToCityButton.Show();
				this.warFieldButton.Hide();
				this.leftItems.SetActive(true);
				this.rightItems.SetActive(true);
				this.SetOptionButton(true, OptionButtonMode.Normal);
				this.cityInformationBar.SetActive(true);
			}
			else if (this.mode == HudMode.OnlyToCity) {
				this.scenarioTypeSelector.Hide();
				this.goToCityButton.SetDefaultScale();
				this.goToCityButton.Show();
				this.warFieldButton.Hide();
				this.leftItems.SetActive(true);
				this.rightItems.SetActive(false);
				this.SetOptionButton(false, OptionButtonMode.None);
				this.cityInformationBar.SetActive(false);
			}
			else if (this.mode == HudMode.ChallengeWarFieldTop) {
				this.scenarioTypeSelector.Hide();
				this.goToCityButton.SetSmallScale();
				this.goToCityButton.Show();
				this.warFieldButton.Hide();
				this.leftItems.SetActive(true);
				this.rightItems.SetActive(true);
				this.cityInformationBar.SetActive(false);
				this.SetOptionButton(true, OptionButtonMode.Normal);
			}
			else if (this.mode == HudMode.ChallengeWarFieldConfirmation) {
				this.scenarioTypeSelector.Hide();
				this.warFieldButton.Hide();
				this.leftItems.SetActive(false);
				this.rightItems.SetActive(true);
				this.cityInformationBar.SetActive(false);
				this.SetOptionButton(true, OptionButtonMode.Normal);
			}
			else {
				this.scenarioTypeSelector.Hide();
				this.goToCityButton.SetDefaultScale();
				this.goToCityButton.Show();
				this.warFieldButton.Hide();
				this.leftItems.SetActive(true);
				this.rightItems.SetActive(true);
				this.SetOptionButton(false, OptionButtonMode.None);
				this.cityInformationBar.SetActive(false);
			}

			// Run after the branch, so badge values and lock states are applied on top of the
			// visibility just set.
			this.UpdateCityBadge();

			this.UpdateGlobalMenuBadge();

			this.UpdateLockedStateButton();
		}

		#endregion SetMode

		/// <summary>
		/// Reapplies the current mode. OpenOptions calls this right after EnableAllButton so that
		/// the screen's own option is disabled again.
		/// </summary>
		private void ResetCurrentMode()
		{
			this.SetMode(this.mode);
		}

		/// <summary>
		/// With Normal (0) the button gets sprite "menu_btn" and with Small (1) "menu_btn_s".
		/// MakePixelPerfect then resizes the widget to that sprite. None changes only the active
		/// state.
		/// </summary>
		private void SetOptionButton(bool isEnable, OptionButtonMode buttonMode = OptionButtonMode.None)
		{
			this.optionButton.SetActive(isEnable);
			if (buttonMode != OptionButtonMode.None) {
				UIButton button = this.optionButton.GetComponent<UIButton>();
				button.normalSprite = this.optionButtonSpriteName[(int)buttonMode];
				var uiSprite = this.optionButton.GetComponent<UISprite>();
				uiSprite.MakePixelPerfect();
			}
		}

		/// <summary>
		/// Records the button only when disabling it; re-enabling does not clear
		/// disabledOptionsButton.
		/// </summary>
		private void EnableOptionsButton(OptionsButton optionsButton, bool isEnabled) {
			this.options[(int)optionsButton].GetComponent<UIButton>().isEnabled = isEnabled;
			if (!isEnabled) {
				this.disabledOptionsButton = optionsButton;
			}
		}

		private void EnableCharaSubOptionsButton(CharaSubOptionsButton charaSubOptionsButton, bool isEnabled) {
			this.subOptionsForChara[(int)charaSubOptionsButton].GetComponent<UIButton>().isEnabled = isEnabled;
		}

		private void EnableOtherSubOptionsButton(OtherSubOptionsButton otherSubOptionsButton, bool isEnabled) {
			this.subOptionsForOther[(int)otherSubOptionsButton].GetComponent<UIButton>().isEnabled = isEnabled;
		}

		/// <summary>
		/// Affects only the menu and sub-menu buttons, not the option button or the floating
		/// buttons.
		/// </summary>
		private void EnableAllButton(bool isEnabled = true) {
			foreach (var button in this.options) {
				button.GetComponent<UIButton>().isEnabled = isEnabled;
			}

			foreach (var subOptionForChara in this.subOptionsForChara) {
				subOptionForChara.GetComponent<UIButton>().isEnabled = isEnabled;
			}

			foreach (var subOptionForOther in this.subOptionsForOther) {
				subOptionForOther.GetComponent<UIButton>().isEnabled = isEnabled;
			}
		}

		#region SetIndicator

		#region バッジ

		/// <summary>
		/// バッジ（タップすると表示されるバルーン）を最新情報に更新します。
		/// </summary>
		public void UpdateGlobalMenuBadge()
		{
			// The option-button badge is the sum of the evolution count and the gacha count. For
			// example, with isEvolutionalCharaExist true and 3 purchasable gem gacha draws,
			// optionBadgeValue is 1 and the badge shows 1 + 3 = 4.
			int optionBadgeValue = 0;
			int charaBadgeValue = 0;
			if (this.isEvolutionalCharaExist) {
				optionBadgeValue++;
				charaBadgeValue += -1;
			}

			this.charaButtonBadge.SetValue(charaBadgeValue);
			this.evolutionButtonBadge.SetValue(charaBadgeValue);

			GachaModel gachaModel = ModelFacade.Get<GachaModel>();
			// The model's count is cast to int before it is shown.
			int gachaBadgeValue = (int)gachaModel.GetCanPurchaseGachaTimes(CurrencyType.Gem);
			this.gachaButtonBadge.SetValue(gachaBadgeValue);

			this.UpdateFriendButtonBadge();

			int sum = optionBadgeValue + gachaBadgeValue;
			this.optionButtonBadge.SetValue(sum);
		}

		public void UpdateFriendButtonBadge()
		{
			// The heap entry is unboxed as int, so any other stored type would throw; a missing
			// entry shows 0.
			var heapObj = HeapManager.Get("ReceivedFriendRequestCount");
			if (heapObj != null) {
				var receivedFriendRequestCount = (int)heapObj;
				this.friendButtonBadge.SetValue(receivedFriendRequestCount);
			} else {
				this.friendButtonBadge.SetValue(0);
			}
		}

		/// <summary>
		/// For Chara
		/// </summary>
		private void ShowCharaButtonBadge() {
			this.charaButtonBadge.ShowBadge();
		}

		private void HideCharaButtonBadge() {
			this.charaButtonBadge.HideBadge();
		}

		private void ShowOptionButtonBadge() {
			this.optionButtonBadge.ShowBadge();
		}

		private void HideOptionButtonBadge() {
			this.optionButtonBadge.HideBadge();
		}

		/// <summary>
		/// Shows the three main-menu balloons; each call does nothing unless its flag is set.
		/// </summary>
		private void ShowMenuBalloon() {
			this.ShowCharacterBalloon();
			this.ShowGachaBalloon();
			this.ShowOtherBalloon();
		}

		private void HideMenuBalloon() {
			this.HideCharacterBalloon();
			this.HideGachaBalloon();
			this.HideOtherBalloon();
		}

		/// <summary>
		/// Show and hide for each balloon are gated on the same flag, which is refreshed in Show
		/// (enhancement) and OpenOptions (gacha and gem discount).
		/// </summary>
		private void ShowCharacterBalloon() {
			if (this.isEnhancementSuccessRateUp) {
				this.characterBalloon.Show();
				this.characterButtonLight.Play();
			}
		}

		private void HideCharacterBalloon() {
			if (this.isEnhancementSuccessRateUp) {
				this.characterBalloon.Hide();
				this.characterButtonLight.Stop();
			}
		}

		private void ShowEnhancementBalloon() {
			if (this.isEnhancementSuccessRateUp) {
				this.characterEnhancementBalloon.Show();
				this.characterEnhancementButtonLight.Play();
			}
		}

		private void HideEnhancementBalloon() {
			if (this.isEnhancementSuccessRateUp) {
				this.characterEnhancementBalloon.Hide();
				this.characterEnhancementButtonLight.Stop();
			}
		}

		private void ShowGachaBalloon() {
			if (this.isShowGachaBalloon) {
				this.gachaBalloon.Show();
				this.gachaButtonLight.Play();
			}
		}

		private void HideGachaBalloon() {
			if (this.isShowGachaBalloon) {
				this.gachaBalloon.Hide();
				this.gachaButtonLight.Stop();
			}
		}

		private void ShowOtherBalloon() {
			if (this.isGemDiscount) {
				this.otherBalloon.Show();
				this.otherButtonLight.Play();
			}
		}

		private void HideOtherBalloon() {
			if (this.isGemDiscount) {
				this.otherBalloon.Hide();
				this.otherButtonLight.Stop();
			}
		}

		private void ShowShopBalloon() {
			if (this.isGemDiscount) {
				this.shopBalloon.Show();
				this.shopButtonLight.Play();
			}
		}

		private void HideShopBalloon() {
			if (this.isGemDiscount) {
				this.shopBalloon.Hide();
				this.shopButtonLight.Stop();
			}
		}
		#endregion バッジ

		#endregion SetIndicator

		#region CityBanner
		/// <summary>
		/// Slides in only when the recorded state is "out"; the state changes when the Header
		/// reports that the slide is complete.
		/// </summary>
		public void SlideInCityBanner() {
			if (!this.isCityBannerSlideIn) {
				HudManager.Header.SlideInCityBanner(delegate {
					this.isCityBannerSlideIn = true;
				});
			}
		}
		public void SlideOutCityBanner() {
			if (this.isCityBannerSlideIn) {
				HudManager.Header.SlideOutCityBanner(delegate {
					this.isCityBannerSlideIn = false;
				});
			}
		}
		#endregion CityBanner

		#region onClick

		#region onClick_goToCity

		public void OnClickGoToCityButton()
		{
			this.goToCityButton.OnTapGoToCityButton();
		}

		/// <summary>
		/// シティボタンロック状態を再計算し、UIに反映する
		/// </summary>
		private void UpdateLockedStateButton()
		{
			// The model reports results through ChangeLockedState, which Initialize routed to
			// OnChangeLockedState.
			this.footerLockStateModel.Update();
		}

		private void OnChangeLockedState(FooterButtonType buttonType, bool isLocked)
		{
			if (isLocked) {
				this.OnChangeToLockedState(buttonType);
			} else {
				this.OnChangeToUnlockedState(buttonType);
			}
		}

		private void OnChangeToLockedState(FooterButtonType buttonType)
		{
			// Any FooterButtonType other than Battle, Castle or Option throws.
			switch (buttonType) {
				case FooterButtonType.Battle:
					this.warFieldButton.Lock();
					break;
				case FooterButtonType.Castle:
					this.goToCityButton.Lock();
					break;
				case FooterButtonType.Option:
					this.optionButton.GetComponent<LockButton>().Lock();
					break;
				default:
					throw new System.Exception("invalid button type:" + buttonType);
			}
		}

		private void OnChangeToUnlockedState(FooterButtonType buttonType)
		{
			switch (buttonType) {
				case FooterButtonType.Battle:
					this.warFieldButton.Unlock();
					break;
				case FooterButtonType.Castle:
					goToCityButton.Unlock();
					break;
				case FooterButtonType.Option:
					this.optionButton.GetComponent<LockButton>().Unlock();
					break;
				default:
					throw new System.Exception("invalid button type:" + buttonType);
			}
		}
		#endregion onClick_goToCity

		/// <summary>
		/// Closes the war-field options first so the two menus are never open together, then
		/// toggles the main menu.
		/// </summary>
		public void OnClickOptionButton() {
			this.CloseWarFieldOptionsIfOpened();

			if (isOptionsOpen) {
				this.CloseOptions(null, true);
			} else {
				this.OpenOptions();
			}
		}

		/// <summary>
		/// Every lock method below goes through the model, so the change reaches the buttons only
		/// through its event.
		/// </summary>
		public void LockAllButtons() {
			this.footerLockStateModel.LockAll();
		}

		public void UnlockAllButtons() {
			this.footerLockStateModel.UnlockAll();
		}

		public void LockCastleButton() {
			this.footerLockStateModel.SetLockStatus(FooterButtonType.Castle, true);
		}

		public void LockBattleButton() {
			this.footerLockStateModel.SetLockStatus(FooterButtonType.Battle, true);
		}

		public void LockOptionButton() {
			this.footerLockStateModel.SetLockStatus(FooterButtonType.Option, true);
		}

		public void UnlockOptionButton() {
			this.footerLockStateModel.SetLockStatus(FooterButtonType.Option, false);
		}

		public void UnlockBattleButton() {
			this.footerLockStateModel.SetLockStatus(FooterButtonType.Battle, false);
		}

		public void UnlockCastleButton() {
			this.footerLockStateModel.SetLockStatus(FooterButtonType.Castle, false);
		}

		#region Options

		/// <summary>
		/// Guards touches until the slide-in ends, refreshes the gacha and discount balloon flags,
		/// enables every button and then reapplies the mode so the current screen's entry stays
		/// disabled. Both sub-menus are collapsed first, so opening always starts at the top level.
		/// </summary>
		public void OpenOptions(bool isHideBadge = true)
		{
			Singleton<DeALAudio>.Instance.Play("CommonUISE", "OpenWindow");

			TouchGuardManager.Guard(GlobalMenuTouchGuardKey);

			CheckGachaBalloonStatus();
			CheckGemDiscountStatus();

			// The banner is left alone while the war-field options are open.
			if (!this.warFieldButton.IsWarFieldOptionsOpen) {
				this.SlideOutCityBanner();
			}

			this.EnableAllButton();

			this.ResetCurrentMode();

			this.isOptionsOpen = true;
			this.optionCloseFilm.SetActive(true);

			this.CloseSubOptionsForChara();
			this.CloseSubOptionsForOther();

			// Delays decrease with the index, so the last button moves first. Despite the names,
			// each tween runs from x = optionOutPosition to x = 0.
			for (int index = 0; index < this.options.Length; index++) {
				var optionGameObject = this.options[index];
				float delay = OptionSlideInterval * (this.options.Length - 1 - index);

				optionGameObject.SetActive(true);

				var toPosition = new Vector3(optionOutPosition, optionGameObject.transform.localPosition.y, 0.0f);
				var fromPosition = new Vector3(0.0f, optionGameObject.transform.localPosition.y, 0.0f);

				var tween = TweenPosition.Begin(optionGameObject, OptionSlideDuration, fromPosition);
				tween.from = toPosition;
				tween.method = UITweener.Method.EaseInOut;
				tween.delay = delay;
				// The last button's finish releases the touch guard. Index 1's finish shows the
				// balloons only if no sub-menu was opened meanwhile, and the remaining buttons
				// re-validate their widgets.
				if (index == this.options.Length - 1) {
					tween.SetOnFinished(delegate {
						UIMisc.InvalidateRecurrsively(optionGameObject);

						TouchGuardManager.Unguard(GlobalMenuTouchGuardKey);
					});
				} else if (index == 1) {					
					tween.SetOnFinished(delegate {
						if (!this.isSubOptionsForOtherOpening && !this.isSubOptionsForCharaOpening) {
							ShowMenuBalloon();
						}
					});
				} else {
					tween.SetOnFinished(delegate {
						UIMisc.InvalidateRecurrsively(optionGameObject);
					});
				}
			}

			// Uses the same backdrop choice that CloseOptions undoes.
			if (this.ShouldShowOptionBackground) {
				this.footerBackground.Open();
			} else {
				HudManager.Filter.Show();
			}

			if (isHideBadge) {
				this.HideOptionButtonBadge();
			}

			// Pushes this object only when it is not already on top, so repeated opens do not
			// stack duplicates for Back.
			if (HistoryManager.BackableElemStack.Count == 0 || (HistoryManager.BackableElemStack.Count > 0 && HistoryManager.PeekBackableElem() != this)) {
				HistoryManager.PushBackableElem(this);
			}

			// tutorial
			Singleton<TutorialDirector>.Instance.TryProgress(Landetix.Dao.MasterData.TutorialProcess.TutorialFlowTrigger.OptionWindowWillOpen);
		}

		/// <summary>
		/// Passes isClickFilm so the buttons stay enabled and closeAll false, so an open sub-menu
		/// closes alone. A sub-menu close runs the callback once per sub-option tween, and clearing
		/// the hook after the first call keeps it one-shot.
		/// </summary>
		public void OnClickOptionCloseFilm() {
			this.CloseOptions(delegate {
				if (this.OnClickOptionCloseFilmAction != null) {
					this.OnClickOptionCloseFilmAction();
					this.OnClickOptionCloseFilmAction = null;
				}
			}, false, true);

			this.CloseWarFieldOptionsIfOpened();
		}

		/// <param name="callback"></param>
		/// <param name="closeAll"></param>
		///    If this is false and sub-menu is open, close only sub menu.<br />
		///    Set to true if the intention is to close the whole menu.
		/// <param name="isClickFilm"></param>
		/// <param name="isShowBadge"></param>
		public void CloseOptions(Action callback = null, bool closeAll = false, bool isClickFilm = false, bool isShowBadge = true, bool isWarFieldButtonOpen = false)
		{
			// Unless closing via the film, all menu buttons are disabled before the active check,
			// so an inactive footer also ends up with disabled buttons.
			if (!isClickFilm) {
				this.EnableAllButton(false);
			}

			// On an inactive footer nothing else runs, and callback is never invoked.
			if (!this.gameObject.activeSelf) return;

			// With a sub-menu open, the main balloons were already hidden by the sub-menu's Open…
			// method.
			if (!this.IsSubOptionsOpening) {
				this.HideMenuBalloon();
			}

			// The close sound plays only when something is actually open.
			if (this.isSubOptionsForCharaOpening || this.isSubOptionsForOtherOpening || this.isOptionsOpen) {
				Singleton<DeALAudio>.Instance.Play("CommonUISE", "CloseWindow");
			}

			// Without closeAll, only the sub-menu closes: callback is forwarded to it and fires
			// once per sub-option, the balloons come back, and the main menu stays open. With
			// closeAll, callback is not passed to the sub-menu and waits for the main slide-out
			// instead.
			if (this.isSubOptionsForCharaOpening) {
				if (closeAll) {
					this.CloseSubOptionsForChara();
				} else {
					this.CloseSubOptionsForChara(callback);
					this.ShowMenuBalloon();
					return;
				}
			}

			if (this.isSubOptionsForOtherOpening) {
				if (closeAll) {
					this.CloseSubOptionsForOther();
				} else {
					this.CloseSubOptionsForOther(callback);
					this.ShowMenuBalloon();
					return;
				}
			}

			// A true isWarFieldButtonOpen leaves the banner slid out.
			if (!isWarFieldButtonOpen) {
				this.SlideInCityBanner();
			}

			this.optionCloseFilm.SetActive(false);

			// The callback rides on the last option's tween, so it runs only when the main menu
			// was open; if it was already closed, callback never fires. Delays grow with the
			// index, so index 0 slides out first.
			if (this.isOptionsOpen) {
				TouchGuardManager.Guard(GlobalMenuTouchGuardKey);

				for (int index = 0; index < this.options.Length; index++) {
					var fromPosition = new Vector3(0.0f, this.options[index].transform.localPosition.y, 0.0f);
					var toPosition = new Vector3(optionOutPosition, this.options[index].transform.localPosition.y, 0.0f);

					var tween = TweenPosition.Begin(this.options[index], OptionSlideDuration, toPosition);
					tween.from = fromPosition;
					tween.method = UITweener.Method.EaseInOut;
					tween.delay = OptionSlideInterval * index;
					// Copied per iteration so each finish delegate deactivates its own button.
					var option = this.options[index];
					if (index == this.options.Length - 1) {
						tween.SetOnFinished(delegate {
							// Side Effect of OnFinished() : possible to destroyed at them
							if (option != null) {
								option.SetActive(false);
								if (callback != null) {
									callback();
								}
							}
							TouchGuardManager.Unguard(GlobalMenuTouchGuardKey);
						});
					} else {
						tween.SetOnFinished(delegate {
							// Side Effect of OnFinished() : possible to destroyed at them
							if (option != null) {
								option.SetActive(false);
							}
						});
					}
				}
				// Cleared when the slide-out starts, not when it ends.
				this.isOptionsOpen = false;
			}

			if (this.ShouldShowOptionBackground) {
				this.footerBackground.Close();
			} else {
				HudManager.Filter.Hide();
			}

			if (isShowBadge) {
				this.ShowOptionButtonBadge();
			}

			// Resets where the global buttons are parented in the HUD.
			GlobalButton.ResetGlobalButtonParentInHud();

			// Pops only when this object is on top, mirroring the push in OpenOptions.
			if (HistoryManager.BackableElemStack.Count > 0 && HistoryManager.PeekBackableElem() == this) {
				HistoryManager.PopBackableElem();
			}
		}

		public bool IsSubOptionsOpening {
			get {
				return this.isSubOptionsForCharaOpening || this.isSubOptionsForOtherOpening;
			}
		}

		/// <summary>
		/// activeInHierarchy matters because SetMode hides the war-field button in every mode
		/// except NonCity.
		/// </summary>
		public void CloseWarFieldOptionsIfOpened()
		{
			if (this.warFieldButton.gameObject.activeInHierarchy && this.warFieldButton.IsWarFieldOptionsOpen) {
				this.warFieldButton.CloseWarFieldOptions();
			}
		}

		/// <summary>
		/// Back-key handler: closes the whole menu and the war-field options.
		/// </summary>
		public void Back()
		{
			this.CloseOptions(null, true);
			this.CloseWarFieldOptionsIfOpened();
		}

		#endregion Options

		#region SubOptions

		#region SubOptionsForChara

		/// <summary>
		/// Sets the flag first, shrinks and disables the other option buttons, then fades and
		/// scales every character button to full size. Only index 0's fade finish shows the
		/// enhancement balloon; the main balloons and the character badge are hidden meanwhile.
		/// </summary>
		private void OpenSubOptionsForChara()
		{
			this.isSubOptionsForCharaOpening = true;
			this.SetEnableOtherOptionItems(OptionsButton.Chara, false);

			foreach (var subOptionForChara in this.subOptionsForChara) {
				subOptionForChara.SetActive(true);

				var alphaTween = TweenAlpha.Begin(subOptionForChara, OptionSlideDuration, 1.0f);
				alphaTween.method = UITweener.Method.EaseInOut;
				if (subOptionForChara == this.subOptionsForChara[0]) {
					alphaTween.SetOnFinished(delegate {
						// Open
						ShowEnhancementBalloon();
					});
				} else {
					alphaTween.SetOnFinished(delegate {
						// Open
					});
				}

				var scaleTween = TweenScale.Begin(subOptionForChara, OptionSlideDuration, Vector3.one * 1.0f);
				scaleTween.method = UITweener.Method.EaseInOut;
			}

			this.HideCharaButtonBadge();

			HideMenuBalloon();
		}

		/// <summary>
		/// Restores the other option buttons and tweens each character button back to the hidden
		/// state. callback runs once per button, that is subOptionsForChara.Length times.
		/// </summary>
		private void CloseSubOptionsForChara(Action callback = null)
		{
			this.isSubOptionsForCharaOpening = false;
			this.SetEnableOtherOptionItems(OptionsButton.Chara, true);

			foreach (var subOptionForChara in this.subOptionsForChara) {
				var alphaTween = TweenAlpha.Begin(subOptionForChara, OptionSlideDuration, 0.0f);
				alphaTween.method = UITweener.Method.EaseInOut;
				var so = subOptionForChara;
				alphaTween.SetOnFinished(delegate {
					so.SetActive(false);
					if (callback != null) {
						callback();
					}
				});

				var scaleTween = TweenScale.Begin(subOptionForChara, OptionSlideDuration, Vector3.one * subOptionMinScale);
				scaleTween.method = UITweener.Method.EaseInOut;
			}

			this.ShowCharaButtonBadge();

			this.HideEnhancementBalloon();
		}

		#endregion SubOptionsForChara

		#region SubOptionsForOther

		/// <summary>
		/// その他ボタンを展開します。
		/// </summary>
		private void OpenSubOptionsForOther()
		{
			// Same sequence as the character sub-menu, except that index 1's fade finish shows the
			// shop balloon.
			this.isSubOptionsForOtherOpening = true;

			this.SetEnableOtherOptionItems(OptionsButton.Other, false);

			foreach (var subOptionForOther in this.subOptionsForOther) {
				subOptionForOther.SetActive(true);

				var alphaTween = TweenAlpha.Begin(subOptionForOther, OptionSlideDuration, 1.0f);
				alphaTween.method = UITweener.Method.EaseInOut;
				if (subOptionForOther == this.subOptionsForOther[1]) {
					alphaTween.SetOnFinished(delegate {
						// Open
						ShowShopBalloon();
					});
				} else {
					alphaTween.SetOnFinished(delegate {
						// Open
					});
				}

				var scaleTween = TweenScale.Begin(subOptionForOther, OptionSlideDuration, Vector3.one * 1.0f);
				scaleTween.method = UITweener.Method.EaseInOut;
			}

			HideMenuBalloon();
		}

		/// <summary>
		/// その他ボタンを折りたたみます。
		/// </summary>
		/// <param name="callback">OnFinished</param>
		private void CloseSubOptionsForOther(Action callback = null)
		{
			// callback runs once for each of the five buttons as its fade ends.
			this.isSubOptionsForOtherOpening = false;

			this.SetEnableOtherOptionItems(OptionsButton.Other, true);

			foreach (var subOptionForOther in this.subOptionsForOther) {
				var alphaTween = TweenAlpha.Begin(subOptionForOther, OptionSlideDuration, 0.0f);
				alphaTween.method = UITweener.Method.EaseInOut;
				var so = subOptionForOther;
				alphaTween.SetOnFinished(delegate {
					so.SetActive(false);
					if (callback != null) {
						callback();
					}
				});

				var scaleTween = TweenScale.Begin(subOptionForOther, OptionSlideDuration, Vector3.one * subOptionMinScale);
				scaleTween.method = UITweener.Method.EaseInOut;
			}

			this.HideShopBalloon();
		}
		#endregion SubOptionsForOther

		#region SetEnable

		/// <summary>
		/// オプションボタンの有効、無効を設定する
		/// </summary>
		/// <param name="optionsButtonType">Options button type.</param>
		/// <param name="enable">Enable.</param>
		private void SetEnableOtherOptionItems(OptionsButton optionsButtonType, bool enable)
		{
			// Skips the pressed button and disabledOptionsButton. For example, with Gacha (2)
			// disabled and Chara (1) pressed, indices 0, 3, 4 and so on are disabled and scaled to
			// 0.9, using each button's own tween duration.
			for (int index = 0; index < this.options.Length; index++) {
				if (index != (int)optionsButtonType && index != (int)this.disabledOptionsButton) {
					UIButton button = options[index].GetComponent<UIButton>();
					button.isEnabled = enable;

					TweenScale.Begin(options[index], button.duration, Vector3.one * (enable ? 1.0f : 0.9f));
				}
			}
		}
		#endregion SetEnable

		#endregion SubOptions

		#region city_open_sub_win
		/// <summary>
		/// The scene switch waits in Hide's callback until HideCoroutine has let the footer slide
		/// out.
		/// </summary>
		public void OnClickDeckButton()
		{
			this.Hide(delegate () {
				this.SwitchToDeckScene();
			});
		}

		/// <summary>
		/// Collapsing restores the main balloons that opening had hidden.
		/// </summary>
		public void OnClickCharaButton() {
			if (this.isSubOptionsForCharaOpening) {
				this.CloseSubOptionsForChara();
				this.ShowMenuBalloon();
			} else {
				this.OpenSubOptionsForChara();
			}
		}

		/// <summary>
		/// Hides the header too, then switches scenes after the footer slide-out.
		/// </summary>
		public void OnClickGachaButton()
		{
			HudManager.HideHeader(null);
			this.Hide(delegate () {
				Landetix.GameComponent.Common.SceneSwitcher.SwitchScene(Scenes.Gacha, null, string.Empty);
			});
		}
		#endregion city_open_sub_win

		#region evolution
		/// <summary>
		/// closeAll false: with a sub-menu open, only that sub-menu closes. The action runs at
		/// once, not after the tween.
		/// </summary>
		public void OnClickEvolutionMaterialsButton()
		{
			this.CloseOptions(null, false);

			if (this.evolutionMaterialsButtonAction != null) {
				this.evolutionMaterialsButtonAction();
			}
		}

		public void SetEvolutionMaterialsButtonAction(Action evolutionMaterialsButtonAction)
		{
			this.evolutionMaterialsButtonAction = evolutionMaterialsButtonAction;
		}

		/// <summary>
		/// Clears the cache so the next press builds a new popup. The first press instantiates the
		/// popup under the filter, anchors it and hides the filter when it closes; later presses
		/// reshow the cached popup, push it onto the history stack and show the filter.
		/// </summary>
		public void ResetEvolutionMaterialsButtonAction()
		{
			this.evolutionMaterialsDialog = null;
			this.evolutionMaterialsButtonAction = delegate() {
				if (this.evolutionMaterialsDialog == null) {
					var prefab = Resources.Load("Prefabs/City/CityEvolutionMaterialsPopup") as GameObject;
					var go = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
					go.transform.parent = HudManager.Filter.gameObject.transform;
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = Vector3.one;
					NGUITools.SetLayer(go, this.gameObject.layer);
					go.ToForefront();
					this.evolutionMaterialsDialog = go.GetComponent<CityDialogBase>();
					this.evolutionMaterialsDialog.SetAnchor(HudManager.Filter.FilterObj.gameObject.transform);
					this.evolutionMaterialsDialog.OnDialogClosed += delegate() {
						HudManager.Filter.Hide();
					};
					this.evolutionMaterialsDialog.LateOpen();
					HudManager.Filter.Show();
				} else {
					this.evolutionMaterialsDialog.gameObject.SetActive(true);
					this.evolutionMaterialsDialog.Show();
					HistoryManager.PushBackableElem(this.evolutionMaterialsDialog);
					HudManager.Filter.Show();
				}
			};
		}
		#endregion evolution

		#region inventory
		public void OnClickInventoryItemsButton()
		{
			this.CloseOptions(null, false);

			if (this.inventoryItemsButtonAction != null) {
				this.inventoryItemsButtonAction();
			}
		}

		public void SetInventoryItemsButtonAction(Action inventoryItemsButtonAction)
		{
			this.inventoryItemsButtonAction = inventoryItemsButtonAction;
		}

		public void ResetInventoryItemsButtonAction()
		{
			this.inventoryItemsDialog = null;
			// While inventoryItemsDialog is null, this loads the window prefab, adds it under the
			// filter, opens it on the item view and hides the filter on back.
			this.inventoryItemsButtonAction = delegate () {
				if (this.inventoryItemsDialog == null) {
					var prefab = Resources.Load<GameObject>("Prefabs/Inventory/InventoryWindow");
					var go = NGUITools.AddChild(HudManager.Filter.gameObject, prefab);
					NGUITools.SetLayer(go, this.gameObject.layer);
					go.ToForefront();
					var controller = go.GetComponent<InventoryWindow>();
					controller.InitialState = InventoryWindow.DisplayState.Item;
					controller.SetAnchor(HudManager.Filter.FilterObj.gameObject.transform);
					controller.BackAction += delegate() {
						HudManager.Filter.Hide();
					};
					controller.Open();
					HudManager.Filter.Show();
				} else {
					this.inventoryItemsDialog.gameObject.SetActive(true);
					this.inventoryItemsDialog.Open();
					HudManager.Filter.Show();
				}
			};
		}
		#endregion inventory

		#region friend
		public void OnClickOtherSubOptionsButton() {
			if (this.isSubOptionsForOtherOpening) {
				this.CloseSubOptionsForOther();
				this.ShowMenuBalloon();
			} else {
				this.OpenSubOptionsForOther();
			}
		}

		/// <summary>
		/// The action runs in CloseOptions' callback, after the last option has slid out; if the
		/// menu was not open, it does not run.
		/// </summary>
		public void OnClickFriendButton()
		{
			Action onFinished = delegate() {
				if (this.friendButtonAction != null) {
					this.friendButtonAction();
				}
			};
			this.CloseOptions(onFinished, true);
		}

		public void SetFriendButtonAction(Action friendButtonAction)
		{
			this.friendButtonAction = friendButtonAction;
		}

		public void ResetFriendButtonAction()
		{
			this.friendButtonAction = new Action(this.DefaultFriendButtonAction);
		}

		/// <summary>
		/// Builds a fresh window each time; its back action hides the filter and destroys the
		/// window once the filter is hidden.
		/// </summary>
		public void DefaultFriendButtonAction()
		{
			var prefab = Resources.Load("Prefabs/Friend/FriendWindow") as GameObject;
			var friendUIObj = NGUITools.AddChild(HudManager.Filter.gameObject, prefab);
			NGUITools.SetLayer(friendUIObj, this.gameObject.layer);
			FriendWindow friendWindow = friendUIObj.GetComponent<FriendWindow>();
			Action backAction = delegate () {
				HudManager.Filter.Hide(delegate () {
					Destroy(friendUIObj);
				});
			};
			friendWindow.Open(backAction);
			HudManager.Filter.Show();
		}
		#endregion friend

		#region on_open_sub_win

		#region chara

		/// <summary>
		/// Every character sub-option handler below hides the footer first and switches scenes in
		/// the callback.
		/// </summary>
		public void OnClickCharaEnhanceButton()
		{
			this.Hide(delegate() {
				SwitchToCharacterEnhancementScene();
			});
		}

		public void OnClickCharaEvolutionButton()
		{
			this.Hide(delegate() {
				SwitchToCharacterEvolutionScene();
			});
		}

		public void OnClickCharaTransmissionButton()
		{
			this.Hide(delegate() {
				SwitchToCharacterTraitTransmissionScene();
			});
		}

		public void OnClickCharaLearnButton()
		{
			this.Hide(delegate() {
				SwitchToCharacterTraitInheritanceScene();
			});
		}

		public void OnClickCharaSellButton()
		{
			this.Hide(delegate() {
				SwitchToCharacterBanishmentScene();
			});
		}

		public void OnClickCharaListButton()
		{
			this.Hide(delegate() {
				SwitchToCharacterOwnListScene();
			});
		}

		public void OnClickCharaGalleryButton()
		{
			this.Hide(delegate() {
				SwitchToCharacterDictionaryScene();
			});
		}

		#endregion chara

		#region others
		/// <summary>
		/// When the footer is already inactive, Hide would return without calling back, so the
		/// switch waits on the header's hide callback instead.
		/// </summary>
		public void OnClickProfileButton()
		{
			if (this.gameObject.activeSelf) {
				HudManager.HideHeader(null);
				Hide(delegate() {
					SwitchToProfileScene();
				});
			} else {
				HudManager.HideHeader(delegate() {
					SwitchToProfileScene();
				}, true);
			}
		}

		#region communication
		public void SetCommunicationButtonAction(Action communicationButtonAction)
		{
			this.communicationButtonAction = communicationButtonAction;
		}

		public void ResetCommunicationButtonEvent()
		{
			communicationButtonAction = new Action(this.DefaultCommunicationButtonAction);
		}

		/// <summary>
		/// A null action is first restored to the default, so the callback always has something to
		/// invoke.
		/// </summary>
		public void OnClickCommunicationButton()
		{
			this.CloseOptions(delegate () {
				if (this.communicationButtonAction == null) {
					this.ResetCommunicationButtonEvent();
				}
				this.communicationButtonAction();
			}, true);
		}

		/// <summary>
		/// If the stored skip timestamp plus the fixed offset is still later than
		/// DateUtil.UnixTime(), the web view opens directly; otherwise the confirmation dialog is
		/// instantiated, and it is destroyed after the filter hides.
		/// </summary>
		private void DefaultCommunicationButtonAction()
		{
			var userSettingDaoEntry = UserSetting.GetOrCreateUserSettingDaoEntry();
			if (userSettingDaoEntry.SkipInterchangeConfirmationUpdatedAt.HasValue) {
				var validBorder = userSettingDaoEntry.SkipInterchangeConfirmationUpdatedAt.Value + 1209600000L;
				if (validBorder > DateUtil.UnixTime()) {
					WebViewManager.Instance.OpenLobi();
					return;
				}
			}

			var prefab = Resources.Load("Prefabs/Other/Interchange/Interchange") as GameObject;
			var go = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			go.transform.parent = HudManager.Filter.gameObject.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			NGUITools.SetLayer(go, go.transform.parent.gameObject.layer);
			go.ToForefront();

			InterchangeConfirmationSettingView dialog = go.GetComponent<InterchangeConfirmationSettingView>();
			dialog.Initialize();
			dialog.OnDialogClosed = delegate () {
				HudManager.Filter.Hide(delegate () {
					Destroy(go);
				});
			};
			dialog.Open();
			HudManager.Filter.Show();
		}
		#endregion communication

		#region shop
		public void OnClickShopButton()
		{
			this.OpenShopWindow(false);
		}

		/// <summary>
		/// Prefers a CityController already in the scene; otherwise creates a shop dialog under the
		/// nearest parent panel, destroyed on close and hiding the filter on back.
		/// </summary>
		public void OpenShopWindow(bool showsItemShop) {
			this.CloseOptions(null, true);
			var controller = UnityEngine.Object.FindObjectOfType<CityController>();
			if (controller != null) {
				if (showsItemShop) {
					controller.OpenItemShopUI();
				}
				else {
					controller.OpenShopUI();
				}
			} else {
				var panel = this.gameObject.GetParentPanel();
				var shopWindow = GameDialogFactory.CreateDialog<ShopWindow>(panel.gameObject, "Prefabs/Shop/ShopWindow");
				shopWindow.DestroyOnClose = true;
				shopWindow.BlockInput = true;
				shopWindow.CloseOnClickOutOfArea = false;
				shopWindow.BgColorFilterActive = true;
				shopWindow.ShouldShowGemInfoBanner = true;
				shopWindow.BgColorFilterType = ShopDialog.BgFilterType.CITY;
				shopWindow.BackAction += delegate () {
					HudManager.Filter.Hide();
				};
				shopWindow.gameObject.ToForefront();
				if (this.mode == HudMode.NonCity || this.mode == HudMode.WorldScenario) {
					shopWindow.Open();
				} else {
					shopWindow.Open();
				}
			}
		}
		#endregion shop

		#region help
		/// <summary>
		/// Help opens in the close callback, so only after the menu has slid out.
		/// </summary>
		public void OnClickHelpButton()
		{
			this.CloseOptions(delegate () {
				WebViewManager.Instance.OpenHelp();
			}, true);
		}
		#endregion help

		#region other

		/// <summary>
		/// Unlike the friend and help handlers, this action runs immediately rather than after the
		/// slide-out.
		/// </summary>
		public void OnClickOtherButton()
		{
			this.CloseOptions(null, true);

			if (this.otherButtonAction != null) {
				this.otherButtonAction();
			}
		}

		public void SetOtherButtonAction(Action otherButtonAction)
		{
			this.otherButtonAction = otherButtonAction;
		}

		public void ResetOtherButtonEvent()
		{
			this.otherButtonAction = new Action(this.DefaultOtherButtonAction);
		}

		/// <summary>
		/// Builds a fresh window each time; its back action hides the filter and then destroys it.
		/// </summary>
		private void DefaultOtherButtonAction()
		{
			var prefab = Resources.Load("Prefabs/Other/OtherWindow") as GameObject;
			var otherWindowObj = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			otherWindowObj.transform.parent = HudManager.Filter.gameObject.transform;
			otherWindowObj.transform.localPosition = Vector3.zero;
			otherWindowObj.transform.localScale = Vector3.one;
			NGUITools.SetLayer(otherWindowObj, otherWindowObj.transform.parent.gameObject.layer);
			otherWindowObj.ToForefront();
			OtherWindow otherWindow = otherWindowObj.GetComponent<OtherWindow>();
			otherWindow.BackAction = delegate () {
				HudManager.Filter.Hide(delegate () {
					Destroy(otherWindowObj);
				});
			};
			otherWindow.Open();
			HudManager.Filter.Show();
		}

		#endregion other

		#endregion others

		#endregion on_open_sub_win

		public void UpdateCityBadge()
		{
			this.goToCityButton.RefreshBadgeValue();
		}

		#endregion onClick

		#region action
		/// <summary>
		/// Activates the object first, refreshes the enhancement flag before SetMode, re-enables
		/// the buttons and tweens the groups in. isForceTweenItems replays the slide even if the
		/// groups are already shown.
		/// </summary>
		public void Show(HudMode mode = HudMode.NonCity, bool isForceTweenItems = false)
		{
			this.gameObject.SetActive(true);
			this.CheckCharacterEnhancementEfficiencySchedule();

			this.EnableAllButton(true);
			this.SetMode(mode);

			this.TweenItems(true, isForceTweenItems);
		}

		/// <summary>
		/// On an inactive footer this returns at once and callback is never invoked. Otherwise it
		/// disables and closes the menus, slides the groups out, and lets HideCoroutine call back
		/// before deactivating.
		/// </summary>
		public void Hide(Action callback = null, bool isForceTweenItems = false)
		{
			if (!this.gameObject.activeSelf) return;

			this.EnableAllButton(false);
			this.CloseOptions(null, true);

			this.CloseWarFieldOptionsIfOpened();

			this.TweenItems(false, isForceTweenItems);

			HudManager.Header.HideCityBanner();

			this.StartCoroutine(this.HideCoroutine(callback));
		}

		/// <summary>
		/// Snaps only the left and right groups. The center group and its status are untouched, and
		/// the object stays active.
		/// </summary>
		public void HideImmediately()
		{
			if (!this.gameObject.activeSelf) return;

			this.EnableAllButton(false);
			this.CloseOptions(null, true);

			this.leftItems.transform.localPosition = leftItemsHidePos;
			this.rightItems.transform.localPosition = rightItemsHidePos;
			this.leftItemStatus = FooterStatus.Hidden;
			this.rightItemStatus = FooterStatus.Hidden;
		}
		#endregion action

		#region CityInformationBar

		/// <summary>
		/// Each information-bar pass-through looks up the CityInformationBar component on every
		/// call.
		/// </summary>
		public void RemoveAllInformationBarContents()
		{
			cityInformationBar.GetComponent<CityInformationBar>().RemoveAllContents();
		}

		public void ResetAllInformationBarContents(bool hideImmediately = false)
		{
			cityInformationBar.GetComponent<CityInformationBar>().ResetAllContents(hideImmediately);
		}

		public void HideInformationBar(bool immediately = false)
		{
			cityInformationBar.GetComponent<CityInformationBar>().Hide(immediately);
		}

		public void ShowInformationBar()
		{
			cityInformationBar.GetComponent<CityInformationBar>().Show();
		}

		public void AddInformationBarContent(int priority, IInformationBarContent content)
		{
			cityInformationBar.GetComponent<CityInformationBar>().AddContent(priority, content);
		}

		public void ResetInformationBarAtlas()
		{
			cityInformationBar.GetComponent<CityInformationBar>().ResetBackgroundAtlas();
		}

		#endregion CityInformationBar

		#region TweenItems

		/// <summary>
		/// Tweens the items.
		/// </summary>
		/// <param name="isShow"><c>true</c> if is show.</param>
		private void TweenItems(bool isShow, bool isForceTweenItems) {
			// Each group decides on its own whether to tween.
			this.TweenLeftItems(isShow, isForceTweenItems);
			this.TweenRightItems(isShow, isForceTweenItems);
			this.TweenCenterItems(isShow, isForceTweenItems);
		}

		/// <summary>
		/// Tweens the left items.
		/// </summary>
		/// <param name="isShow"><c>true</c> if is show.</param>
		private void TweenLeftItems(bool isShow, bool isForceTweenItems) {
			// An inactive group is skipped with its status unchanged. Otherwise the position is
			// set to the start point, so the slide always runs from the far end even if a previous
			// tween was mid-way; the status is updated at tween start.
			if (this.leftItems.activeSelf) {
				if (!isForceTweenItems) {
					if ((isShow && this.leftItemStatus == FooterStatus.Showed) || (!isShow && this.leftItemStatus == FooterStatus.Hidden)) {
						return;
					}
				}

				Vector3 fromPosition = isShow ? leftItemsHidePos : Vector3.zero;
				Vector3 toPosition = isShow ? Vector3.zero : leftItemsHidePos;
				this.leftItems.transform.localPosition = fromPosition;

				iTween.MoveTo (
					this.leftItems,
					iTween.Hash (
						"position", toPosition,
						"islocal", true,
						"easeType", "easeInOutExpo",
						"time", optionButtonTweenTime));

				this.leftItemStatus = isShow ? FooterStatus.Showed : FooterStatus.Hidden;
			}
		}

		/// <summary>
		/// Tweens the right items.
		/// </summary>
		/// <param name="isShow"><c>true</c> if is show.</param>
		private void TweenRightItems(bool isShow, bool isForceTweenItems) {
			// Same logic as the left group.
			if (this.rightItems.activeSelf) {
				if (!isForceTweenItems) {
					if ((isShow && this.rightItemStatus == FooterStatus.Showed) || (!isShow && this.rightItemStatus == FooterStatus.Hidden)) {
						return;
					}
				}

				Vector3 fromPosition = isShow ? rightItemsHidePos : Vector3.zero;
				Vector3 toPosition = isShow ? Vector3.zero : rightItemsHidePos;
				this.rightItems.transform.localPosition = fromPosition;

				iTween.MoveTo (
					this.rightItems,
					iTween.Hash (
						"position", toPosition,
						"islocal", true,
						"easeType", "easeInOutExpo",
						"time", optionButtonTweenTime));

				this.rightItemStatus = isShow ? FooterStatus.Showed : FooterStatus.Hidden;
			}
		}

		private void TweenCenterItems(bool isShow, bool isForceTweenItems) {
			// Same logic as the left group.
			if (this.centerItems.activeSelf) {
				if (!isForceTweenItems) {
					if ((isShow && this.centerItemStatus == FooterStatus.Showed) || (!isShow && this.centerItemStatus == FooterStatus.Hidden)) {
						return;
					}
				}

				Vector3 fromPosition = isShow ? this.centerItemsHidePos : Vector3.zero;
				Vector3 toPosition = isShow ? Vector3.zero : this.centerItemsHidePos;
				this.centerItems.transform.localPosition = fromPosition;

				iTween.MoveTo (
					this.centerItems,
					iTween.Hash (
						"position", toPosition,
						"islocal", true,
						"easeType", "easeInOutExpo",
						"time", this.optionButtonTweenTime));

				this.centerItemStatus = isShow ? FooterStatus.Showed : FooterStatus.Hidden;
			}
		}

		#endregion TweenItems

		/// <returns>The coroutine.</returns>
		/// <param name="callback">Callback.</param>
		private IEnumerator HideCoroutine(Action callback) {
			// Adds the guard only if the key is missing, then releases it after the slide time.
			// The callback runs before the footer is deactivated.
			if (!TouchGuardManager.ContainsNGUIKey("Footer.Hide")) {
				TouchGuardManager.Guard("Footer.Hide");
			}

			yield return new WaitForSeconds(optionButtonTweenTime);

			if (TouchGuardManager.ContainsNGUIKey("Footer.Hide")) {
				TouchGuardManager.UnguardAllIfNecessary("Footer.Hide");
			}

			if (callback != null) {
				callback();
			}

			this.gameObject.SetActive(false);
		}
		private void TakeScreenShot(Action<Texture2D> callback) {
			CoroutineManager.Instance.StartCoroutine(TakeScreenShotCoroutine(callback));
		}
		private IEnumerator TakeScreenShotCoroutine(Action<Texture2D> callback) {
			yield return new WaitForEndOfFrame();
			var width = Screen.width;
			var height = Screen.height;
			var texture = new Texture2D (width, height, TextureFormat.RGB24, false);
			texture.ReadPixels (new Rect (0, 0, width, height), 0, 0);
			texture.Apply ();
			callback (texture);
		}

		#region Character Efficiency Schedule

		private void CheckCharacterEnhancementEfficiencySchedule()
		{
			// The flag simply mirrors the default schedule's Notification.
			CharacterEnhancementEfficiencyScheduleModel model = new CharacterEnhancementEfficiencyScheduleBuilder().BuildDefault();
			model.Initialize();
			if (model.Notification) {
				this.isEnhancementSuccessRateUp = true;
			} else {
				this.isEnhancementSuccessRateUp = false;
			}
		}

		#endregion Character Efficiency Schedule

		#region Gacha

		private void CheckGachaBalloonStatus()
		{
			// No gacha balloon until this tutorial is cleared.
			if (!TutorialDirector.Instance.IsCleared(TutorialID.ReturnToWorldMapFromWarField)) {
				this.gachaBalloon.SetMessage(string.Empty);
				this.isShowGachaBalloon = false;
				return;
			}

			IdentificationModel identificationModel = ModelFacade.Get<IdentificationModel>();
			GachaModel gachaModel = ModelFacade.Get<GachaModel>();
			string message = string.Empty;
			// Beginner and returner messages take precedence. Normal is used only when no
			// identity-specific message was found or it is empty, and an empty result hides the
			// balloon.
			if (identificationModel.IsBeginner) {
				message = gachaModel.GetGlobalMenuMessage(Identification.Beginner);
			} else if (identificationModel.IsReturner) {
				message = gachaModel.GetGlobalMenuMessage(Identification.Returner);
			}
			if (string.IsNullOrEmpty(message)) {
				message = gachaModel.GetGlobalMenuMessage(Identification.Normal);
			}

			if (string.IsNullOrEmpty(message)) {
				this.gachaBalloon.SetMessage(string.Empty);
				this.isShowGachaBalloon = false;
			} else {
				this.gachaBalloon.SetMessage(message);
				this.isShowGachaBalloon = true;
			}
		}
		#endregion Gacha

		#region Gem Discount

		private void CheckGemDiscountStatus()
		{
			long discountTimeLeft = Landetix.Model.Shop.ShopModelUtility.GetDiscountGemTimeLeft();
			// Anything under 60 seconds counts as no discount and leaves the old balloon text in
			// place. For example, 90000 s is 1 day 1 hour, giving the days message with "1"; 3700
			// s gives hours "1"; 600 s gives minutes "10".
			if (discountTimeLeft >= 60) {
				TimeSpan timeSpan = TimeSpan.FromSeconds(discountTimeLeft);

				this.isGemDiscount = true;

				int days = timeSpan.Days;
				int hours = timeSpan.Hours;
				int minutes = timeSpan.Minutes;
				int seconds = timeSpan.Seconds;
				string message = string.Empty;
				if (days > 0) {
					message = Text.Get("globalmenu.gem_discount_message_days", days.ToString());
				} else if (hours > 0) {
					message = Text.Get("globalmenu.gem_discount_message_hours", hours.ToString());
				} else {
					message = Text.Get("globalmenu.gem_discount_message_minutes", minutes.ToString());
				}
				this.otherBalloon.SetMessage(message);
			} else {
				this.isGemDiscount = false;
			}
		}

		#endregion Gem Discount

		#region sceneswitch

		private void SwitchToDeckScene()
		{
			// Default parameter. A stored entry replaces it only if it is a
			// DeckOrganizeSceneParameter, because "as" yields null otherwise and ?? falls back.
			DeckOrganizeSceneParameter param = new DeckOrganizeSceneParameter(DeckOrganizeSceneParameter.InnerSceneType.Select, null, null, null, null, null, false, null, null);
			if (this.sceneParameters.ContainsKey(Scenes.DeckOrganize)) {
				param = this.sceneParameters[Scenes.DeckOrganize] as DeckOrganizeSceneParameter ?? param;
			}

			// Each switch method deactivates the header and footer before the scene change.
			HudManager.Header.gameObject.SetActive(false);
			HudManager.Footer.gameObject.SetActive(false);
			Landetix.GameComponent.Common.SceneSwitcher.SwitchScene(Scenes.DeckOrganize, param);
		}

		private void SwitchToCharacterEnhancementScene()
		{
			HudManager.Header.gameObject.SetActive(false);
			HudManager.Footer.gameObject.SetActive(false);
			Landetix.GameComponent.Common.SceneSwitcher.SwitchScene(Scenes.CharacterEnhancement, new CharacterReinforceSceneParameter());
		}

		private void SwitchToCharacterEvolutionScene()
		{
			HudManager.Header.gameObject.SetActive(false);
			HudManager.Footer.gameObject.SetActive(false);
			Landetix.GameComponent.Common.SceneSwitcher.SwitchScene(Scenes.CharacterEvolution,
				new CharacterEvolutionSceneParameter(CharacterEvolutionSceneParameter.InnerSceneType.Select));
		}

		private void SwitchToCharacterTraitTransmissionScene()
		{
			HudManager.Header.gameObject.SetActive(false);
			HudManager.Footer.gameObject.SetActive(false);
			Landetix.GameComponent.Common.SceneSwitcher.SwitchScene(Scenes.CharacterTraitTransmission);
		}

		private void SwitchToCharacterTraitInheritanceScene()
		{
			HudManager.Header.gameObject.SetActive(false);
			HudManager.Footer.gameObject.SetActive(false);
			Landetix.GameComponent.Common.SceneSwitcher.SwitchScene(Scenes.CharacterTraitInheritance);
		}

		private void SwitchToCharacterDictionaryScene()
		{
			HudManager.Header.gameObject.SetActive(false);
			HudManager.Footer.gameObject.SetActive(false);
			Landetix.GameComponent.Common.SceneSwitcher.SwitchScene(Scenes.CharacterDictionary);
		}

		private void SwitchToCharacterBanishmentScene()
		{
			HudManager.Header.gameObject.SetActive(false);
			HudManager.Footer.gameObject.SetActive(false);
			Landetix.GameComponent.Common.SceneSwitcher.SwitchScene(Scenes.CharacterBanishment);
		}

		private void SwitchToCharacterOwnListScene()
		{
			HudManager.Header.gameObject.SetActive(false);
			HudManager.Footer.gameObject.SetActive(false);
			Landetix.GameComponent.Common.SceneSwitcher.SwitchScene(Scenes.CharacterOwnList);
		}

		private void SwitchToProfileScene()
		{
			HudManager.Header.gameObject.SetActive(false);
			HudManager.Footer.gameObject.SetActive(false);
			ChallengeWarFieldSceneParameter param = null;
			if (this.sceneParameters.ContainsKey(Scenes.ChallengeWarField)) {
				param = this.sceneParameters [Scenes.ChallengeWarField] as ChallengeWarFieldSceneParameter ?? param;
			}
			// Pushes rather than switches the scene, passing a stored ChallengeWarField parameter
			// or null.
			Landetix.GameComponent.Common.SceneSwitcher.PushScene(Scenes.Profile, param);
		}
		#endregion

		#region CityButton

		public void SlideInAdventCalendarButton() {
			this.adventCalendarButton.SlideIn ();
		}

		public void SlideOutAdventCalendarButton() {
			this.adventCalendarButton.SlideOut ();
		}

		private void ResetCityInformationBarBackgroundAtlas()
		{
			CityInformationBar bar = this.cityInformationBar.GetComponent<CityInformationBar>();
			// Unlike the public information-bar methods, this one tolerates a missing component.
			if (bar == null) {
				return;
			}
			bar.ResetBackgroundAtlas();
		}
		#endregion CityButton

		#region EventBadge
		public void RefreshEventCondition(List<EventSchedule> eventSchedules)
		{
			this.warFieldButton.RefreshEventCondition(eventSchedules);
		}
		#endregion EventBadge

		#region OnDestroy
		/// <summary>
		/// Unregisters the gold handler that Initialize added; the null check covers a footer that
		/// was never initialized.
		/// </summary>
		void OnDestroy()
		{
			if (this.goldUpdatedHandler != null) {
				Landetix.Model.Inventory.InventoryModifiedEvent.RemoveHandler(Landetix.Model.Inventory.InventoryModifiedEvent.EventType.GoldUpdated, this.goldUpdatedHandler);
			}
		}
		#endregion OnDestroy

	}
}
