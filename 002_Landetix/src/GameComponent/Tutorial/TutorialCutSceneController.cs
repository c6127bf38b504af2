/*
 * Plays tutorial cut scenes in their own prefab instance while other input is held off. Initialize
 * pushes this object onto the back-key history and instantiates the cut-scene prefab one camera
 * depth higher, on the Tutorial layer. It guards both NGUI and the touch manager under this
 * class's keys, and marks the cut scene's own UICamera as not guardable. Play builds a cut scene
 * from its ID and runs it. When it finishes, the guards are released, and if a callback was given,
 * the history entry is removed before the callback runs. OnDestroy releases any guards still held
 * and destroys the cut-scene instance.
 */
using UnityEngine;
using System;
using Landetix.Dao.MasterData;
using Landetix.Model.CutScene;
using Landetix.Model.Tutorial;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Tutorial
{
	public class TutorialCutSceneController : GameBehaviour,TeldaRel.Scene.IBackKeyAcceptable
	{
		private Landetix.GameComponent.CutScene.Controller.CutSceneController cutSceneController;
		private int TutorialCameraDepthAddition = 1;
		private string touchManagerGuardKey = "TutorialCutSceneController.TouchManagerGuardKey";
		private string nguiGuardKey= "TutorialCutSceneController.NGUIGuardKey";
		/// <summary>
		/// Records whether the guards are held, so OnDestroy releases them only when completion has
		/// not already done so.
		/// </summary>
		private bool isTouchGuarded;
		
		void Start()
		{
		}
		
		void Update()
		{
		}
		
		public void Initialize(global::Landetix.Library.Resource.IResourceCache resourceCache)
		{
			TeldaRel.Scene.HistoryManager.PushBackableElem(this);
			var cutSceneInstance = Resources.Load<GameObject>("Prefabs/CutScene/CutScene");
			var newCutScene = GameObject.Instantiate(cutSceneInstance) as GameObject;
			// A default depth of 5 becomes 6, so this camera renders after cameras at depth 5.
			newCutScene.GetComponentInChildren<Camera>().depth = newCutScene.GetComponentInChildren<Camera>().depth + TutorialCameraDepthAddition;
			newCutScene.transform.parent=transform;
			
			var cutSceneController = newCutScene.GetComponent<Landetix.GameComponent.CutScene.Controller.CutSceneController>();
			cutSceneController.Initialize(LayerMask.NameToLayer("Tutorial"));
			
			var uiCamera = cutSceneController.gameObject.GetComponentInChildren<UICamera>();
			uiCamera.IsGuardable = false;
			
			TurnOffNGUITouch();
			TurnOffTouchManager();
			isTouchGuarded = true;
			
			this.cutSceneController = cutSceneController;
		}
		
		public void Play(uint cutSceneID, Action callback)
		{
			// The controller stays hidden while the cut scene is built; PlayCutScene shows it
			// again.
			cutSceneController.gameObject.SetActive(false);
			var builder = new global::Landetix.Model.CutScene.CutSceneBuilder<TutorialCutSceneShotMaster,Landetix.Model.Tutorial.CutScene>();
			var cutScene = builder.BuildCutSceneByCutSceneID(cutSceneID);
			PlayCutScene(cutScene, callback);
		}
		
		private void PlayCutScene(ICutScene cutScene, Action callback)
		{
			cutSceneController.gameObject.SetActive(true);
			cutSceneController.PlayCutScene(cutScene, () =>
			{
				cutSceneController.gameObject.SetActive(false);
			
				TurnOnTouchManager();
				TurnOnNGUITouch();
				isTouchGuarded = false;
				
				// Without a callback, this object stays in the back-key history until OnDestroy
				// removes it.
				if (callback != null)
				{
					TeldaRel.Scene.HistoryManager.RemoveBackableElem(this);
					callback();
				}
			});
		}
		
		private void OnDestroy()
		{
			if (isTouchGuarded)
			{
				TurnOnTouchManager();
				TurnOnNGUITouch();
				isTouchGuarded = false;
			}
			// Removing an entry that is no longer on the back-key stack does nothing.
			TeldaRel.Scene.HistoryManager.RemoveBackableElem(this);
			if (cutSceneController == null)
			{
				return;
			}
			Destroy(cutSceneController.gameObject);
		}
		
		private void TurnOffNGUITouch()
		{
			TouchGuardManager.GuardNGUI(nguiGuardKey);
		}
		
		private void TurnOnNGUITouch()
		{
			TouchGuardManager.UnguardNGUI(nguiGuardKey);
		}
		
		private void TurnOffTouchManager()
		{
			TouchGuardManager.GuardTouchManager(touchManagerGuardKey);
		}
		
		private void TurnOnTouchManager()
		{
			TouchGuardManager.UnguardTouchManager(this.touchManagerGuardKey);
		}
		
		public void Back()
		{
			// The back key only cancels the current alert dialog, if there is one, and otherwise
			// does nothing.
			var dialog = Landetix.GameComponent.Common.UI.AlertDialogManager.Instance.CurrentDialog;
			if(dialog != null)
			{
				dialog.Cancel();
			}
			else
			{
				return;	
			}
		}
	}
}
