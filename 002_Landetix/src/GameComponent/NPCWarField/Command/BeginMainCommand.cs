/*
 * Plays the intro of the war field scene in order. The steps are optional BGM, fade-in, a title
 * effect or an area-count dialog, then the camera zoom running together with the area appearance,
 * then the unit appearance. A temporary camera animation object is created first and destroyed at
 * the end. A value stored under the NPCWarField.BattleResult key marks a return from battle. When
 * that value is present, both the area-count dialog and the unit appearance are skipped.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.Model.NPCWarField;
using Landetix.SceneRoot;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Command
{
	public class BeginMainCommand : CommandBase
	{
		public override IEnumerator Execute()
		{
			NPCWarFieldRoot warFieldRoot = WarFieldController.GetComponent<NPCWarFieldRoot>();
			// A null result means the scene was not entered from a battle; it also decides whether
			// BGM plays.
			object battleResultObject = HeapManager.Get("NPCWarField.BattleResult");
			bool shouldPlayBgm = warFieldRoot.ShouldPlayBgm(WarField, battleResultObject);
	
			if (shouldPlayBgm)
			{
				bool waitingBgm = true;
				warFieldRoot.PlayBgm("NPCWarFieldBGM", "MapBGM", () => waitingBgm = false);
				while (waitingBgm)
				{
					yield return null;
				}
			}

			// カメラアニメーション用のControllerを作成	
			GameObject cameraAnimatorPrefab = Resources.Load<GameObject>("Prefabs/NPCWarField/IntroductionCameraAnimation");
			GameObject cameraAnimator = Instantiate(cameraAnimatorPrefab) as GameObject;
			cameraAnimator.transform.parent = WarFieldController.transform;
			IntroductionCameraAnimationController cameraAnimationController = cameraAnimator.GetComponent<IntroductionCameraAnimationController>();
			// Two cameras are zoomed, the main camera and the child TerrainCamera, from
			// InitialCameraSize to CameraSize. PrepareZoom is called before the fade-in starts.
			List<Camera> cameras = new List<Camera>() { Camera.main, WarFieldController.transform.FindChild("TerrainCamera").GetComponent<Camera>()};	
			cameraAnimationController.Initialize(cameras, WarFieldController.InitialCameraSize, WarFieldController.CameraSize);
			cameraAnimationController.PrepareZoom();

			bool fading = true;
			SceneFadeController sceneFadeContoller = WarFieldController.GetComponentInChildren<SceneFadeController>();
			// A fade-in runs only when a fade controller exists and is not already faded in. The
			// command waits 0.2 s and then the rest of the fade; otherwise the fading flag is
			// cleared at once.
			if (sceneFadeContoller != null && !sceneFadeContoller.IsFadeInState)
			{
				WarFieldController.StartCoroutine(sceneFadeContoller.FadeIn(()=>fading = false));
				yield return new WaitForSeconds(0.2f);
			}
			else
			{
				fading = false;
			}
			while(fading){
				yield return null;
			}

		
			GameObject effectGameObject = null;
			// The title effect on the first visit takes precedence over the area-count dialog.
			if (WarFieldController.IsFirstTime)
			{
				GameObject startEffectPrefab = Resources.Load<GameObject>("Prefabs/NPCWarField/NPCTitleEffect");
				effectGameObject = NGUITools.AddChild(WarFieldController.UIRootController.gameObject, startEffectPrefab);
				effectGameObject.GetComponent<NPCTitleEffectController>().Initialize(WarFieldController);
			}else if(battleResultObject == null && !WarFieldController.FromDeckOrganize)
			{
				//バトル後からこのコマンドが呼ばれたわけじゃない場合はダイアログが出現する処理とする。
				UserNPCWarFieldBuilder userNPCWarFieldBuilder = new UserNPCWarFieldBuilder();
				UserNPCWarFieldModel userNPCWarFieldModel = userNPCWarFieldBuilder.BuildByScenarioID(WarField.Scenario.ID,WarField.ID);

				GameObject startEffectPrefab = Resources.Load<GameObject>("Prefabs/NPCWarField/NPCAreaCountDialog");
				effectGameObject = NGUITools.AddChild(WarFieldController.UIRootController.gameObject, startEffectPrefab);
				
				NPCAreaCountDialog _npcAreaCountDialog = effectGameObject.GetComponent<NPCAreaCountDialog>();
				_npcAreaCountDialog.Initialize((uint) userNPCWarFieldModel.userNPCWarFieldDataEntry.TotalClearArea);
				
				//終わるまで下の処理で横ワイプとフェードアウト処理を待つ。
				_npcAreaCountDialog.StartShowAnimation();
			}
			
			// Unity's overloaded null check becomes true once the object is destroyed, so this
			// waits until the effect or dialog destroys itself.
			while (effectGameObject != null)
			{
				yield return null;
			}
			
			bool playingStartCloud = false;
			
			// カメラのズーム開始
			bool zooming = true;
			// The zoom runs concurrently; area appearance starts 0.5 s after the zoom begins.
			cameraAnimationController.Zoom(()=>zooming = false);	
			
			yield return new WaitForSeconds(0.5f);
			
			// マップ描画開始
			bool appearingAreas = true;
			WarFieldController.StartCoroutine(WarFieldController.AppearAreasQuickly(() => appearingAreas = false));

			while(appearingAreas || fading){
				yield return null;
			}
			
		
			// ユニット表示
			bool appearingUnits = false;			
			//戦闘開始じゃない場合はユニット表示
			if(battleResultObject == null){
				appearingUnits = true;
				// Units are shown only when not returning from a battle; otherwise appearingUnits
				// stays false.
				WarFieldController.StartCoroutine(WarFieldController.AppearUnits(0,() => appearingUnits = false,true));	
			}

			// The camera animator is destroyed only after both the units and the zoom have
			// reported completion.
			while(appearingUnits || zooming || playingStartCloud){
				yield return null;
			}
		
			MonoBehaviour.Destroy(cameraAnimator);			
			

		}
	}
}
