/*
 * Shows a system message dialog as a tutorial step. Initialize instantiates a tutorial UI root,
 * adds a SystemDialog under it at the centre, and passes the Text and TextPosition settings to its
 * SystemMessageController. Play takes the back key, shows the message and finishes at once,
 * calling back without waiting for the message. PlayPostProcess gives back the key, runs the
 * message controller's own cleanup and destroys the root.
 */
using System;
using UnityEngine;
using TeldaRel.Scene;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Tutorial;

namespace Landetix.GameComponent.Tutorial
{
	/// <summary>
	/// 通常の会話テキスト表示
	/// </summary>
	public class ShowSystemMessageProcessController : TutorialProcessControllerBase, IBackKeyAcceptable
	{
		private SystemMessageController systemMessageController;
		private UIRoot root;

		public override void Initialize(TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache)
		{
			base.Initialize(tutorialProcessModel, resourceCache);

			UIRoot rootPrefab = Resources.Load<UIRoot>("Prefabs/Tutorial/TutorialRoot");
			root = Instantiate(rootPrefab) as UIRoot;
			GameObject systemDialogPrefab = Resources.Load<GameObject>("Prefabs/Common/SystemDialog");
			GameObject systemDialog = NGUITools.AddChild(root.gameObject, systemDialogPrefab);
			systemDialog.transform.localPosition = new Vector2 (0, 0);
			systemMessageController = systemDialog.GetComponent<SystemMessageController>();
			systemMessageController.Initialize(root.gameObject, this.tutorialProcessModel.CommandSettings["Text"].ToString(), this.tutorialProcessModel.CommandSettings["TextPosition"].ToString());
		}

		public void Back()
		{
			AlertDialog.OpenQuitApplicationDialog();
		}

		public override void Play(System.Action callback = null)
		{
			// Registered in Play rather than in Initialize; PlayPostProcess removes it.
			HistoryManager.PushBackableElem (this);
			systemMessageController.Show();

			// 時間がかかる処理なので、ここで終了処理を記述
			tutorialProcessModel.Finish();
			if (callback != null) callback();
		}

		public override void PlayPostProcess()
		{
			HistoryManager.RemoveBackableElem (this);

			if (systemMessageController != null) {
				// Runs the message controller's own cleanup before its root is destroyed.
				systemMessageController.ExecutePostProcess ();
			}

			if (root != null) {
				Destroy (root.gameObject);
			}
		}
	}
}
