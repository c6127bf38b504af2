/*
 * Creates the cut scene player and its skip button, and plays advent calendar cut scenes looked up
 * by ID. Initialize must run before Play, because it instantiates the cut scene prefab from
 * Resources and adds the skip button under skipOffsetObject. During playback the skip button is
 * shown and takes the back key. When the cut scene ends, both objects are hidden, the back-key
 * registrations are removed and the caller's callback runs. The cut scene object is destroyed
 * together with this component.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.AdventCalendar;
using Landetix.Model.CutScene;
using Landetix.Dao.MasterData;
using System;

namespace Landetix.GameComponent.AdventCalendar.CutScene
{
	using Landetix.GameComponent.CutScene.Controller;
	using TeldaRel.Scene;

	public class AdventCalendarCutSceneController : GameBehaviour, IBackKeyAcceptable
	{
		[SerializeField] private GameObject skipOffsetObject;

		private Landetix.GameComponent.CutScene.Controller.CutSceneController cutSceneController;
		private SkipCutSceneButtonController skipCutSceneButtonController;

		public void Initialize(IResourceCache resourceCache)
		{
			// Registers this component for back-key handling. The registration is removed after
			// playback ends or in OnDestroy.
			HistoryManager.PushBackableElem(this);
			GameObject prefab = Resources.Load<GameObject>("Prefabs/CutScene/CutScene");
			GameObject cutSceneObject = (GameObject)Instantiate(prefab); 
			CutSceneController cutSceneController = cutSceneObject.GetComponent<CutSceneController>();
			// The cut scene is rendered on the "2DUI" layer.
			cutSceneController.Initialize(LayerMask.NameToLayer("2DUI"));
			UICamera uiCamera = ((Component)cutSceneController).gameObject.GetComponentInChildren<UICamera>();

			this.cutSceneController = cutSceneController;

			if(cutSceneObject != null)
			{
				//スキップボタンをロード
				GameObject skipButtonPrefab = Resources.Load<GameObject>("Prefabs/CutScene/AdventCalendar/SkipCutSceneButton");
				GameObject skipButtonObj = NGUITools.AddChild(skipOffsetObject,skipButtonPrefab);
				skipCutSceneButtonController = skipButtonObj.GetComponent<SkipCutSceneButtonController>();
				skipCutSceneButtonController.gameObject.SetActive(true);
				// The button is activated while its Initialize runs, then hidden until Play shows
				// it.
				skipCutSceneButtonController.Initialize(cutSceneController);
				skipCutSceneButtonController.gameObject.SetActive(false);
			}
		}

		public void Play(uint cutSceneID, Action callback)
		{
			// Both objects are hidden before the new cut scene is built, so nothing from an
			// earlier playback shows in the meantime.
			cutSceneController.gameObject.SetActive(false);
			skipCutSceneButtonController.gameObject.SetActive(false);
			// カットシーンオブジェクトを生成
			CutSceneBuilder<AdventCutSceneShotMaster, Landetix.Model.AdventCalendar.CutScene> builder = new CutSceneBuilder<AdventCutSceneShotMaster, Landetix.Model.AdventCalendar.CutScene>();
			ICutScene cutScene = builder.BuildCutSceneByCutSceneID(cutSceneID);
			// カットシーン再生
			PlayCutScene(cutScene, callback);
		}

		private void PlayCutScene(ICutScene cutScene, Action callback)
		{
			//カットシーン再生
			cutSceneController.gameObject.SetActive(true);
			// Alpha is reset to 1 because a skip fades the cut scene object to 0 with TweenAlpha.
			cutSceneController.GetComponent<UIRect>().alpha = 1.0f;

			skipCutSceneButtonController.gameObject.SetActive(true);
			// Setting AcceptBackKey to true pushes the button onto HistoryManager. Reset allows
			// one skip again.
			skipCutSceneButtonController.AcceptBackKey = true;
			skipCutSceneButtonController.Reset();

			
			cutSceneController.PlayCutScene(cutScene, () =>
			{
				// カットシーン再生後処理
				// オブジェクトの破棄
				cutSceneController.gameObject.SetActive(false);
				skipCutSceneButtonController.gameObject.SetActive(false);
				skipCutSceneButtonController.AcceptBackKey = false;
				// The completion callback runs after the objects are hidden and the registrations
				// are removed.
				HistoryManager.RemoveBackableElem(this);
				// 特殊処理
				// 開封演出コールバック
				if(callback != null)
				{
					callback();
				}
			});
		}

		public void Back()
		{
			
		}

		private void OnDestroy()
		{
			HistoryManager.RemoveBackableElem(this);
			if(cutSceneController == null)
			{
				return;
			}
			// The cut scene object was instantiated without a parent, so it is not destroyed with
			// this object unless it is destroyed here.
			Destroy(cutSceneController.gameObject);
		}
	}
}
