/*
 * Drives a wrapping banner carousel in the city HUD. Enabling or showing it clears old buttons and
 * lamps, rebuilds banner buttons from CityBannerModelBuilder in a coroutine and centers the first
 * one. A two-state machine advances the carousel: Wait counts idle time, and after
 * autoSwipeInterval Scroll calls ScrollLeft. When centering finishes, the callback relights the
 * matching lamp and returns the machine to Wait. Slide animations set slideState and hold a touch
 * guard, and only a fully slid-in banner reacts to taps, which open a popup through the city
 * controller or switch scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using Landetix.Model.SceneParameter;
using Landetix.Model.City.CityBanner;
using UnityEngine;
using Landetix.Model.Gacha;

namespace Landetix.GameComponent.Hud.CityBanner
{
	public class CityBannerController : GameBehaviour
	{
		/// <summary>
		/// Sliding lasts for the whole of either animation, so neither slide coroutine starts
		/// another one meanwhile; SlideIn is the only state in which taps and scrolls act.
		/// </summary>
		public enum SlideState
		{
			SlideIn,
			Sliding,
			SlideOut
		}

		/// <summary>
		/// These values are cast to int to index stateList, so their order must match the order
		/// InitState adds StateWait and StateScroll.
		/// </summary>
		public enum State
		{
			Wait,
			Scroll
		}

		[SerializeField]
		private UISprite frameSprite;

		[SerializeField]
		private UIButton leftButton;

		[SerializeField]
		private UIButton rightButton;

		[SerializeField]
		private UIScrollView scrollView;

		[SerializeField]
		private UIWrapContent wrapContent;

		/// <summary>
		/// Seconds of idle time StateWait counts before auto-advancing.
		/// </summary>
		[SerializeField]
		private float autoSwipeInterval = 3f;

		/// <summary>
		/// Strength passed to SpringPanel.Begin for both arrow and auto scrolls.
		/// </summary>
		[SerializeField]
		private float scrollStrength = 10f;

		[SerializeField]
		private GameObject lampOffset;

		/// <summary>
		/// Spacing between lamps, which are centered on lampOffset; for example, 3 banners at 30
		/// give x = -30, 0 and 30.
		/// </summary>
		[SerializeField]
		private float lampWidth = 30f;

		/// <summary>
		/// Its local position is the hidden position used by Awake and by every rebuild.
		/// </summary>
		[SerializeField]
		private GameObject slideOutPosition;

		private List<CityBannerModel> cityBannerModelList = new List<CityBannerModel>();

		/// <summary>
		/// May hold more entries than cityBannerModelList, because two models are duplicated into
		/// four buttons.
		/// </summary>
		private List<CityBannerButtonController> cityBannerButtonList = new List<CityBannerButtonController>();

		/// <summary>
		/// One lamp per model, created only when there are at least two models.
		/// </summary>
		private List<CityBannerLampController> cityBannerLampList = new List<CityBannerLampController>();

		private SlideState slideState = SlideState.SlideOut;

		private CityController cityController;

		private List<State<CityBannerController>> stateList;

		private StateMachine<CityBannerController> stateMachine;

		private State currentState;

		private float autoSwipeTimer;

		/// <summary>
		/// Index of the lit lamp; ScrollLeft and ScrollRight step from it to light the next lamp
		/// before the spring finishes.
		/// </summary>
		private int currentLampIndex;

		/// <summary>
		/// Keeps the panel's clip-move handler that Clear detaches, so InitializeFinished can
		/// restore it after rebuilding.
		/// </summary>
		private UIPanel.OnClippingMoved onMoveCache;

		private Coroutine initializerCoroutine;

		private static readonly string TouchGuardKey = "CityBannerController.Guard";

		/// <summary>
		/// Stops any running initializer so that two rebuilds cannot both add buttons. While
		/// inactive, no coroutine can start, so it finishes at once with empty lists, leaving the
		/// arrows and lamps hidden.
		/// </summary>
		private void Initialize()
		{
			Clear();
			InitState();
			if (base.gameObject.activeInHierarchy)
			{
				if (initializerCoroutine != null)
				{
					StopCoroutine(initializerCoroutine);
				}
				initializerCoroutine = StartCoroutine(GetInitializer());
			}
			else
			{
				InitializeFinished();
			}
		}

		/// <summary>
		/// Detaches the clip-move handler during the rebuild, destroys every button and lamp, and
		/// releases each model's cached image by ImagePath.
		/// </summary>
		private void Clear()
		{
			UIPanel panel = scrollView.GetComponent<UIPanel>();
			if (panel.onClipMove != null)
			{
				onMoveCache = panel.onClipMove;
				panel.onClipMove = null;
			}
			foreach (CityBannerButtonController cityBannerButton in cityBannerButtonList)
			{
				UnityEngine.Object.Destroy(cityBannerButton.gameObject);
			}
			cityBannerButtonList.Clear();
			foreach (CityBannerLampController cityBannerLamp in cityBannerLampList)
			{
				UnityEngine.Object.Destroy(cityBannerLamp.gameObject);
			}
			cityBannerLampList.Clear();
			foreach (CityBannerModel cityBannerModel in cityBannerModelList)
			{
				TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.DisposeResource(cityBannerModel.ImagePath);
			}
			cityBannerModelList.Clear();
			leftButton.gameObject.SetActive(value: false);
			rightButton.gameObject.SetActive(value: false);
			frameSprite.gameObject.SetActive(value: false);
			wrapContent.SortBasedOnScrollMovement();
		}

		/// <summary>
		/// Builds a fresh state machine each time, so any previous one is dropped, and starts it in
		/// Wait.
		/// </summary>
		private void InitState()
		{
			stateList = new List<State<CityBannerController>>();
			stateList.Add(new StateWait());
			stateList.Add(new StateScroll());
			stateMachine = new StateMachine<CityBannerController>(this);
			ChangeState(State.Wait);
		}

		/// <summary>
		/// Starts hidden: placed at the slide-out position and fully transparent.
		/// </summary>
		private void Awake()
		{
			slideState = SlideState.SlideOut;
			base.transform.localPosition = slideOutPosition.transform.localPosition;
			wrapContent.SortBasedOnScrollMovement();
			AnimatedAlpha alpha = GetComponent<AnimatedAlpha>();
			alpha.alpha = 0f;
		}

		/// <summary>
		/// Runs synchronously up to its first yield, so slideState is already SlideOut when Show
		/// calls SlideIn in the same frame. The banners are built one frame later.
		/// </summary>
		private IEnumerator GetInitializer()
		{
			slideState = SlideState.SlideOut;
			base.transform.localPosition = slideOutPosition.transform.localPosition;
			AnimatedAlpha alpha = GetComponent<AnimatedAlpha>();
			alpha.alpha = 0f;
			yield return null;
			// While any of the three tutorials is uncleared, no banners are built and the carousel
			// stays empty.
			if (!IsSkipBannerTutorial())
			{
				cityBannerModelList = new CityBannerModelBuilder().Build();
				if (0 < cityBannerModelList.Count)
				{
					frameSprite.gameObject.SetActive(value: true);
					List<CityBannerModel> buttonModels = new List<CityBannerModel>();
					// With exactly two models, the buttons become A, B, A, B, giving the wrap four
					// items, while lamps still count only the two models.
					if (cityBannerModelList.Count == 2)
					{
						buttonModels.Add(cityBannerModelList[0]);
						buttonModels.Add(cityBannerModelList[1]);
						buttonModels.Add(cityBannerModelList[0]);
						buttonModels.Add(cityBannerModelList[1]);
					}
					else
					{
						foreach (CityBannerModel cityBannerModel in cityBannerModelList)
						{
							buttonModels.Add(cityBannerModel);
						}
					}
					GameObject prefab = Resources.Load("Prefabs/Hud/CityBanner/CityBannerButton") as GameObject;
					foreach (CityBannerModel bannerModel in buttonModels)
					{
						GameObject go = NGUITools.AddChild(wrapContent.gameObject, prefab);
						CityBannerButtonController bannerButton = go.GetComponent<CityBannerButtonController>();
						bannerButton.Initialize(bannerModel);
						bannerButton.OnPressCallback = delegate(CityBannerButtonController button)
						{
							// A tap is ignored while dragging, during an auto scroll or when not
							// fully slid in; a nonzero Popup takes precedence over Scene.
							if (!IsDragging() && slideState == SlideState.SlideIn)
							{
								if (button.CityBannerModel.Popup != 0)
								{
									ShowPopup(button.CityBannerModel);
								}
								else if (button.CityBannerModel.Scene != 0)
								{
									TransitionToScene(button.CityBannerModel);
								}
							}
						};
						cityBannerButtonList.Add(bannerButton);
					}
					// Fires after centering completes: it lights the lamp for the centered banner
					// and returns the machine to Wait after a scroll.
					wrapContent.GetComponent<UICenterOnChildExtended>().onFinished = delegate
					{
						LampOn();
						ChangeState(State.Wait);
					};
					wrapContent.GetComponent<UICenterOnChildExtended>().CenterOn(cityBannerButtonList[0].transform);
					wrapContent.GetComponent<UICenterOnChildExtended>().Recenter();
					if (2 <= cityBannerModelList.Count)
					{
						GameObject lampPrefab = Resources.Load("Prefabs/Hud/CityBanner/CityBannerLamp") as GameObject;
						float lampWidth = this.lampWidth;
						// Left edge that centers the lamp row; for example, 4 lamps at 30 give
						// -45, so the lamps sit at -45, -15, 15 and 45.
						float offsetX = (float)(-(cityBannerModelList.Count - 1)) * 0.5f * lampWidth;
						for (int i = 0; i < cityBannerModelList.Count; i++)
						{
							GameObject lampObject = NGUITools.AddChild(lampOffset, lampPrefab);
							lampObject.transform.localPosition = new Vector3(offsetX + (float)i * lampWidth, 0f, 0f);
							CityBannerLampController bannerLamp = lampObject.GetComponent<CityBannerLampController>();
							bannerLamp.LightOff();
							cityBannerLampList.Add(bannerLamp);
						}
					}
				}
			}
			InitializeFinished();
		}

		/// <summary>
		/// Restores the detached handler, shows the arrows only for two or more banners, and lights
		/// the lamp of the centered button.
		/// </summary>
		private void InitializeFinished()
		{
			if (onMoveCache != null)
			{
				scrollView.GetComponent<UIPanel>().onClipMove = onMoveCache;
			}
			wrapContent.SortBasedOnScrollMovement();
			ShowArrowButtons();
			LampOn();
		}

		/// <summary>
		/// Rebuilds the banners on every activation.
		/// </summary>
		private void OnEnable()
		{
			Initialize();
		}

		/// <summary>
		/// The stored controller is used by ShowPopup, and a null one makes every popup a no-op.
		/// </summary>
		public void Show(CityController cityController = null)
		{
			this.cityController = cityController;
			Initialize();
			AnimatedAlpha alpha = GetComponent<AnimatedAlpha>();
			alpha.alpha = 1f;
			SlideIn(null);
		}

		/// <summary>
		/// Alpha drops to 0 after the slide-out; if the banner was not slid in, it drops
		/// immediately.
		/// </summary>
		public void Hide()
		{
			SlideOut(delegate
			{
				AnimatedAlpha alpha = GetComponent<AnimatedAlpha>();
				alpha.alpha = 0f;
			});
		}

		/// <summary>
		/// When inactive, the callback runs at once without animating, and slideState is left
		/// unchanged.
		/// </summary>
		public void SlideIn(Action callbackFinished = null)
		{
			if (base.gameObject.activeInHierarchy)
			{
				StartCoroutine(SlideInIter(callbackFinished));
			}
			else
			{
				callbackFinished?.Invoke();
			}
		}

		/// <summary>
		/// Animates only from SlideOut; in any other state it just invokes the callback. The touch
		/// guard is held throughout either way.
		/// </summary>
		public IEnumerator SlideInIter(Action callbackFinished = null)
		{
			TouchGuardManager.Guard(TouchGuardKey);
			if (slideState == SlideState.SlideOut)
			{
				slideState = SlideState.Sliding;
				HideArrowButtons();
				Animation anim = GetComponent<Animation>();
				anim.Play("SlideIn");
				while (anim.isPlaying)
				{
					yield return null;
				}
				ShowArrowButtons();
				LampOn();
				slideState = SlideState.SlideIn;
			}
			callbackFinished?.Invoke();
			TouchGuardManager.Unguard(TouchGuardKey);
		}

		public void SlideOut(Action callbackFinished = null)
		{
			if (base.gameObject.activeInHierarchy)
			{
				StartCoroutine(SlideOutIter(callbackFinished));
			}
			else
			{
				callbackFinished?.Invoke();
			}
		}

		/// <summary>
		/// Animates only from SlideIn and hides the arrows before and after playing.
		/// </summary>
		public IEnumerator SlideOutIter(Action callbackFinished = null)
		{
			TouchGuardManager.Guard(TouchGuardKey);
			if (slideState == SlideState.SlideIn)
			{
				slideState = SlideState.Sliding;
				HideArrowButtons();
				Animation anim = GetComponent<Animation>();
				anim.Play("SlideOut");
				while (anim.isPlaying)
				{
					yield return null;
				}
				HideArrowButtons();
				slideState = SlideState.SlideOut;
			}
			callbackFinished?.Invoke();
			TouchGuardManager.Unguard(TouchGuardKey);
		}

		private void ShowArrowButtons()
		{
			if (2 <= cityBannerModelList.Count)
			{
				leftButton.gameObject.SetActive(value: true);
				rightButton.gameObject.SetActive(value: true);
			}
			else
			{
				leftButton.gameObject.SetActive(value: false);
				rightButton.gameObject.SetActive(value: false);
			}
		}

		private void HideArrowButtons()
		{
			leftButton.gameObject.SetActive(value: false);
			rightButton.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// Finds the centered button's model in cityBannerModelList by reference, so the duplicated
		/// buttons of the two-model case light the same lamp.
		/// </summary>
		private void LampOn()
		{
			if (2 <= cityBannerModelList.Count)
			{
				GameObject centeredObject = wrapContent.GetComponent<UICenterOnChildExtended>().centeredObject;
				if (centeredObject != null)
				{
					CityBannerModel cityBannerModel = centeredObject.GetComponent<CityBannerButtonController>().CityBannerModel;
					int lampIndex = 0;
					foreach (CityBannerModel model in cityBannerModelList)
					{
						if (model == cityBannerModel)
						{
							cityBannerLampList[lampIndex].LightOn();
							currentLampIndex = lampIndex;
						}
						else
						{
							cityBannerLampList[lampIndex].LightOff();
						}
						lampIndex++;
					}
				}
			}
		}

		/// <summary>
		/// Wraps the index, so with 3 lamps, -1 becomes 2 and 3 becomes 0; this holds for any index
		/// down to -count.
		/// </summary>
		private void LampOn(int index)
		{
			if (2 <= cityBannerModelList.Count)
			{
				int count = cityBannerModelList.Count;
				index = (index + count) % count;
				int lampIndex = 0;
				foreach (CityBannerLampController cityBannerLamp in cityBannerLampList)
				{
					if (lampIndex == index)
					{
						cityBannerLamp.LightOn();
						currentLampIndex = lampIndex;
					}
					else
					{
						cityBannerLamp.LightOff();
					}
					lampIndex++;
				}
			}
		}

		/// <summary>
		/// The left arrow moves the content right, to the previous banner, and restarts the idle
		/// countdown.
		/// </summary>
		public void OnLeftButtonClicked()
		{
			autoSwipeTimer = 0f;
			ScrollRight();
		}

		public void OnRightButtonClicked()
		{
			autoSwipeTimer = 0f;
			ScrollLeft();
		}

		/// <summary>
		/// Shifts the spring target one item width left of its current target, not of the current
		/// position, and lights the next lamp before the motion ends.
		/// </summary>
		public void ScrollLeft()
		{
			if (!IsDragging() && 2 <= cityBannerModelList.Count)
			{
				LampOn(currentLampIndex + 1);
				float itemSize = wrapContent.itemSize;
				Vector3 target = scrollView.GetComponent<SpringPanel>().target;
				target.x -= itemSize;
				SpringPanel springPanel = SpringPanel.Begin(scrollView.gameObject, target, scrollStrength);
				// Once the spring settles, this snaps to the nearest child and relights the lamp
				// from the centered button, correcting the index guessed earlier.
				springPanel.onFinished = delegate
				{
					wrapContent.GetComponent<UICenterOnChildExtended>().Recenter();
					LampOn();
				};
			}
		}

		public void ScrollRight()
		{
			if (!IsDragging() && 2 <= cityBannerModelList.Count)
			{
				LampOn(currentLampIndex - 1);
				float itemSize = wrapContent.itemSize;
				Vector3 target = scrollView.GetComponent<SpringPanel>().target;
				target.x += itemSize;
				SpringPanel springPanel = SpringPanel.Begin(scrollView.gameObject, target, scrollStrength);
				springPanel.onFinished = delegate
				{
					wrapContent.GetComponent<UICenterOnChildExtended>().Recenter();
					LampOn();
				};
			}
		}

		private void Update()
		{
			if (stateMachine != null)
			{
				stateMachine.Update();
			}
		}

		private void ChangeState(State state)
		{
			if (stateMachine != null)
			{
				stateMachine.ChangeState(stateList[(int)state]);
				currentState = state;
			}
		}

		private bool IsDragging()
		{
			// Returns true during an auto scroll and whenever the banner is not fully slid in, as
			// well as during a real drag, which blocks taps and manual scrolls.
			return scrollView.isDragging || currentState != State.Wait || slideState != SlideState.SlideIn;
		}

		private void ShowPopup(CityBannerModel bannerModel)
		{
			// The tap is logged before dispatch, including for None and unsupported values.
			new HadoopLogs.CityBannerLog(bannerModel.ImageName, bannerModel.Popup.ToString()).Send();
			// Every case except None and the default needs cityController; without it, the tap is
			// only logged.
			switch (bannerModel.Popup)
			{
			case CityBannerPopup.None:
				break;
			case CityBannerPopup.GemShop:
				if (cityController != null)
				{
					cityController.OpenGemShop();
				}
				break;
			case CityBannerPopup.Notification:
				if (cityController != null)
				{
					cityController.OpenNotificationDialog(null, null, null);
				}
				break;
			case CityBannerPopup.InviteCode:
				if (cityController != null)
				{
					cityController.OpenInviteCodePostView();
				}
				break;
			case CityBannerPopup.ItemShop:
				if (cityController != null)
				{
					cityController.OpenItemShopUI();
				}
				break;
			case CityBannerPopup.HelpWiki:
				if (cityController != null)
				{
					cityController.OpenHelpUI();
				}
				break;
			default:
				Debug.LogWarning("Banner does not support popup=[" + bannerModel.Popup + "]");
				break;
			}
		}

		/// <summary>
		/// Logs the tap, then hides the banner before any supported scene switch.
		/// </summary>
		private void TransitionToScene(CityBannerModel bannerModel)
		{
			new HadoopLogs.CityBannerLog(bannerModel.ImageName, bannerModel.Scene.ToString()).Send();
			switch (bannerModel.Scene)
			{
			case CityBannerScene.None:
				break;
			case CityBannerScene.Gacha:
			case CityBannerScene.BeginnerGacha:
			case CityBannerScene.ReturnerGacha:
			{
				Hide();
				// GachaID 0 goes through the footer's gacha button; any other ID opens that portal
				// banner's gacha after the footer finishes hiding.
				if (bannerModel.GachaID == 0)
				{
					HudManager.Footer.OnClickGachaButton();
					break;
				}
				GachaModel gachaModel = ModelFacade.Get<GachaModel>();
				GachaPortalBannerMasterEntry portalBannerByID = gachaModel.GetPortalBannerByID(bannerModel.GachaID);
				GachaSceneParameter sceneParam = new GachaSceneParameter(GachaSceneParameter.TransitionMode.Top, portalBannerByID);
				HudManager.HideHeader(null, false);
				HudManager.Footer.Hide(delegate
				{
					SceneSwitcher.SwitchScene(Scenes.Gacha, sceneParam, string.Empty);
				}, false);
				break;
			}
			case CityBannerScene.WorldScenario:
				Hide();
				SceneSwitcher.SwitchScene(Scenes.WorldScenario, null, string.Empty);
				break;
			case CityBannerScene.EventScenario:
				Hide();
				SceneSwitcher.SwitchScene(Scenes.EventScenario, null, string.Empty);
				break;
			case CityBannerScene.ReinforcementScenario:
				Hide();
				SceneSwitcher.SwitchScene(Scenes.ReinforcementScenario, null, string.Empty);
				break;
			default:
				Debug.LogWarning("Scene does not support scene=[" + bannerModel.Scene + "]");
				break;
			}
		}

		private bool IsSkipBannerTutorial()
		{
			// Returns true when any of the three tutorials has not been cleared.
			return !TeldaRel.Singleton<TutorialDirector>.Instance.IsCleared(TutorialID.City) || !TeldaRel.Singleton<TutorialDirector>.Instance.IsCleared(TutorialID.ReturnToWorldMapFromWarField) || !TeldaRel.Singleton<TutorialDirector>.Instance.IsCleared(TutorialID.CityLastCutScene);
		}

		/// <summary>
		/// The timer resets on entry and on every frame IsDragging holds, so auto-advance needs
		/// autoSwipeInterval seconds of uninterrupted idle time.
		/// </summary>
		private class StateWait : State<CityBannerController>
		{
			public override void Enter(CityBannerController owner)
			{
				owner.autoSwipeTimer = 0f;
			}

			public override void Execute(CityBannerController owner)
			{
				if (owner.IsDragging())
				{
					owner.autoSwipeTimer = 0f;
					return;
				}
				owner.autoSwipeTimer += Time.deltaTime;
				if (owner.autoSwipeTimer >= owner.autoSwipeInterval)
				{
					owner.ChangeState(State.Scroll);
				}
			}

			public override void Exit(CityBannerController owner)
			{
			}
		}

		/// <summary>
		/// Performs one ScrollLeft on entry and stays here until the center-on callback switches
		/// back to Wait.
		/// </summary>
		private class StateScroll : State<CityBannerController>
		{
			public override void Enter(CityBannerController owner)
			{
				owner.ScrollLeft();
			}

			public override void Execute(CityBannerController owner)
			{
			}

			public override void Exit(CityBannerController owner)
			{
			}
		}
	}
}
