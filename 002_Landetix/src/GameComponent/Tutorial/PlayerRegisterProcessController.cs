/*
 * Runs the player registration step of the tutorial. Initialize blocks touch, takes the back key,
 * and builds two tutorial UI roots, with a PlayerRegisterController attached to the camera layer.
 * Play lifts the touch guard and starts registration; when it finishes, the process model is
 * marked finished and the caller's callback runs. Separately, the controller's EndAll event
 * destroys the camera layer and advances the tutorial director with END_CHARACTER_SELECT.
 * PlayPostProcess gives back the back key and destroys the other root.
 */
using System;
using UnityEngine;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.GameComponent.PlayerRegister;
using Landetix.Model;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.Library.Resource;
using Landetix.Model.Tutorial;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;

/// <summary>
/// チュートリアルの始まりの処理
/// </summary>
namespace Landetix.GameComponent.Tutorial
{
	public class PlayerRegisterProcessController : TutorialProcessControllerBase, IBackKeyAcceptable
	{
		/// <summary>
		/// Added at runtime to the camera layer object, so destroying that object in
		/// OnEndPlayerRegister also removes this component.
		/// </summary>
		private PlayerRegisterController playerRegisterController;
		private UIRoot tutorialCameraLayer;
		private UIRoot root;
		/// <summary>
		/// The same string must be used for Guard in Initialize and Unguard in Play, or the guard
		/// is never released.
		/// </summary>
		private string touchguardKey = "PlayerRegisterProcessController.TouchGuardKey";

		public override void Initialize(TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache)
		{
			// Registered first so back presses during this step reach Back; PlayPostProcess
			// removes it.
			HistoryManager.PushBackableElem(this);
			base.Initialize(tutorialProcessModel, resourceCache);
			TouchGuardManager.Guard(touchguardKey);

			// Tutorialにメニュー等を持たせない
			// TutorialCameraLayerを用いて、Cameraとisolation layerを持たせる
			// さらにRootをもう１つ生成・入れ子にしてレイヤー周りのエラー回避
			UIRoot tutorialRootPrefab = Resources.Load<UIRoot>("Prefabs/Tutorial/TutorialRoot");
			root = Instantiate(tutorialRootPrefab) as UIRoot;
			UIRoot tutorialCameraLayerPrefab = Resources.Load<UIRoot>("Prefabs/Tutorial/TutorialCameraLayer");
			tutorialCameraLayer = Instantiate(tutorialCameraLayerPrefab) as UIRoot;

			//PlayerRegisterControllerコンポーネントを付加して初期化
			playerRegisterController = tutorialCameraLayer.gameObject.AddComponent<PlayerRegisterController>();
			playerRegisterController.Initialize(ModelFacade.Get<UserModel>());
			// Removed again inside the handler, so one subscription advances the tutorial at most
			// once.
			playerRegisterController.EndAll += OnEndPlayerRegister;
		}

		public override void Play(Action callback = null)
		{
			TouchGuardManager.Unguard(touchguardKey);
			playerRegisterController.Play(() => {
				tutorialProcessModel.Finish();
				if (callback!=null) callback();
			});
		}

		/// <summary>
		/// 遷移制御をする処理：遷移元でどうくるか手が出せない
		/// </summary>
		public void Back()
		{
			// Back never navigates here; it only offers to quit the application.
			AlertDialog.OpenQuitApplicationDialog();
		}

		public override void PlayPostProcess()
		{
			HistoryManager.RemoveBackableElem(this);
			//後処理をここに移行
			if (playerRegisterController == null) return;

			Destroy(root.gameObject);
		}

		/// <summary>
		/// 名前決定できた次に進む場合,チュートリアルの最後の処理をここでやる
		/// </summary>
		private void OnEndPlayerRegister() {
			playerRegisterController.EndAll -= OnEndPlayerRegister;
			if (tutorialCameraLayer != null) {
				Destroy (tutorialCameraLayer.gameObject);
			}

			TeldaRel.Singleton<TutorialDirector>.Instance.TryProgress (TutorialFlowTrigger.END_CHARACTER_SELECT);
		}
	}
}
