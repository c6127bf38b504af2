/*
 * Builds the war field result popup. It adds the popup prefab under the scene's UIRoot, anchors it
 * to its parent, and waits until the result controller reports it is ready before calling
 * ShowResult. Initialize stores the prefab and loads every sound bank in seList; it must run
 * before Process, since ProcessRoutine instantiates that prefab. onCompleteFinalizeWarField is
 * passed to the controller, while onCompleteInitialize is called here after the result is shown.
 */
using Landetix.GameComponent.ChallengeWarField.Controller.Result;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Scene
{
	/// <summary>
	/// 合戦場リザルト初期化クラス
	/// </summary>
	public class ChallengeWarFieldResultInitializer : GameBehaviour
	{
		#region フィールド
		private GameObject resultPrefab;
		/// <summary>
		/// Bank names are loaded and unloaded by name, one call per entry.
		/// </summary>
		private IList<string> seList = new List<string>() { "CityUISE", "WarFieldResultWinBGM", "WarFieldResultLoseBGM" , "CommonEffortSE" , "CharacterReinforceSE"};
		#endregion

		/// <summary>
		/// リザルトのプレハブをセットする
		/// </summary>
		/// <param name="resultPrefab">リザルトポップアップのプレハブ</param>
		public void Initialize(GameObject resultPrefab)
		{
			this.resultPrefab = resultPrefab;
			LoadSE();
		}

		/// <summary>
		/// 処理を実行
		/// </summary>
		/// <param name="onCompleteInitialize">初期化完了時のコールバック</param>
		/// <param name="onCompleteFinalizeWarField">結果表示完了時のコールバック</param> 
		public void Process(System.Action onCompleteInitialize, System.Action onCompleteFinalizeWarField)
		{
			StartCoroutine(ProcessRoutine(onCompleteInitialize, onCompleteFinalizeWarField));
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="onCompleteInitialize">初期化完了時のコールバック</param>
		/// <param name="onCompleteFinalizeWarField">結果表示完了時のコールバック</param> 
		private IEnumerator ProcessRoutine(System.Action onCompleteInitialize, System.Action onCompleteFinalizeWarField)
		{
			var resultPanel = NGUITools.AddChild(GetComponentInChildren<UIRoot>().gameObject, resultPrefab);
			
			var rect = resultPanel.GetComponent<UIRect>();
			// The panel is anchored to its new parent, and then the parent's anchors are reset.
			rect.SetAnchor(resultPanel.transform.parent);
			resultPanel.transform.parent.GetComponent<UIRect>().ResetAnchors();

			var resultController = resultPanel.GetComponent<ChallengeWarFieldResultController>();
			var isDone = false;
			resultController.Initialize(
				onCompleteFinalizeWarField,
				() => { isDone = true; }
			);
			
			// Polls once per frame until the controller calls the second callback given to
			// Initialize. If it is never called, this coroutine waits indefinitely and
			// onCompleteInitialize never runs.
			while (!isDone){
				yield return null;
			}
			
			resultController.ShowResult();

			onCompleteInitialize();
			yield break;
		}

		/// <summary>
		/// SEをロードする
		/// </summary>
		private void LoadSE(){
			foreach(var se in this.seList){
				TeldaRel.Singleton<DeALAudio>.Instance.LoadBank(se);
			}
		}

		/// <summary>
		/// SEをアンロードする
		/// </summary>
		private void UnloadSE(){
			foreach(var se in this.seList){
				TeldaRel.Singleton<DeALAudio>.Instance.UnloadBank(se);
			}
		}
	}
}
