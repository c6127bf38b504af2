/*
 * Runs the rank-match advance screen, which owns the recovery item panel, the recovery buttons and
 * a background mask over a 3D torch view texture. Initialize wires both panels to the battle-power
 * model and builds the 3D view, and Setup prepares them while hidden and sets IsSetupDone. Show
 * and Hide play all animations in parallel and wait for them under a touch guard. The screen also
 * opens the deck selection overlay and handles the back key by leaving to the city.
 */
using System;
using System.Collections;
using TeldaRel.Localize;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Deck;
using Landetix.Model.RankMatch;
using UnityEngine;
using Landetix.Model.SceneParameter;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcUIAdvanceController : RmcResourceUIBase, IBackKeyAcceptable
	{
		[SerializeField]
		private RmcAdvanceRecoverItemController recoverItemCtrl = null;
		
		[SerializeField]
		private RmcRecoverBattlePowerButtonsController recoverButtonsCtrl = null;
		
		[SerializeField]
		private Animation bgMaskAnim = null;
		
		[SerializeField]
		private UITexture bg3DTexture = null;
		
		
		private GameObject cachedGO;
		
		private static Action hss;
		
		public static bool IsSetupDone { get; set; }
		
		public RmcRecoverBattlePowerButtonsController RecoverButtonsCtrl {
			get { return recoverButtonsCtrl; }
		}
		
		public void Initialize(RmcBattlePowerModel battlePowerModel)
		{
			InitializeAnchors();
			
			IsSetupDone = false;
			
			recoverItemCtrl.Initialize(battlePowerModel);
			recoverButtonsCtrl.Initialize(battlePowerModel);
			
			// The 3D view is built from the global cache's model, not from the argument.
			Rmc3DFacade.TorchView3D_CreateInstance(RmcGlobalDataCache.Instance.BattlePowerModel);
			Rmc3DFacade.SetWeatherOfTorchViewImmediately(RmcSessionAPI.FeverState);
			
			cachedGO = gameObject;
			cachedGO.SetActive(false);
			
			// The texture is read after the 3D instance exists, so it comes from that instance.
			bg3DTexture.mainTexture = Rmc3DFacade.TorchView3D_GetTexture();
		}
		
		public void Setup()
		{
			// The object is active only while child setup runs and the first frame of TorchBGIn is
			// sampled, then hidden until Show.
			cachedGO.SetActive(true);
			
			recoverItemCtrl.Setup();
			recoverButtonsCtrl.Setup();
			
			ResetAnimation();
			
			cachedGO.SetActive(false);
			
			IsSetupDone = true;
		}
		
		
		public void Show(Action onFinish = null)
		{
			cachedGO.SetActive(true);
			
			StartCoroutine(ShowRoutine(onFinish));
		}
		
		private IEnumerator ShowRoutine(Action onFinish)
		{
			TouchGuardManager.Guard("RmcUIAdvanceController.Show");
			HistoryManager.PushBackableElem(this);
			
			UpdateDisplay();
			
			// Each started animation adds one and its callback removes one; the loop resumes only
			// after all three have finished.
			int waitCount = 0;
			
			++waitCount;
			recoverButtonsCtrl.Show(() => {
				--waitCount;
			});
			
			++waitCount;
			recoverItemCtrl.Show(() => {
				--waitCount;
			});
			
			++waitCount;
			StartCoroutine(bgMaskAnim.PlayWithCallback("TorchBGIn", () => {
				--waitCount;
			}));
			
			while (waitCount > 0) {
				yield return null;
			}
			
			// onFinish runs before the touch guard is lifted, so input stays blocked while it
			// runs.
			if (onFinish != null) {
				onFinish();
			}
			
			TouchGuardManager.Unguard("RmcUIAdvanceController.Show");
		}
		
		
		public void Hide(Action onFinish = null)
		{
			StartCoroutine(HideRoutine(onFinish));
		}
		
		private IEnumerator HideRoutine(Action onFinish)
		{
			TouchGuardManager.Guard("RmcUIAdvanceController.Hide");
			
			int waitCount = 0;
			
			++waitCount;
			StartCoroutine(bgMaskAnim.PlayWithCallback("TorchBGOut", () => {
				--waitCount;
			}));
			
			++waitCount;
			recoverItemCtrl.Hide(() => {
				--waitCount;
			});
			
			// HideAll is not counted, so its animations may still be running when onFinish is
			// called.
			recoverButtonsCtrl.HideAll();
			
			while (waitCount > 0) {
				yield return null;
			}
			
			if (onFinish != null) {
				onFinish();
			}
			
			// The object is deactivated after onFinish and after both counted animations end.
			cachedGO.SetActive(false);
			
			HistoryManager.RemoveBackableElem(this);
			TouchGuardManager.Unguard("RmcUIAdvanceController.Hide");
		}
		
		
		public void OnClickDeckChange()
		{
			StartCoroutine(DeckChangeIter());
		}
		
		private IEnumerator DeckChangeIter()
		{
			TouchGuardManager.Guard("RmcUIAdvanceController.DeckChangeIter");
			
			HudManager.HideFooter(null, false);
			// Waits 0.32 s after hiding the footer before building the overlay.
			yield return new WaitForSeconds(0.32f);
			
			UIRoot uiRoot = GetComponentInParent<UIRoot>();
			GameObject prefab =
				Resources.Load("Prefabs/RankMatch/DeckSelection/DeckSelectionRoot") as GameObject;
			// The overlay is added under the parent UIRoot and brought to the front; on close, it
			// restores the RankMatch footer and destroys the overlay object.
			GameObject go = NGUITools.AddChild(uiRoot.gameObject, prefab);
			go.ToForefront();
			
			RmcDeckSelectionController deckSelectionController
				= go.GetComponent<RmcDeckSelectionController>();
			deckSelectionController.ChangeCurrentDeckID += deck =>
			{
				UserModel userModel = ModelFacade.Get<UserModel>();
				userModel.SetCurrentDeckInfo(deck, 255);
			};
			deckSelectionController.OnClosed += () =>
			{
				HudManager.ShowFooter(HudMode.RankMatch, false);
				Destroy(deckSelectionController.gameObject);
			};
			deckSelectionController.TapDeckOrganizeButton = OnTransitToDeckOrganize;
			
			var deckMap = new UserDeckModelBuilder().BuildNormal();
			yield return StartCoroutine(deckSelectionController.InitializeRoutine(
				deckMap));
			
			bool hasShownDeckSelectionView = false;
			deckSelectionController.Show(() => {
				hasShownDeckSelectionView = true;
			});
			// The guard stays in place until the overlay reports that it has finished showing.
			while (!hasShownDeckSelectionView) {
				yield return null;
			}
			
			TouchGuardManager.Unguard("RmcUIAdvanceController.DeckChangeIter");
		}
		
		private void OnTransitToDeckOrganize()
		{
			// Returning from deck organize loads the RankMatch scene again.
			Action backCallback = () =>
			{
				SceneSwitcher.SwitchScene(Scenes.RankMatch);
			};
			
			var sp = new DeckOrganizeSceneParameter(
				DeckOrganizeSceneParameter.InnerSceneType.Select,
				null, null, null, null, null, false,
				backCallback);
			
			SceneSwitcher.SwitchScene(Scenes.DeckOrganize, sp);
		}
		
		public void HideButtonsAndDisableTick()
		{
			recoverButtonsCtrl.HideButtonsAndDisableTick();
		}
		
		private void ResetAnimation()
		{
			bgMaskAnim.SampleBegin("TorchBGIn");
		}
		
		public void UpdateDisplay()
		{
			recoverItemCtrl.UpdateDisplay();
		}
		
		
		public void Back()
		{
			// Leaves the history first, then uses the footer's city button to leave the screen.
			HistoryManager.RemoveBackableElem(this);
			HudManager.Footer.OnClickGoToCityButton();
		}
	}
}
