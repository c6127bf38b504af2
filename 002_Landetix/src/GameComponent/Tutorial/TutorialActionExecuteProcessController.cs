/*
 * Runs a tutorial action, chosen by TutorialActionID, through a shared
 * TutorialActionDelegateHolder and waits for the action to report that it is done. Initialize
 * takes the holder as well as the usual arguments, parses the ID and, when a Text setting exists,
 * builds a tutorial root with a SystemDialog. Play hands the holder the action ID and an end
 * delegate. Only when the holder invokes that delegate are the message shown, the model finished,
 * touch guarded, the director advanced with END_INDIVIDUAL_FLOW and the callback run.
 * PlayPostProcess lifts the guard, cleans up the message controller and destroys the root.
 */
using System;
using TeldaRel;
using UnityEngine;
using TeldaRel.Scene;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.Library.Resource;
using Landetix.Model.Tutorial;
using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.Model.User;
using Landetix.GameComponent.WarField.Command;
using Landetix.Model.Quest;

namespace Landetix.GameComponent.Tutorial
{
	/// <summary>
	/// ゲーム中の全般に渡って通信を行うチュートリアルタスク用の処理(チュートリアルマネージャから)
	/// </summary>
	public class TutorialActionExecuteProcessController : TutorialProcessControllerBase
	{
		private TutorialActionDelegateHolder tutorialActionDelegateHolder;

		//チュートリアルから渡されるID
		private uint tutorialActionID;

		//通信中のテキスト表示用
		private SystemMessageController systemMessageController;

		private UIRoot root;

		private string touchGuardKey = "TutorialActionExecuteProcessController.GuardKey";

		/// <summary>
		/// An overload with an extra parameter, not an override; the factory calls it directly so
		/// the holder is set before Play.
		/// </summary>
		public void Initialize(TutorialActionDelegateHolder tutorialActionDelegateHolder, Landetix.Model.Tutorial.TutorialProcessModel tutorialProcessModel, Landetix.Library.Resource.IResourceCache resourceCache)
		{
			base.Initialize(tutorialProcessModel, resourceCache);
			this.tutorialActionDelegateHolder = tutorialActionDelegateHolder;
			Debug.Log(tutorialProcessModel);
			if (!tutorialProcessModel.CommandSettings.ContainsKey("TutorialActionID"))
			{
				throw new System.Exception("not contains key :TutorialActionID");
			}
			// Throws unless the value is an unsigned 32-bit integer; Play casts the parsed value
			// to TutorialActionID.
			this.tutorialActionID = UInt32.Parse(
				tutorialProcessModel.CommandSettings["TutorialActionID"].ToString()
			);

			if (tutorialProcessModel.CommandSettings.ContainsKey ("Text")) {
				UIRoot rootPrefab = Resources.Load<UIRoot>("Prefabs/Tutorial/TutorialRoot");
				root = Instantiate(rootPrefab) as UIRoot;
	
				GameObject systemDialogPrefab = Resources.Load<GameObject>("Prefabs/Common/SystemDialog");
				GameObject systemDialog = NGUITools.AddChild(root.gameObject, systemDialogPrefab);
				systemDialog.transform.localPosition = new Vector2 (0, 0);
				systemMessageController = systemDialog.GetComponent<SystemMessageController> ();
				systemMessageController.Initialize (root.gameObject, this.tutorialProcessModel.CommandSettings ["Text"].ToString (), this.tutorialProcessModel.CommandSettings ["TextPosition"].ToString ());
			}
		}

		public override void Play(System.Action callback = null)
		{
			//このデリゲートが呼ばれたら終了
			System.Action endAction = () => {
				if (systemMessageController != null) {
					systemMessageController.Show ();
				}
				tutorialProcessModel.Finish();
				// The guard is taken at the end of the action, not the start, and it is held until
				// PlayPostProcess releases it with the same key.
				TouchGuardManager.Guard(touchGuardKey);
				TeldaRel.Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.END_INDIVIDUAL_FLOW);
				if (callback != null) callback();

			};
			this.tutorialActionDelegateHolder.DoAction((TutorialActionID)this.tutorialActionID, endAction);
		}

		public override void PlayPostProcess()
		{
			TouchGuardManager.Unguard(touchGuardKey);
			// SystemMessageControllerの管理者であるTutorialActionExecuteProcessControllerを削除したとき、
			// SystemMessageControllerはBackableElemを配下に持っているはずなので、PostProcessを呼ばずに削除すると、
			// スタックにゴミが残ってしまう。
			// そのためここで直接SystemMessageControllerのPostProcessを呼ぶ
			if (systemMessageController != null) {
				systemMessageController.ExecutePostProcess ();
			}

			if (root != null) {
				Destroy (root.gameObject);
			}
		}
	}
}
