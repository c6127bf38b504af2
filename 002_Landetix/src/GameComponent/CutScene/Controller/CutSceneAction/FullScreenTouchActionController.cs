/*
 * Cut-scene action that finishes only after the parent CutSceneController reports a touch release.
 * Initialize must run first to find that controller.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Landetix.Model.CutScene;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	public class FullScreenTouchActionController : GameBehaviour, ICutSceneActionController
	{
		private CutSceneController cutSceneController;

		public bool IsPlaying { get; private set; }

		public void Initialize()
		{
			this.cutSceneController = GetComponentInParent<CutSceneController>();
		}

		public void SetupAction(ICutSceneAction cutSceneAction)
		{
			IsPlaying = false;
		}

		public IEnumerator Play()
		{
			IsPlaying = true;


			bool isTapped = false;
			System.Action onTapped = () => { isTapped = true; };

			// The handler is attached only while Play is waiting and is removed after the first
			// release. Skip does nothing, so only a tap ends this action.
			cutSceneController.TouchReleased += onTapped;

			while(!isTapped)
			{
				yield return null;
			}

			cutSceneController.TouchReleased -= onTapped;
			IsPlaying = false;
		}

		public IEnumerator Skip()
		{
			yield break;
		}
	}
}
