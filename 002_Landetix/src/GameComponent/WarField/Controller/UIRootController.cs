/*
 * Builds and drives the war-field screen UI. Initialize is a coroutine that sizes the footer and
 * HUD roots to the camera view. If the war field carries a WarFieldChain component it swaps in
 * small prefab buttons, footer character icons, a score board and a low-life alert; otherwise it
 * keeps the standard buttons. It then finds, initializes and deactivates the dialog controllers.
 * After that, callers show and hide the HUD, footer buttons, dimmer and round hurry indicator
 * through methods that start coroutines; each coroutine counts its pending tween and child
 * callbacks and runs its own callback when the count reaches zero. Two input locks are shared
 * state: a general lock that also registers touch guards, and a displacement lock held while the
 * auto menu is open. Every other method depends on references that Initialize fills in, so
 * Initialize must finish first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.WarField.Controller.Chain;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Score;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
	public class UIRootController : GameBehaviour
	{
		/// <summary>
		/// Container for the upper-left HUD, including the loot and weather widgets. ShowHud slides
		/// it to local zero and HideHud slides it to x -30.
		/// </summary>
		private UIWidget leftTopHudRootWidget;

		private UIWidget rightTopHudRootWidget;

		/// <summary>
		/// Footer holding the menu, skill and auto buttons. Its hidden rest position is y -30 and
		/// its shown position is local zero.
		/// </summary>
		private UIWidget footerRootWidget;

		private UIWidget lootContainerWidget;

		private UIWidget weatherContainerWidget;

		private UIWidget dimmerWidget;

		private WarFieldController warFieldController;

		private FullScreenBackgroundController backgroundController;

		/// <summary>
		/// Only buttons that received a unit are keys here. Buttons that got a null unit appear
		/// only in unitButtonControllers, so enable and disable still reach them, but per-unit
		/// lookups do not.
		/// </summary>
		private Dictionary<IUnit, UnitButtonController> unitButtonControllerByUnit;

		private List<UnitButtonController> unitButtonControllers;

		private FooterUnitCharactersController footerUnitCharactersController;

		private ScoreController scoreController;

		private UISprite roundHurryIndicatorSprite;

		private Animation roundHurryIndicatorAnimation;

		/// <summary>
		/// Shared by the start and stop hurry-indicator coroutines. The stop routine sets it, and
		/// the start routine clears it to cancel a stop that is still waiting.
		/// </summary>
		private bool isStoppingRoundHurryIndicator;

		private AnimatedAlpha roundContainerAlpha;

		private RoundDigitsContainerController roundDigitsContainerController;

		/// <summary>
		/// Maps loot type, cast to uint, to its HUD counter. It is filled in InitializeHud and read
		/// by UpdateLoot.
		/// </summary>
		private Dictionary<uint, UILootController> uiLootControllerMap;

		private bool isInputLocked;

		private bool isDisplacementInputLocked;

		/// <summary>
		/// Set only at the very end of Initialize, after both frame waits, so a second Initialize
		/// call made after completion exits immediately.
		/// </summary>
		private bool initialized;

		private bool isHudVisible;

		/// <summary>
		/// True only for the non-chain layout. When false, every unit-button method either does
		/// nothing or runs its callback straight away.
		/// </summary>
		private bool isUnitButtonEnabled;

		/// <summary>
		/// True only for the chain layout, where footer character icons replace the unit buttons.
		/// </summary>
		private bool isUnitCharacterIconsEnabled;

		/// <summary>
		/// Raised from OnDestroy. Every event in this class starts with an empty delegate, so
		/// raising it never needs a null check.
		/// </summary>
		private event Action destroy = delegate
		{
		};

		/// <summary>
		/// Raised on each call to LockDisplacementInput, even when displacement input is already
		/// locked.
		/// </summary>
		public event Action CancelDisplacementInput = delegate
		{
		};

		public event Action AutoStarted = delegate
		{
		};

		public event Action AutoStopped = delegate
		{
		};

		/// <summary>
		/// Raised at the start of ShowButtonsRoutine before the footer fades in. In chain mode
		/// Initialize hooks the footer particles and score effect to it.
		/// </summary>
		public event Action BeforeShowButtons = delegate
		{
		};

		/// <summary>
		/// Raised after the footer hide tweens finish. Initialize hooks the particle and
		/// score-effect hiders to it.
		/// </summary>
		public event Action AfterHideButtons = delegate
		{
		};

		public bool IsFooterVisible { get; private set; }

		public StatusBarController StatusBarController { get; private set; }

		public ButtonController MenuButtonController { get; private set; }

		public ButtonController SkillButtonController { get; private set; }

		public WarFieldAutoMenuButtonController WarFieldAutoMenuButtonController { get; private set; }

		public WarFieldAutoMenuController WarFieldAutoMenuController { get; private set; }

		public ExtendRoundConfirmationDialogController ExtendRoundConfirmationDialogController { get; private set; }

		public GemConsumptionConfirmationDialogController GemConsumptionConfirmationDialogController { get; private set; }

		public GemShopDialogController GemShopDialogController { get; private set; }

		public MenuController MenuController { get; private set; }

		public PurchaseGemConfirmationDialogController PurchaseGemConfirmationDialogController { get; private set; }

		public RecoverEmptyLifeConfirmationDialogController RecoverEmptyLifeConfirmationDialogController { get; private set; }

		public RetireConfirmationDialogController RetireConfirmationDialogController { get; private set; }

		public SerialBattleChoiceController SerialBattleChoiceController { get; private set; }

		public SkillPanelController SkillPanelController { get; private set; }

		public SkillTargetUnitDialogController SkillTargetUnitDialogController { get; private set; }

		public UnitSelectorController UnitSelectorController { get; private set; }

		public UnitStatusController UnitStatusController { get; private set; }

		public ScoreController ScoreController
		{
			get
			{
				return scoreController;
			}
		}

		/// <summary>
		/// Created only in the chain layout. Every use is null-checked, so low-life calls are
		/// silent in the standard layout.
		/// </summary>
		private LowLifeAlertController LowLifeAlertController { get; set; }

		public bool IsDisplacementInputLocked
		{
			get
			{
				return isDisplacementInputLocked;
			}
		}

		/// <summary>
		/// True when either lock is held. OnClickAutoMenu checks only the general flag, so a
		/// displacement lock alone does not block that click.
		/// </summary>
		public bool IsInputLocked
		{
			get
			{
				return isInputLocked || isDisplacementInputLocked;
			}
		}

		/// <summary>
		/// Lets anything subscribed to the private destroy event react when this component is
		/// destroyed.
		/// </summary>
		private void OnDestroy()
		{
			this.destroy();
		}

		/// <summary>
		/// Spreads setup over three frames with two yield returns, so callers should run it with
		/// StartCoroutine and wait for it before using the class.
		/// </summary>
		public IEnumerator Initialize(WarFieldController warFieldController)
		{
			if (initialized)
			{
				yield break;
			}
			UIRoot uiRoot = GetComponent<UIRoot>();
			Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();
			// The HUD and footer roots are sized to the visible area. For example, manualHeight
			// 640 and orthographicSize 1 give height 640, and aspect 1.5 then gives width 960.
			float height = (float)uiRoot.manualHeight * uiCamera.orthographicSize;
			float width = height * uiCamera.aspect;
			Transform footerTransform = base.transform.FindChild("Footer");
			UIWidget footerWidget = footerTransform.GetComponent<UIWidget>();
			footerWidget.SetRect(0f, 0f, width, height);
			// Starts the footer at its hidden y -30 offset, which matches HideButtonsRoutine, so
			// the first ShowButtons slides it up to zero.
			footerWidget.transform.localPosition = new Vector3(0f, -30f, 0f);
			footerRootWidget = footerWidget;
			IsFooterVisible = false;
			isHudVisible = false;
			Transform hudRootTransform = base.transform.FindChild("HudRoot");
			Transform leftHudRootTransform = hudRootTransform.transform.FindChild("LeftRoot");
			UIWidget leftHudWidget = leftHudRootTransform.GetComponent<UIWidget>();
			leftHudWidget.SetRect(0f, 0f, width, height);
			leftHudWidget.transform.localPosition = Vector3.zero;
			leftTopHudRootWidget = leftHudWidget;
			Transform rightHudRootTransform = hudRootTransform.transform.FindChild("RightRoot");
			UIWidget rightHudWidget = rightHudRootTransform.GetComponent<UIWidget>();
			rightHudWidget.SetRect(0f, 0f, width, height);
			rightHudWidget.transform.localPosition = Vector3.zero;
			rightTopHudRootWidget = rightHudWidget;
			backgroundController = base.transform.Find("FullScreenBackground").GetComponent<FullScreenBackgroundController>();
			dimmerWidget = base.transform.FindChild("DimmerRoot").GetComponent<UIWidget>();
			// Zero-duration alpha tweens make the footer, both HUD roots and the dimmer invisible
			// at once. The Show methods later fade them in.
			TweenAlpha.Begin(footerRootWidget.gameObject, 0f, 0f);
			TweenAlpha.Begin(leftTopHudRootWidget.gameObject, 0f, 0f);
			TweenAlpha.Begin(rightTopHudRootWidget.gameObject, 0f, 0f);
			TweenAlpha.Begin(dimmerWidget.gameObject, 0f, 0f);
			this.warFieldController = warFieldController;
			lootContainerWidget = leftHudRootTransform.FindChild("LootContainer").GetComponent<UIWidget>();
			weatherContainerWidget = leftHudRootTransform.FindChild("WeatherContainer").GetComponent<UIWidget>();
			roundDigitsContainerController = rightHudRootTransform.GetComponentInChildren<RoundDigitsContainerController>();
			roundContainerAlpha = rightHudRootTransform.FindChild("RoundContainer").GetComponent<AnimatedAlpha>();
			roundHurryIndicatorSprite = rightHudRootTransform.FindChild("RoundContainer/HurryIndicator").GetComponent<UISprite>();
			roundHurryIndicatorAnimation = roundHurryIndicatorSprite.GetComponent<Animation>();
			// Tutorial mode is detected purely by the presence of a TutorialStatus component on
			// the war field object.
			bool isTutorial = warFieldController.gameObject.GetComponent<TutorialStatus>() != null;
			IPlayer player = this.warFieldController.WarField.GetPlayerBySide(Side.User);
			List<IUnit> units = player.Deck.Units;
			Dictionary<byte, IUnit> unitByUnitID = new Dictionary<byte, IUnit>();
			// Indexes the user's deck by UnitID for the button and footer lookups below.
			// Dictionary.Add throws if two units share a UnitID.
			units.ForEach(delegate(IUnit unit)
			{
				unitByUnitID.Add(unit.UnitID, unit);
			});
			WarFieldChain chain = warFieldController.GetComponent<WarFieldChain>();
			IWarFieldScore score = (player as Component).GetComponent(typeof(IWarFieldScore)) as IWarFieldScore;
			// A missing WarFieldChain component selects the standard layout. In that case the
			// existing footer buttons are used and no score board, footer icons or low-life alert
			// are created.
			if (chain == null)
			{
				MenuButtonController = footerTransform.FindChild("MenuButton/Body").GetComponent<ButtonController>();
				SkillButtonController = footerTransform.FindChild("SkillButton/Body").GetComponent<ButtonController>();
				WarFieldAutoMenuButtonController = footerTransform.FindChild("AutoMenuButton").GetComponent<WarFieldAutoMenuButtonController>();
			}
			else
			{
				// In chain mode the standard buttons are destroyed and small prefab versions are
				// added under the footer. Each new widget is anchored to the footer and
				// UpdateAnchors is called so the layout applies immediately.
				UnityEngine.Object.Destroy(footerTransform.FindChild("MenuButton").gameObject);
				UnityEngine.Object.Destroy(footerTransform.FindChild("SkillButton").gameObject);
				UnityEngine.Object.Destroy(footerTransform.FindChild("AutoMenuButton").gameObject);
				GameObject menuButtonPrefab = Resources.Load<GameObject>("Prefabs/WarField/Chain/SmallMenuButton");
				GameObject menuButtonGO = NGUITools.AddChild(footerTransform.gameObject, menuButtonPrefab);
				UIWidget menuButtonWidget = menuButtonGO.GetComponent<UIWidget>();
				menuButtonWidget.SetAnchor(footerTransform);
				menuButtonWidget.UpdateAnchors();
				GameObject skillButtonPrefab = Resources.Load<GameObject>("Prefabs/WarField/Chain/SmallSkillButton");
				GameObject skillButtonGO = NGUITools.AddChild(footerTransform.gameObject, skillButtonPrefab);
				UIWidget skillButtonWidget = skillButtonGO.GetComponent<UIWidget>();
				skillButtonWidget.SetAnchor(footerTransform);
				skillButtonWidget.UpdateAnchors();
				GameObject autoMenuButtonPrefab = Resources.Load<GameObject>("Prefabs/WarField/Chain/SmallAutoMenuButton");
				GameObject autoMenuButtonGO = NGUITools.AddChild(footerTransform.gameObject, autoMenuButtonPrefab);
				UIWidget autoMenuButtonWidget = autoMenuButtonGO.GetComponent<UIWidget>();
				autoMenuButtonWidget.SetAnchor(footerTransform);
				autoMenuButtonWidget.UpdateAnchors();
				MenuButtonController = menuButtonGO.GetComponentInChildren<ButtonController>();
				SkillButtonController = skillButtonGO.GetComponentInChildren<ButtonController>();
				WarFieldAutoMenuButtonController = autoMenuButtonGO.GetComponentInChildren<WarFieldAutoMenuButtonController>();
				GameObject footerUnitCharactersPrefab = Resources.Load<GameObject>("Prefabs/WarField/Chain/FooterUnitCharacters");
				GameObject footerUnitCharactersGO = NGUITools.AddChild(footerTransform.gameObject, footerUnitCharactersPrefab);
				footerUnitCharactersController = footerUnitCharactersGO.GetComponent<FooterUnitCharactersController>();
				FooterUnitCharactersController controller = footerUnitCharactersController;
				IUnit footerUnit;
				// The footer icons follow unit ID 1 if the deck has it, otherwise unit ID 2. A
				// deck with neither ID makes the indexer throw KeyNotFoundException.
				if (unitByUnitID.ContainsKey(1))
				{
					IUnit foundUnit = unitByUnitID[1];
					footerUnit = foundUnit;
				}
				else
				{
					footerUnit = unitByUnitID[2];
				}
				controller.Initialize(footerUnit, warFieldController, footerRootWidget.transform);
				// The score board is built only when the user player's object has an
				// IWarFieldScore component. The help-item icon inside it is optional.
				if (score != null)
				{
					GameObject scoreBoardContainerPrefab = Resources.Load<GameObject>("Prefabs/WarField/Chain/ScoreBoardContainer");
					GameObject scoreBoardContainerGO = NGUITools.AddChild(hudRootTransform.gameObject, scoreBoardContainerPrefab);
					scoreController = scoreBoardContainerGO.GetComponent<ScoreController>();
					scoreController.Initialize(score, uiRoot.transform);
					HudHelpItemIconController helpItemIconController = scoreController.GetComponentInChildren<HudHelpItemIconController>();
					if (helpItemIconController != null)
					{
						helpItemIconController.Initialize(chain.HelpItemIDs);
					}
				}
				// The low-life alert is parented to this root rather than the footer. UpdateStatus
				// is called once so it reflects the player's life from the start.
				GameObject lowLifeAlertPrefab = Resources.Load<GameObject>("Prefabs/WarField/Chain/LowLifeAlert");
				GameObject lowLifeAlertGO = NGUITools.AddChild(base.gameObject, lowLifeAlertPrefab);
				LowLifeAlertController = lowLifeAlertGO.GetComponent<LowLifeAlertController>();
				LowLifeAlertController.Initialize(player);
				LowLifeAlertController.UpdateStatus();
			}
			MenuButtonController.Initialize(false);
			MenuButtonController.Visible = true;
			SkillButtonController.Initialize(false);
			SkillButtonController.Visible = true;
			WarFieldAutoMenuButtonController.Initialize(this.warFieldController.WarField.GetPlayerBySide(Side.User), isTutorial, OnClickAutoMenu);
			unitButtonControllerByUnit = new Dictionary<IUnit, UnitButtonController>();
			unitButtonControllers = new List<UnitButtonController>();
			isUnitButtonEnabled = false;
			isUnitCharacterIconsEnabled = false;
			// Exactly one of the two flags ends up true, depending on whether the chain component
			// is present.
			if (chain == null)
			{
				isUnitButtonEnabled = true;
			}
			else
			{
				isUnitCharacterIconsEnabled = true;
			}
			foreach (UnitButtonController unitButtonController in GetComponentsInChildren<UnitButtonController>())
			{
				unitButtonControllers.Add(unitButtonController);
				IUnit unit = null;
				// Buttons are matched to units by GameObject name: "UnitButton1" takes unit ID 1
				// and "UnitButton2" takes unit ID 2. Any other name, or a missing ID, leaves the
				// button with a null unit.
				if (unitButtonController.gameObject.name == "UnitButton1")
				{
					IUnit buttonUnit1;
					if (unitByUnitID.ContainsKey(1))
					{
						buttonUnit1 = unitByUnitID[1];
					}
					else
					{
						buttonUnit1 = null;
					}
					unit = buttonUnit1;
				}
				else if (unitButtonController.gameObject.name == "UnitButton2")
				{
					IUnit buttonUnit2;
					if (unitByUnitID.ContainsKey(2))
					{
						buttonUnit2 = unitByUnitID[2];
					}
					else
					{
						buttonUnit2 = null;
					}
					unit = buttonUnit2;
				}
				if (unit == null)
				{
					unitButtonController.Initialize(null, warFieldController);
				}
				else
				{
					unitButtonControllerByUnit.Add(unit, unitButtonController);
					unitButtonController.Initialize(unit, warFieldController);
				}
				// In chain mode every unit button is disabled and hidden, but it is still
				// initialized and kept in the list.
				if (!isUnitButtonEnabled)
				{
					unitButtonController.Disable();
				}
				unitButtonController.Visible = isUnitButtonEnabled;
			}
			// The first frame wait happens before the HUD and dialog setup.
			yield return null;
			InitializeHud();
			// These lookups must happen before the SetActive(false) calls below, because
			// GetComponentInChildren without includeInactive skips inactive objects. Reordering
			// them would return null.
			WarFieldAutoMenuController = GetComponentInChildren<WarFieldAutoMenuController>();
			ExtendRoundConfirmationDialogController = GetComponentInChildren<ExtendRoundConfirmationDialogController>();
			GemConsumptionConfirmationDialogController = GetComponentInChildren<GemConsumptionConfirmationDialogController>();
			GemShopDialogController = GetComponentInChildren<GemShopDialogController>();
			MenuController = GetComponentInChildren<MenuController>();
			PurchaseGemConfirmationDialogController = GetComponentInChildren<PurchaseGemConfirmationDialogController>();
			RecoverEmptyLifeConfirmationDialogController = GetComponentInChildren<RecoverEmptyLifeConfirmationDialogController>();
			RetireConfirmationDialogController = GetComponentInChildren<RetireConfirmationDialogController>();
			SerialBattleChoiceController = GetComponentInChildren<SerialBattleChoiceController>();
			SkillPanelController = GetComponentInChildren<SkillPanelController>();
			SkillTargetUnitDialogController = GetComponentInChildren<SkillTargetUnitDialogController>();
			UnitSelectorController = GetComponentInChildren<UnitSelectorController>();
			UnitStatusController = GetComponentInChildren<UnitStatusController>();
			WarFieldAutoMenuController.Initialize(warFieldController.WarField.GetPlayerBySide(Side.User));
			ExtendRoundConfirmationDialogController.Initialize(warFieldController);
			GemConsumptionConfirmationDialogController.Initialize(warFieldController);
			GemShopDialogController.Initialize(warFieldController);
			MenuController.Initialize(warFieldController);
			PurchaseGemConfirmationDialogController.Initialize(warFieldController);
			RecoverEmptyLifeConfirmationDialogController.Initialize(warFieldController);
			RetireConfirmationDialogController.Initialize(warFieldController);
			SerialBattleChoiceController.Initialize(warFieldController);
			SkillPanelController.Initialize(warFieldController, warFieldController.WarField.GetPlayerBySide(Side.User));
			SkillTargetUnitDialogController.Initialize(warFieldController);
			UnitSelectorController.Initialize(warFieldController);
			UnitStatusController.Initialize(warFieldController);
			// The dialogs get one frame after their Initialize calls before being deactivated.
			yield return null;
			ExtendRoundConfirmationDialogController.gameObject.SetActive(false);
			GemConsumptionConfirmationDialogController.gameObject.SetActive(false);
			GemShopDialogController.gameObject.SetActive(false);
			MenuController.gameObject.SetActive(false);
			PurchaseGemConfirmationDialogController.gameObject.SetActive(false);
			RecoverEmptyLifeConfirmationDialogController.gameObject.SetActive(false);
			RetireConfirmationDialogController.gameObject.SetActive(false);
			SerialBattleChoiceController.gameObject.SetActive(false);
			SkillPanelController.gameObject.SetActive(false);
			SkillTargetUnitDialogController.gameObject.SetActive(false);
			UnitSelectorController.gameObject.SetActive(false);
			UnitStatusController.gameObject.SetActive(false);
			// These subscriptions tie the chain footer particles and score effect to footer
			// visibility. They hide whenever the full-screen background is about to show.
			if (isUnitCharacterIconsEnabled)
			{
				BeforeShowButtons += footerUnitCharactersController.ShowParticles;
				AfterHideButtons += footerUnitCharactersController.HideParticles;
				backgroundController.BeforeShow += footerUnitCharactersController.HideParticles;
			}
			if (scoreController != null)
			{
				BeforeShowButtons += scoreController.ShowEffect;
				AfterHideButtons += scoreController.HideEffect;
				backgroundController.BeforeShow += scoreController.HideEffect;
			}
			initialized = true;
			yield break;
		}

		/// <summary>
		/// Runs once from Initialize. It configures the hurry indicator animation, the round
		/// number, the weather icons and the loot counters, then initializes the status bar.
		/// </summary>
		private void InitializeHud()
		{
			IWarField warField = warFieldController.WarField;
			roundDigitsContainerController.Initialize();
			// Show and Hide play once on layer 0, while Blink loops PingPong on layer 1. This lets
			// the routines stop and start them independently.
			roundHurryIndicatorAnimation.wrapMode = WrapMode.Once;
			roundHurryIndicatorAnimation["RoundHurryIndicator@Show"].layer = 0;
			roundHurryIndicatorAnimation["RoundHurryIndicator@Show"].wrapMode = WrapMode.Once;
			roundHurryIndicatorAnimation["RoundHurryIndicator@Hide"].layer = 0;
			roundHurryIndicatorAnimation["RoundHurryIndicator@Hide"].wrapMode = WrapMode.Once;
			roundHurryIndicatorAnimation["RoundHurryIndicator@Blink"].layer = 1;
			roundHurryIndicatorAnimation["RoundHurryIndicator@Blink"].wrapMode = WrapMode.PingPong;
			isStoppingRoundHurryIndicator = false;
			// The indicator starts transparent and disabled. Only
			// StartRoundHurryIndicatorAnimationRoutine enables it.
			roundHurryIndicatorSprite.color = Color.clear;
			roundHurryIndicatorSprite.enabled = false;
			uint round = warField.RemainingRound;
			// Before the first round starts, the displayed count is one less than RemainingRound.
			// For example, RemainingRound 10 with CurrentRound 0 shows 9.
			if (warField.CurrentRound == 0)
			{
				round--;
			}
			UpdateRound(round, null);
			string weatherName = warFieldController.WarField.Weather.ToString();
			Transform weatherBaseTransform = weatherContainerWidget.transform.FindChild("Base");
			UISprite weatherIconSprite = weatherBaseTransform.FindChild("Icon").GetComponent<UISprite>();
			// Sprite names are built from the weather enum's name, so each enum value needs
			// matching "WeatherIcon" and "WeatherLabel" sprites in the atlas.
			weatherIconSprite.spriteName = $"WeatherIcon{weatherName}";
			UISprite weatherLabelSprite = weatherBaseTransform.FindChild("Label").GetComponent<UISprite>();
			weatherLabelSprite.spriteName = $"WeatherLabel{weatherName}";
			UISpriteData atlasSprite = weatherLabelSprite.GetAtlasSprite();
			// The label is drawn at half its atlas size. For example, a 120x40 atlas sprite
			// becomes 60x20.
			weatherLabelSprite.width = (int)((float)atlasSprite.width * 0.5f);
			weatherLabelSprite.height = (int)((float)atlasSprite.height * 0.5f);
			IPlayer userPlayer = warField.GetPlayerBySide(Side.User);
			Dictionary<uint, UILootController> lootControllerByType = new Dictionary<uint, UILootController>();
			UILootController[] lootControllers = lootContainerWidget.GetComponentsInChildren<UILootController>();
			foreach (UILootController lootController in lootControllers)
			{
				uint lootType = (uint)lootController.LootType;
				// The indexer assignment means a later controller with the same loot type replaces
				// an earlier one in the map. Every controller is still initialized and given its
				// count.
				lootControllerByType[lootType] = lootController;
				lootController.Initialize();
				lootController.UpdateNumberLabel(userPlayer.GetDroppedLootCount(lootType));
			}
			uiLootControllerMap = lootControllerByType;
			StatusBarController = GetComponentInChildren<StatusBarController>();
			StatusBarController.Initialize(warFieldController);
		}

		/// <summary>
		/// Registers the NGUI, back-key and touch-manager guards under the single "WarFieldUI" key.
		/// The Contains checks keep repeated calls from registering a key twice.
		/// </summary>
		public void LockInput()
		{
			isInputLocked = true;
			string key = "WarFieldUI";
			if (!TouchGuardManager.ContainsNGUIKey(key))
			{
				TouchGuardManager.GuardNGUI(key);
			}
			if (!TouchGuardManager.ContainsBackKeyKey(key))
			{
				TouchGuardManager.GuardBackKey(key);
			}
			if (!TouchGuardManager.ContainsTouchManagerKey(key))
			{
				TouchGuardManager.GuardTouchManager(key);
			}
		}

		/// <summary>
		/// Clears the flag and releases all guards held under "WarFieldUI" in one call.
		/// </summary>
		public void UnlockInput()
		{
			isInputLocked = false;
			TouchGuardManager.UnguardAllIfNecessary("WarFieldUI");
		}

		/// <summary>
		/// Besides setting the flag, this notifies CancelDisplacementInput subscribers.
		/// </summary>
		public void LockDisplacementInput()
		{
			isDisplacementInputLocked = true;
			this.CancelDisplacementInput();
		}

		public void UnlockDisplacementInput()
		{
			isDisplacementInputLocked = false;
		}

		public void HideRound()
		{
			roundContainerAlpha.alpha = 0f;
		}

		/// <summary>
		/// The hurry indicator is tied to the round value: 3 or less, including 0, starts or keeps
		/// it, and anything above stops it. The digits update either way, and the callback is
		/// passed only to the digit display.
		/// </summary>
		public void UpdateRound(uint round, Action callback)
		{
			if (round <= 3)
			{
				StartCoroutine(StartRoundHurryIndicatorAnimationRoutine(round, null));
			}
			else
			{
				StartCoroutine(StopRoundHurryIndicatorAnimationRoutine(null));
			}
			StartCoroutine(roundDigitsContainerController.ShowNumber((int)round, callback));
		}

		/// <summary>
		/// Always refreshes the blink speed first. If the indicator is already shown and not
		/// stopping, the routine ends there with the callback, so repeated calls only change the
		/// speed.
		/// </summary>
		private IEnumerator StartRoundHurryIndicatorAnimationRoutine(uint round, Action callback)
		{
			UpdateRoundHurryIndicatorAnimationSpeed(round);
			if (roundHurryIndicatorSprite.enabled && !isStoppingRoundHurryIndicator)
			{
				if (callback != null)
				{
					callback();
				}
				yield break;
			}
			roundHurryIndicatorSprite.enabled = true;
			// Clearing the flag makes a running stop routine leave its wait loop and keep the
			// sprite enabled.
			isStoppingRoundHurryIndicator = false;
			if (roundHurryIndicatorAnimation.enabled)
			{
				if (roundHurryIndicatorAnimation.IsPlaying("RoundHurryIndicator@Hide"))
				{
					roundHurryIndicatorAnimation.Stop("RoundHurryIndicator@Hide");
				}
				if (roundHurryIndicatorAnimation.IsPlaying("RoundHurryIndicator@Blink"))
				{
					roundHurryIndicatorAnimation.Stop("RoundHurryIndicator@Blink");
				}
				if (!roundHurryIndicatorAnimation.IsPlaying("RoundHurryIndicator@Show"))
				{
					roundHurryIndicatorAnimation.Play("RoundHurryIndicator@Show");
				}
			}
			// The loop ends when Show finishes or a stop begins. In the second case Show is cut
			// off and Blink is not started.
			while (roundHurryIndicatorAnimation.enabled && roundHurryIndicatorAnimation.IsPlaying("RoundHurryIndicator@Show") && !isStoppingRoundHurryIndicator)
			{
				yield return null;
			}
			if (roundHurryIndicatorAnimation.enabled)
			{
				if (isStoppingRoundHurryIndicator && roundHurryIndicatorAnimation.IsPlaying("RoundHurryIndicator@Show"))
				{
					roundHurryIndicatorAnimation.Stop("RoundHurryIndicator@Show");
				}
				if (!roundHurryIndicatorAnimation.IsPlaying("RoundHurryIndicator@Blink") && !isStoppingRoundHurryIndicator)
				{
					roundHurryIndicatorAnimation.Play("RoundHurryIndicator@Blink");
				}
			}
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Does nothing beyond the callback if a stop is already running or the indicator was never
		/// shown.
		/// </summary>
		private IEnumerator StopRoundHurryIndicatorAnimationRoutine(Action callback)
		{
			if (isStoppingRoundHurryIndicator || !roundHurryIndicatorSprite.enabled)
			{
				if (callback != null)
				{
					callback();
				}
				yield break;
			}
			isStoppingRoundHurryIndicator = true;
			if (roundHurryIndicatorAnimation.enabled)
			{
				if (roundHurryIndicatorAnimation.IsPlaying("RoundHurryIndicator@Show"))
				{
					roundHurryIndicatorAnimation.Stop("RoundHurryIndicator@Show");
				}
				if (roundHurryIndicatorAnimation.IsPlaying("RoundHurryIndicator@Blink"))
				{
					roundHurryIndicatorAnimation.Stop("RoundHurryIndicator@Blink");
				}
				if (!roundHurryIndicatorAnimation.IsPlaying("RoundHurryIndicator@Hide"))
				{
					roundHurryIndicatorAnimation.Play("RoundHurryIndicator@Hide");
				}
			}
			// Waits for Hide to finish. It also exits early if a start routine clears the stopping
			// flag meanwhile; in that case Hide is stopped and the sprite stays enabled.
			while (roundHurryIndicatorAnimation.enabled && roundHurryIndicatorAnimation.IsPlaying("RoundHurryIndicator@Hide") && isStoppingRoundHurryIndicator)
			{
				yield return null;
			}
			if (roundHurryIndicatorAnimation.enabled && !isStoppingRoundHurryIndicator && roundHurryIndicatorAnimation.IsPlaying("RoundHurryIndicator@Hide"))
			{
				roundHurryIndicatorAnimation.Stop("RoundHurryIndicator@Hide");
			}
			if (isStoppingRoundHurryIndicator)
			{
				roundHurryIndicatorSprite.enabled = false;
			}
			isStoppingRoundHurryIndicator = false;
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Blink speed depends on the round: 1 gives 2.5, 2 gives 1.3333334, and anything else,
		/// including 3 and 0, gives 1.
		/// </summary>
		private void UpdateRoundHurryIndicatorAnimationSpeed(uint round)
		{
			float speed = 1f;
			switch (round)
			{
			case 1u:
				speed = 2.5f;
				break;
			case 2u:
				speed = 1.3333334f;
				break;
			default:
				speed = 1f;
				break;
			}
			roundHurryIndicatorAnimation["RoundHurryIndicator@Blink"].speed = speed;
		}

		/// <summary>
		/// Loot types without a HUD counter are ignored.
		/// </summary>
		public void UpdateLoot(uint lootType, uint number)
		{
			if (uiLootControllerMap.ContainsKey(lootType))
			{
				uiLootControllerMap[lootType].UpdateNumberLabel(number);
			}
		}

		public void ShowHud(Action callback = null)
		{
			StartCoroutine(ShowHudRoutine(callback));
		}

		/// <summary>
		/// The low-life alert is shown on every call. The early return applies only when the HUD is
		/// already visible and a callback was given; with a null callback the fade and slide run
		/// again.
		/// </summary>
		private IEnumerator ShowHudRoutine(Action callback)
		{
			if (LowLifeAlertController != null)
			{
				LowLifeAlertController.Show(null);
			}
			if (isHudVisible && callback != null)
			{
				callback();
				yield break;
			}
			isHudVisible = true;
			float duration = 0.2f;
			// Counts pending completions: left alpha, left move, right alpha and status bar, plus
			// the score board if present. That is 4 or 5, and the callback runs once all have
			// reported back.
			int waitCount = 0;
			waitCount++;
			TweenAlpha tweenLeftAlpha = TweenAlpha.Begin(leftTopHudRootWidget.gameObject, duration, 1f);
			tweenLeftAlpha.method = UITweener.Method.EaseOut;
			tweenLeftAlpha.SetOnFinished(delegate
			{
				waitCount--;
			});
			waitCount++;
			Action onCompleteMove = delegate
			{
				waitCount--;
			};
			iTween.MoveTo(leftTopHudRootWidget.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "easetype", iTween.EaseType.easeOutSine, "time", duration, "oncomplete", onCompleteMove));
			waitCount++;
			TweenAlpha tweenRightAlpha = TweenAlpha.Begin(rightTopHudRootWidget.gameObject, duration, 1f);
			tweenRightAlpha.method = UITweener.Method.EaseOut;
			tweenRightAlpha.SetOnFinished(delegate
			{
				waitCount--;
			});
			waitCount++;
			StatusBarController.Show(delegate
			{
				waitCount--;
			});
			if (scoreController != null)
			{
				waitCount++;
				scoreController.Show(delegate
				{
					waitCount--;
				});
			}
			while (waitCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			yield return null;
		}

		public void HideHud(Action callback = null)
		{
			StartCoroutine(HideHudRoutine(callback));
		}

		/// <summary>
		/// The low-life alert, if present, is hidden first, with a flag tracking its completion.
		/// </summary>
		private IEnumerator HideHudRoutine(Action callback)
		{
			bool waitingLowLifeAlert = false;
			if (LowLifeAlertController != null)
			{
				waitingLowLifeAlert = true;
				LowLifeAlertController.Hide(delegate
				{
					waitingLowLifeAlert = false;
				});
			}
			// When a score board exists and a callback is given, this path waits only for the
			// alert, then runs the callback and returns. The HUD tweens below do not run.
			if (scoreController != null)
			{
				while (waitingLowLifeAlert)
				{
					yield return null;
				}
				if (callback != null)
				{
					callback();
					yield break;
				}
			}
			if (!isHudVisible && callback != null)
			{
				callback();
				yield break;
			}
			isHudVisible = false;
			// Hide tweens last 4/30 of a second, about 0.133 s, compared with 0.2 s for the show
			// tweens.
			float duration = 4f / 30f;
			int waitCount = 0;
			waitCount++;
			TweenAlpha tweenLeftAlpha = TweenAlpha.Begin(leftTopHudRootWidget.gameObject, duration, 0f);
			tweenLeftAlpha.method = UITweener.Method.EaseIn;
			tweenLeftAlpha.SetOnFinished(delegate
			{
				waitCount--;
			});
			waitCount++;
			Action onCompleteMove = delegate
			{
				waitCount--;
			};
			// Slides the left HUD 30 units left while it fades, the reverse of ShowHudRoutine's
			// move to zero.
			iTween.MoveTo(leftTopHudRootWidget.gameObject, iTween.Hash("position", new Vector3(-30f, 0f, 0f), "islocal", true, "easetype", iTween.EaseType.easeInSine, "time", duration, "oncomplete", onCompleteMove));
			waitCount++;
			TweenAlpha tweenRightAlpha = TweenAlpha.Begin(rightTopHudRootWidget.gameObject, duration, 0f);
			tweenRightAlpha.method = UITweener.Method.EaseIn;
			tweenRightAlpha.SetOnFinished(delegate
			{
				waitCount--;
			});
			waitCount++;
			StatusBarController.Hide(delegate
			{
				waitCount--;
			});
			if (scoreController != null)
			{
				waitCount++;
				scoreController.Hide(delegate
				{
					waitCount--;
				});
			}
			while (waitCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}

		public void ShowButtons(Action callback = null)
		{
			StartCoroutine(ShowButtonsRoutine(callback));
		}

		/// <summary>
		/// The early return applies only when a callback is given. BeforeShowButtons fires before
		/// the footer's alpha and slide tweens start, not after they finish.
		/// </summary>
		private IEnumerator ShowButtonsRoutine(Action callback)
		{
			if (IsFooterVisible && callback != null)
			{
				callback();
				yield break;
			}
			this.BeforeShowButtons();
			IsFooterVisible = true;
			float duration = 0.2f;
			int waitCount = 0;
			waitCount++;
			TweenAlpha tweenAlpha = TweenAlpha.Begin(footerRootWidget.gameObject, duration, 1f);
			tweenAlpha.method = UITweener.Method.EaseOut;
			tweenAlpha.SetOnFinished(delegate
			{
				waitCount--;
			});
			waitCount++;
			Action onCompleteMove = delegate
			{
				waitCount--;
			};
			iTween.MoveTo(footerRootWidget.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "easetype", iTween.EaseType.easeOutSine, "time", duration, "oncomplete", onCompleteMove));
			while (waitCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}

		public void HideButtons(Action callback)
		{
			StartCoroutine(HideButtonsRoutine(callback));
		}

		private IEnumerator HideButtonsRoutine(Action callback)
		{
			if (!IsFooterVisible && callback != null)
			{
				callback();
				yield break;
			}
			IsFooterVisible = false;
			float duration = 4f / 30f;
			int waitCount = 0;
			waitCount++;
			TweenAlpha tweenAlpha = TweenAlpha.Begin(footerRootWidget.gameObject, duration, 0f);
			tweenAlpha.method = UITweener.Method.EaseIn;
			tweenAlpha.SetOnFinished(delegate
			{
				waitCount--;
			});
			waitCount++;
			Action onCompleteMove = delegate
			{
				waitCount--;
			};
			iTween.MoveTo(footerRootWidget.gameObject, iTween.Hash("position", new Vector3(0f, -30f, 0f), "islocal", true, "easetype", iTween.EaseType.easeInSine, "time", duration, "oncomplete", onCompleteMove));
			// Closing the auto menu here assigns OnClosedAction, replacing any earlier value, so
			// that closing releases the displacement lock taken when the menu opened.
			if (WarFieldAutoMenuController.IsOpen)
			{
				WarFieldAutoMenuController.OnClosedAction = delegate
				{
					UnlockDisplacementInput();
				};
				WarFieldAutoMenuController.Close();
			}
			while (waitCount > 0)
			{
				yield return null;
			}
			// Fires only after both footer tweens have reported completion.
			this.AfterHideButtons();
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// In chain mode only the menu and skill buttons change; the unit buttons stay disabled.
		/// </summary>
		public void EnableButtons()
		{
			MenuButtonController.Enabled = true;
			SkillButtonController.Enabled = true;
			if (isUnitButtonEnabled)
			{
				foreach (UnitButtonController unitButtonController in unitButtonControllers)
				{
					unitButtonController.Enable();
				}
			}
		}

		public void DisableButtons()
		{
			MenuButtonController.Enabled = false;
			SkillButtonController.Enabled = false;
			if (isUnitButtonEnabled)
			{
				foreach (UnitButtonController unitButtonController in unitButtonControllers)
				{
					unitButtonController.Disable();
				}
			}
		}

		public void ShowAutoMenuButton(Action callback = null)
		{
			StartCoroutine(ShowAutoMenuButtonRoutine(callback));
		}

		/// <summary>
		/// Waits for the auto-menu button's own show animation, then runs the callback.
		/// </summary>
		private IEnumerator ShowAutoMenuButtonRoutine(Action callback)
		{
			bool showing = true;
			WarFieldAutoMenuButtonController.ShowButton(delegate
			{
				showing = false;
			});
			while (showing)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}

		public void HideAutoMenuButton(Action callback)
		{
			StartCoroutine(HideAutoMenuButtonRoutine(callback));
		}

		private IEnumerator HideAutoMenuButtonRoutine(Action callback)
		{
			bool hiding = true;
			WarFieldAutoMenuButtonController.HideButton(delegate
			{
				hiding = false;
			});
			while (hiding)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}

		public void EnableAutoMenuButton()
		{
			WarFieldAutoMenuButtonController.EnableButton();
		}

		public void DisableAutoMenuButton()
		{
			WarFieldAutoMenuButtonController.DisableButton();
		}

		/// <summary>
		/// Returns null in chain mode and for units without a button. A null unit makes ContainsKey
		/// throw ArgumentNullException.
		/// </summary>
		public UnitButtonController GetUnitButtonControllerByUnit(IUnit unit)
		{
			if (!isUnitButtonEnabled)
			{
				return null;
			}
			if (!unitButtonControllerByUnit.ContainsKey(unit))
			{
				return null;
			}
			return unitButtonControllerByUnit[unit];
		}

		private void ShowUnitButtons(Action callback)
		{
			StartCoroutine(ShowUnitButtonsRoutine(callback));
		}

		/// <summary>
		/// Waits until every listed unit button, including ones without a unit, reports that its
		/// show finished. The same counting pattern is used in HideUnitButtonsRoutine.
		/// </summary>
		private IEnumerator ShowUnitButtonsRoutine(Action callback)
		{
			if (!isUnitButtonEnabled)
			{
				if (callback != null)
				{
					callback();
				}
				yield break;
			}
			int waitingCount = 0;
			foreach (UnitButtonController unitButtonController in unitButtonControllers)
			{
				waitingCount++;
				unitButtonController.Show(delegate
				{
					waitingCount--;
				});
			}
			while (waitingCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}

		private void HideUnitButtons(Action callback)
		{
			StartCoroutine(HideUnitButtonsRoutine(callback));
		}

		private IEnumerator HideUnitButtonsRoutine(Action callback)
		{
			if (!isUnitButtonEnabled)
			{
				if (callback != null)
				{
					callback();
				}
				yield break;
			}
			int waitingCount = 0;
			foreach (UnitButtonController unitButtonController in unitButtonControllers)
			{
				waitingCount++;
				unitButtonController.Hide(delegate
				{
					waitingCount--;
				});
			}
			while (waitingCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}

		private void EnableUnitButtons()
		{
			if (!isUnitButtonEnabled)
			{
				return;
			}
			foreach (UnitButtonController unitButtonController in unitButtonControllers)
			{
				unitButtonController.Enable();
			}
		}

		private void DisableUnitButtons()
		{
			if (!isUnitButtonEnabled)
			{
				return;
			}
			foreach (UnitButtonController unitButtonController in unitButtonControllers)
			{
				unitButtonController.Disable();
			}
		}

		public void ChangeCurrentUnit(IUnit unit, Action callback)
		{
			StartCoroutine(ChangeCurrentUnitRoutine(unit, callback));
		}

		/// <summary>
		/// Only buttons that have a unit are visited. With an empty map the count stays zero and
		/// the callback runs without waiting.
		/// </summary>
		private IEnumerator ChangeCurrentUnitRoutine(IUnit unit, Action callback)
		{
			if (!isUnitButtonEnabled)
			{
				if (callback != null)
				{
					callback();
				}
				yield break;
			}
			int waitingCount = 0;
			foreach (KeyValuePair<IUnit, UnitButtonController> keyValuePair in unitButtonControllerByUnit)
			{
				IUnit eachUnit = keyValuePair.Key;
				UnitButtonController eachUnitButtonController = keyValuePair.Value;
				// Picks one state per button. The given unit shows as current; other living units
				// show as switchable if they can move, or as action-completed if not; dead units
				// show the recover-empty-life state. Units are compared by reference.
				if (eachUnit == unit)
				{
					waitingCount++;
					eachUnitButtonController.ShowCurrent(delegate
					{
						waitingCount--;
					});
				}
				else if (eachUnit.IsAlive())
				{
					waitingCount++;
					if (eachUnit.CanMove())
					{
						eachUnitButtonController.ShowSwitch(delegate
						{
							waitingCount--;
						});
					}
					else
					{
						eachUnitButtonController.ShowActionCompleted(delegate
						{
							waitingCount--;
						});
					}
				}
				else
				{
					waitingCount++;
					eachUnitButtonController.ShowRecoverEmptyLife(delegate
					{
						waitingCount--;
					});
				}
			}
			while (waitingCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// The callback always runs exactly once: either immediately, when there are no unit
		/// buttons or no button for this unit, or through the button's own ShowRecoverEmptyLife.
		/// </summary>
		public void ShowRecoverEmptyLife(IUnit unit, Action callback)
		{
			if (!isUnitButtonEnabled)
			{
				if (callback != null)
				{
					callback();
				}
			}
			else if (unitButtonControllerByUnit.ContainsKey(unit))
			{
				unitButtonControllerByUnit[unit].ShowRecoverEmptyLife(callback);
			}
			else if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Mirrors ShowRecoverEmptyLife, with the callback passed to the button's
		/// HideRecoverEmptyLife when one exists.
		/// </summary>
		public void HideRecoverEmptyLife(IUnit unit, Action callback)
		{
			if (!isUnitButtonEnabled)
			{
				if (callback != null)
				{
					callback();
				}
			}
			else if (unitButtonControllerByUnit.ContainsKey(unit))
			{
				unitButtonControllerByUnit[unit].HideRecoverEmptyLife(callback);
			}
			else if (callback != null)
			{
				callback();
			}
		}

		public void UpdateUnitCharacterIcons(Action callback)
		{
			StartCoroutine(UpdateUnitCharacterIconsRoutine(callback));
		}

		/// <summary>
		/// Contains no frame waits, so the whole routine runs inside the StartCoroutine call. The
		/// footer status update gets no callback and is not awaited.
		/// </summary>
		private IEnumerator UpdateUnitCharacterIconsRoutine(Action callback)
		{
			if (!isUnitCharacterIconsEnabled || footerUnitCharactersController == null)
			{
				if (callback != null)
				{
					callback();
				}
				yield break;
			}
			footerUnitCharactersController.UpdateStatus(null);
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Has no effect in the standard layout, where no low-life alert is created.
		/// </summary>
		public void EnableLowLifeAlert(bool enabled)
		{
			if (LowLifeAlertController != null)
			{
				LowLifeAlertController.Enabled = enabled;
			}
		}

		public void UpdateLowLifeAlertStatus()
		{
			if (LowLifeAlertController != null)
			{
				LowLifeAlertController.UpdateStatus();
			}
		}

		/// <summary>
		/// Has three outcomes. If the menu is open it is closed. If auto mode is running, input is
		/// locked and auto is stopped. Otherwise the menu is opened after the tutorial step.
		/// </summary>
		public void OnClickAutoMenu()
		{
			if (isInputLocked)
			{
				return;
			}
			IPlayer userPlayer = warFieldController.WarField.GetPlayerBySide(Side.User);
			if (WarFieldAutoMenuController.IsOpen)
			{
				WarFieldAutoMenuController.Close();
			}
			else if (userPlayer.IsAuto)
			{
				// Input stays locked if StopAuto reports that a change started. Within this class,
				// HandleAutoStarted and HandleAutoStopped are what release it.
				LockInput();
				WarFieldAutoMenuButtonController.HideAuto(delegate
				{
					if (!userPlayer.StopAuto())
					{
						UnlockInput();
					}
				});
			}
			else
			{
				// The menu is opened only from the TryProgress continuation. Its open callback
				// locks displacement input, and its close callback is OnWarFieldAutoMenuClosed.
				Singleton<TutorialDirector>.Instance.PrepareFirstTime(TutorialID.FirstAutoModeOn);
				Singleton<TutorialDirector>.Instance.TryProgress(TutorialProcess.TutorialFlowTrigger.AutoModeCheckOn, delegate
				{
					WarFieldAutoMenuController.Open(delegate
					{
						LockDisplacementInput();
					}, delegate
					{
					}, OnWarFieldAutoMenuClosed);
				});
			}
		}

		/// <summary>
		/// Applies the menu's settings. The skip-battle value is always copied. Auto is started or
		/// stopped only when the menu value differs from the current state. For example, IsAuto
		/// false with AutoSettingValue true calls StartAuto.
		/// </summary>
		private void OnWarFieldAutoMenuClosed()
		{
			IPlayer userPlayer = warFieldController.WarField.GetPlayerBySide(Side.User);
			bool autoChangeStarted = false;
			userPlayer.SkipBattleEnabled = WarFieldAutoMenuController.SkipBattleSettingValue;
			if (userPlayer.IsAuto)
			{
				if (!WarFieldAutoMenuController.AutoSettingValue)
				{
					autoChangeStarted = userPlayer.StopAuto();
				}
			}
			else if (WarFieldAutoMenuController.AutoSettingValue)
			{
				autoChangeStarted = userPlayer.StartAuto();
			}
			// If no change was requested, or the start or stop call returned false, both locks are
			// released here. Otherwise they remain held.
			if (!autoChangeStarted)
			{
				UnlockInput();
				UnlockDisplacementInput();
			}
		}

		/// <summary>
		/// Shows the cancel button, releases both input locks and raises AutoStarted.
		/// HandleAutoStopped does the reverse for the cancel button.
		/// </summary>
		public void HandleAutoStarted()
		{
			WarFieldAutoMenuButtonController.EnableCancelButton();
			UnlockInput();
			UnlockDisplacementInput();
			this.AutoStarted();
		}

		public void HandleAutoStopped()
		{
			WarFieldAutoMenuButtonController.DisableCancelButton();
			UnlockInput();
			UnlockDisplacementInput();
			this.AutoStopped();
		}

		public void ShowDimmer(Action callback = null)
		{
			StartCoroutine(ShowDimmerRoutine(callback));
		}

		/// <summary>
		/// The dimmer starts at alpha 0 from Initialize. Its single tween fades it to 1 in 0.2 s
		/// before the callback runs.
		/// </summary>
		private IEnumerator ShowDimmerRoutine(Action callback)
		{
			float duration = 0.2f;
			int waitCount = 1;
			TweenAlpha tweenAlpha = TweenAlpha.Begin(dimmerWidget.gameObject, duration, 1f);
			tweenAlpha.method = UITweener.Method.EaseOut;
			tweenAlpha.SetOnFinished(delegate
			{
				waitCount--;
			});
			while (waitCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			yield return null;
		}

		public void HideDimmer(Action callback = null)
		{
			StartCoroutine(HideDimmerRoutine(callback));
		}

		/// <summary>
		/// Fades the dimmer back to 0 over 4/30 s, then runs the callback.
		/// </summary>
		private IEnumerator HideDimmerRoutine(Action callback)
		{
			float duration = 4f / 30f;
			int waitCount = 1;
			TweenAlpha tweenAlpha = TweenAlpha.Begin(dimmerWidget.gameObject, duration, 0f);
			tweenAlpha.method = UITweener.Method.EaseIn;
			tweenAlpha.SetOnFinished(delegate
			{
				waitCount--;
			});
			while (waitCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			yield return null;
		}
	}
}
