/*
 * Shows the popup that appears under a selected city facility: its name label plus a row of action
 * buttons chosen to fit the facility's state, scaled and faded in one after another. A small state
 * machine of In, Wait and Out drives it. Init must run first, since it builds the states; until
 * then ChangeState does nothing. Open and an unforced Close only act while the popup is idle in
 * Wait and not blocked. Each tween blocks input until its last element finishes and the callback
 * moves back to Wait. Opening another facility while the popup is shown first plays a shortened
 * close, then reopens from the finish callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TeldaRel;
using Landetix.Model.City;
using Landetix.Model;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.UI;
using Landetix.Dao;
using Landetix.GameComponent.Tutorial;
using Localize = TeldaRel.Localize;

namespace Landetix.GameComponent.City
{

	public class FacilityPopupButtons : GameBehaviour
	{

		public enum ButtonTweenType
		{
			In,
			Out,
		}
		
		enum ButtonType
		{
			Detail,
			LevelUp,
			Cancel,
			CompleteRightNow,
			Store,
		}
		
		enum State
		{
			In,
			Wait,
			Out,
		}
		
		/// <summary>
		/// In after the open tween finishes; Out after a close finishes and before the first open.
		/// Set by the tween finish callback and by a forced close.
		/// </summary>
		public ButtonTweenType ButtonStatus { get; private set; }

		[SerializeField]
		private UILabel refFacilityNameLabel;

		[SerializeField]
		private GameObject[] prefabButtons;
		
		/// <summary>
		/// Indexed by (int)State, so Init must add the states in the enum's order In, Wait, Out.
		/// </summary>
		private List<State<FacilityPopupButtons>> stateList;

		private			StateMachine<FacilityPopupButtons>	stateMachine;
		private			State		currentState;

		/// <summary>
		/// Parallel lists: index 0 is always the name label and the rest are the spawned buttons.
		/// The two size lists hold each object's hidden and shown scale.
		/// </summary>
		List<Vector3> tweenObjInitialSize = new List<Vector3>();
		List<Vector3> tweenObjTargetSize = new List<Vector3>();
		List<GameObject> tweenObj = new List<GameObject>();

		private string nameSave;
		private int levelSave;
		
		/// <summary>
		/// Starts with an empty handler and only ever has handlers added, so the delegate handed to
		/// each button is never null.
		/// </summary>
		private event Action OnSubDialogClosed = () =>
		{
		};

		/// <summary>
		/// Set when Open is asked for while the popup is shown. It makes the close tween faster and
		/// makes its finish callback call Open instead of returning to Wait.
		/// </summary>
		private bool isOpenAfterClose = false;
		
		private FacilityMasterEntry facilityMasterData;
		private FacilityLevelMasterEntry facilityLevelMasterData;
		private UserFacilityDataEntry facilityPanelInfo;
		private FacilityPanel facilityPanel;
		private FacilityPanel selectedFacilityPanel;
		
		private OverlayEffectController overlayController;
		private CityController cityController;
		
		/// <summary>
		/// True from the start of each tween until StateWait.Enter clears it; Open and unforced
		/// Close return early while it is set.
		/// </summary>
		private bool isBlockOperation = false;

		/// <summary>
		/// Returns the panel last given to Open, not selectedFacilityPanel. Close() and ForceClose
		/// clear it, while the reopen path keeps it.
		/// </summary>
		public FacilityPanel SelectedFacilityPanel
		{
			get { return facilityPanel; }
		}

		public void Open(UserFacilityDataEntry panelInfo, FacilityPanel panel)
		{
			//チュートリアルで操作を封じているときは早期リターン
			//※【？マーク表示中を除く】
			if (isBlockOperation) return;

			CityModel model = ModelFacade.Get<CityModel>();
			facilityMasterData = model.GetFacilityMasterData(panelInfo.FacilityID);
			facilityLevelMasterData = model.GetFacilityLevelMasterData(panelInfo.FacilityID, panelInfo.FacilityLevel);
			facilityPanelInfo = panelInfo;
			facilityPanel = panel;
			nameSave = facilityMasterData.Name;
			levelSave = facilityPanelInfo.FacilityLevel;

			// Shown buttons, or a tween still running, route through a close first; the data
			// stored above is what the reopen then displays.
			if (ButtonStatus == ButtonTweenType.In || currentState != State.Wait)
			{
				OpenAfterClosed();
				return;
			}

			Open();

		}

		private void Open()
		{
			facilityPanel.PlaySelectAnimation();
			selectedFacilityPanel = facilityPanel;
			// Anchors the popup at the panel's position moved down by half its collider height,
			// which is its lower edge when the collider is centred on the panel.
			gameObject.GetComponent<IconFollowTarget>().TargetPosition = facilityPanel.gameObject.transform.position + Vector3.down*facilityPanel.gameObject.GetComponent<PolygonCollider2D>().bounds.size.y*0.5f;

			EnableAllButton(true);

			// Level 0 shows the name alone; higher levels append the localized level text.
			if (levelSave > 0)
					refFacilityNameLabel.text = nameSave + " " + Localize.Text.Get("lv_num", levelSave);
			else
					refFacilityNameLabel.text = nameSave;
			
			ChangeState(State.In);
		}

		private void OpenAfterClosed()
		{
			isOpenAfterClose = true;
			Close(false);
		}

		public void Close()
		{
			Close(true);
		}

		public void ForceClose()
		{
			Close(true, true);
		}

		private void Close(bool setPanelNull, bool isForce = false)
		{
			// A forced close clears the block and treats the buttons as shown, so the Out tween
			// runs whatever state the popup is in.
			if (isForce)
			{
				isBlockOperation = false;
				ButtonStatus = ButtonTweenType.In;
			}

			//チュートリアルで操作を封じているときは早期リターン
			//※【？マーク表示中を除く】
			if (isBlockOperation)
				return;

			if (selectedFacilityPanel != null)
			{
				selectedFacilityPanel.PlayUnselectAnimation();
				selectedFacilityPanel = null;
			}

			if(setPanelNull)
				facilityPanel = null;

			if (!isForce)
			{
				// Unforced closes only start the Out tween when the buttons are fully shown and
				// idle; otherwise only the unselect above happens.
				if (ButtonStatus == ButtonTweenType.Out || currentState != State.Wait)
					return;
			}
			
			ChangeState(State.Out);
		}

		public void Init(OverlayEffectController overlayController, CityController cityController, System.Action onSubDialogClosed)
		{
			this.overlayController = overlayController;
			this.cityController = cityController;
			OnSubDialogClosed += onSubDialogClosed;

			stateList = new List<State<FacilityPopupButtons>>();
			stateList.Add(new StateIn());
			stateList.Add(new StateWait());
			stateList.Add(new StateOut());

			stateMachine = new StateMachine<FacilityPopupButtons>(this);

			// Out plus Wait is the idle hidden state, which lets the first Open go straight to the
			// In tween.
			ButtonStatus = ButtonTweenType.Out;

			ChangeState(State.Wait);
		}

		private void ChangeState(State state)
		{
			if (stateMachine == null) return;

			// The cast relies on the State values matching positions in stateList.
			stateMachine.ChangeState(stateList[(int)state]);
			currentState = (State)state;
		}

		private void SetButtonTween(ButtonTweenType tweenType)
		{
			Vector3[] initialSize = new Vector3[tweenObj.Count];
			Vector3[] targetSize = new Vector3[tweenObj.Count];
			// Default timing. A close before a reopen runs at 20% (0.05 s per element, 0.012 s
			// stagger) and the reopen at 80% (0.2 s, 0.048 s).
			float animTime = 0.25f;
			float delayTime = 0.06f;

			if (isOpenAfterClose)
			{
				if (tweenType == ButtonTweenType.Out) //closing
				{
					animTime *= 0.2f;
					delayTime *= 0.2f;
				}
				else //opening
				{
					animTime *= 0.8f;
					delayTime *= 0.8f;
				}
			}

			// In goes from the hidden to the shown scale; Out goes the reverse way.
			for (int i = 0; i < tweenObj.Count; i++)
			{
				initialSize[i] = (tweenType == ButtonTweenType.In) ? tweenObjInitialSize[i] : tweenObjTargetSize[i];
				targetSize[i] = (tweenType == ButtonTweenType.Out) ? tweenObjInitialSize[i] : tweenObjTargetSize[i];
			}

			for (int i = 0; i < tweenObj.Count; i++)
			{
				var tweenScale = TweenScale.Begin(tweenObj[i], animTime, initialSize[i]);
				tweenScale.from = initialSize[i];
				tweenScale.to = targetSize[i];
				tweenScale.method = UITweener.Method.EaseInOut;
				// Staggered start: with a label and three buttons at default timing, the last
				// element starts 0.18 s after the first.
				tweenScale.delay = i * delayTime;

				var tweenAlpha = TweenAlpha.Begin(tweenObj[i], animTime, (tweenType == ButtonTweenType.In) ? 0 : 1);
				tweenAlpha.from = (tweenType == ButtonTweenType.In) ? 0 : 1;
				tweenAlpha.to = (tweenType == ButtonTweenType.In) ? 1 : 0;
				tweenAlpha.method = UITweener.Method.EaseInOut;
				tweenAlpha.delay = i * delayTime;

				// Every element has the same duration and the last has the largest delay, so its
				// alpha tween ends last and it alone carries the finish callback.
				if (i == tweenObj.Count - 1)
					SetCallBackOnTweenFinished(tweenAlpha, tweenType);
			}

			isBlockOperation = true;
		}

		private void OnButtonClick()
		{
			// The forced close runs the Out tween even mid-tween; setting the block again keeps
			// input off until the finish callback reaches Wait.
			ForceClose();
			isBlockOperation = true;
		}

		private void TweenObjectSetting()
		{
			//清算
			for (int i = 1; i < tweenObj.Count; i++)
			{
				Destroy(tweenObj[i]);
			}
			tweenObj.Clear();
			tweenObjInitialSize.Clear();
			tweenObjTargetSize.Clear();
			tweenObj.Add(refFacilityNameLabel.gameObject);
			refFacilityNameLabel.gameObject.transform.localPosition = new Vector3(0, -15);
			tweenObjInitialSize.Add(new Vector3(0, 0));
			tweenObjTargetSize.Add(new Vector3(1, 1));

			List<GameObject> spawnButtons = new List<GameObject>();
			
			//ボタンの数によって処理を振り分け
			//確認
			if (facilityPanel.IsUpgrading() == false)
			{
				//詳細
				spawnButtons.Add(SpawnButton(ButtonType.Detail));

				//武将を配属
				if (CityModel.IsCastle(facilityPanelInfo.FacilityID) == false && facilityPanel.IsBuilt() == true &&
				    cityController.IsInTutorial() == false)
					spawnButtons.Add(SpawnButton(ButtonType.Store));

				//強化
				spawnButtons.Add(SpawnButton(ButtonType.LevelUp));
			}
			else //建設中or強化中
			{
				//詳細
				if(facilityPanelInfo.FacilityLevel > 0)
					spawnButtons.Add(SpawnButton(ButtonType.Detail));

				//キャンセル
				spawnButtons.Add(SpawnButton(ButtonType.Cancel));
				//すぐに完了
				spawnButtons.Add(SpawnButton(ButtonType.CompleteRightNow));
			}

			// Each button closes the popup on click and passes sub-dialog closing on to the
			// handlers given to Init.
			foreach (var btn in spawnButtons)
			{
				var btnScript = btn.GetComponent<FacilityPopupButtonBase>();
				btnScript.OnButtonClickAction = OnButtonClick;
				btnScript.OnSubDialogClosed += OnSubDialogClosed; 
			}

			//設置
			bool isEven = spawnButtons.Count % 2 == 0;
			// Width of the first button's sprite; buttons are spaced by that width plus 20. Every
			// branch above spawns at least two buttons, so index 0 exists.
			int spriteWidthHalf = spawnButtons[0].GetComponent<UISprite>().width;
			int tempPosDivX = 0;
			int halfSpriteNum = spawnButtons.Count / 2;

			// Centres the row on x 0. With width 100, three buttons start at -120 and sit at -120,
			// 0 and 120; two buttons start at -60 and sit at -60 and 60.
			if (isEven)
			{
				//偶数
				tempPosDivX -= (spriteWidthHalf + 20) / 2 + (halfSpriteNum - 1) * (spriteWidthHalf + 20);
			}
			else
			{
				//奇数
				tempPosDivX -= halfSpriteNum * (spriteWidthHalf + 20);
			}



			List<Vector3> tempSizeList = new List<Vector3>();
			List<Vector3> targetSizeList = new List<Vector3>();

			for (int i = 0; i < spawnButtons.Count; i++)
			{
				// End buttons sit 30 higher (y -85 instead of -115), bending the row into an arc.
				float ajustDesitance = (i == 0 || i == spawnButtons.Count - 1) ? 30 : 0; //最初と最後のボタン位置調整
				spawnButtons[i].transform.localPosition = new Vector3(tempPosDivX + i * (spriteWidthHalf + 20), -115 + ajustDesitance);
				tempSizeList.Add(new Vector3(0,0));
				targetSizeList.Add(new Vector3(1,1));
			}


			tweenObj.AddRange(spawnButtons);
			tweenObjInitialSize.AddRange(tempSizeList);
			tweenObjTargetSize.AddRange(targetSizeList);

			var root = NGUITools.FindInParents<UIRoot>(this.transform);
			float defaultViewPortRectWidth = this.cityController.UIRootCamera.rect.width;
			// Pixels of screen width outside the UI camera's viewport, e.g. a viewport width of
			// 0.9 on a 1000 px screen leaves 100.
			int cutWidth = Mathf.RoundToInt(Screen.width - Screen.width * defaultViewPortRectWidth);

			// UI height in units is the root's active height times the UI camera's orthographic
			// size; the width follows the aspect ratio of the visible part of the screen.
			int uiBaseHeight = (int)(root.activeHeight * (NGUITools.FindCameraForLayer(gameObject.layer).GetComponent<Camera>()).orthographicSize);
			int uiBaseWidth = (int)((float)(Screen.width - cutWidth) * uiBaseHeight / Screen.height);

			// Clamp area for IconFollowTarget. Horizontally it is the centred span of UI width
			// left over after the button row, e.g. 796 wide from -398 to 398 for a 1136 width and
			// three 100-wide buttons. Vertically it runs from uiBaseHeight/2 - (uiBaseHeight - 150
			// - width/2) up to uiBaseHeight/2.
			int rangeMinX = uiBaseWidth - (spriteWidthHalf * spawnButtons.Count + 20 * (spawnButtons.Count - 1));
			int rangeMinY = -(rangeMinX / 2);
			int rangeMaxX = uiBaseHeight - (150 + spriteWidthHalf / 2);
			int rangeMaxY = uiBaseHeight / 2 - rangeMaxX;
			IconFollowTarget iconFollowTarget = gameObject.GetComponent<IconFollowTarget>();
			iconFollowTarget.Range = new Rect(rangeMinY, rangeMaxY, rangeMinX, rangeMaxX);
			// With scaling off, the buttons keep a fixed size whatever the camera zoom.
			iconFollowTarget.ScaleEnabled = false;
		}

		private GameObject SpawnButton(ButtonType type)
		{
			// The prefab is chosen by (int)type, so prefabButtons must follow the ButtonType order
			// Detail, LevelUp, Cancel, CompleteRightNow, Store.
			GameObject btn = CityUITools.SpawnPrefab(prefabButtons[(int)type], Vector3.zero, gameObject.transform);
			if (type == ButtonType.LevelUp)
			{
				// Registers the LevelUp button with the tutorial's touch mask.
				Singleton<TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.CityCastlePoppupLevelUpSelection, btn);
			}
			var btnScript = btn.GetComponent<FacilityPopupButtonBase>();
			btnScript.Init(facilityMasterData, facilityLevelMasterData, facilityPanelInfo, facilityPanel, overlayController, cityController);

			// Spawned invisible and inactive; StateIn.Enter activates them after their tweens have
			// been set to start from alpha 0.
			btn.GetComponent<UIWidget>().alpha = 0f;
			btn.SetActive(false);

			return btn;
		}

		private void SetCallBackOnTweenFinished(UITweener tweener, ButtonTweenType tweenType)
		{
			// Marked one-shot so it fires only once. It ends a tween by recording its direction,
			// then either reopens for a pending Open or returns to Wait.
			EventDelegate callBackFunc = new EventDelegate(() =>
			{
				ButtonStatus = tweenType;

				if (isOpenAfterClose && tweenType == ButtonTweenType.Out) //closingアニメの完了後に自動的にOpenする場合
				{
					// Open enters In directly, so the Wait state and its unblock are skipped
					// between the close and the reopen.
					Open();
					isOpenAfterClose = false;
				}
				else
				{
					ChangeState(State.Wait);
				}
			});
			callBackFunc.oneShot = true;
			tweener.SetOnFinished(callBackFunc);
		}

		void EnableAllButton(bool isEnable)
		{
			// Starts at 1 because index 0 is the name label, which has no button script.
			for (int i = 1; i < tweenObj.Count; i++)
			{
				tweenObj[i].GetComponent<FacilityPopupButtonBase>().EnableButton(isEnable);
			}
		}
		
		void SetActiveAllButton(bool isActive)
		{
			for (int i = 1; i < tweenObj.Count; i++)
			{
				tweenObj[i].SetActive(isActive);
			}
		}

		void Update()
		{
			// Does nothing until Init has created the machine.
			if (stateMachine != null)
				stateMachine.Update();
		}

		class StateIn : State<FacilityPopupButtons>
		{
			public override void Enter(FacilityPopupButtons owner)
			{
				// Rebuilds the buttons for the current facility before starting their tweens, then
				// shows them.
				owner.TweenObjectSetting();
				owner.SetButtonTween(ButtonTweenType.In);
				owner.SetActiveAllButton(true);
				owner.refFacilityNameLabel.gameObject.SetActive(true);
			}
			
			public override void Execute(FacilityPopupButtons owner)
			{
			}
			
			public override void Exit(FacilityPopupButtons owner)
			{
			}
			
		}
		
		class StateWait : State<FacilityPopupButtons>
		{
			public override void Enter(FacilityPopupButtons owner)
			{
				// Reached after Init and whenever a tween finishes; it lets Open and Close act
				// again.
				owner.isBlockOperation = false;
			}
			
			public override void Execute(FacilityPopupButtons owner)
			{
			}
			
			public override void Exit(FacilityPopupButtons owner)
			{
			}
			
		}
		
		class StateOut : State<FacilityPopupButtons>
		{
			
			public override void Enter(FacilityPopupButtons owner)
			{
				owner.SetButtonTween(ButtonTweenType.Out);
				// Buttons stop responding as soon as the close starts.
				owner.EnableAllButton(false);
			}
			
			public override void Execute(FacilityPopupButtons owner)
			{
			}
			
			public override void Exit(FacilityPopupButtons owner)
			{
				// The label stays visible through the close tween and is hidden on leaving Out.
				owner.refFacilityNameLabel.gameObject.SetActive(false);
			}
			
		}

	}


}
