/*
 * Drains the cut-scene queue into a list until Dequeue returns null. It then plays all of them in
 * one call and waits for that call's completion callback. An empty queue finishes at once.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.CutScene;

namespace Landetix.GameComponent.WarField.Command.CutSceneQueueCommand
{
	public class PlayCutSceneCommand : CutSceneQueueCommandBase
	{
		public PlayCutSceneCommand () { }

		public override IEnumerator Execute ()
		{
			var cutSceneQueue = CutSceneQueue;
			List<ICutScene> cutScenes = new List<ICutScene> ();
			while (true) {
                ICutScene cutScene = cutSceneQueue.Dequeue ();
				if (cutScene == null)
					break;
				cutScenes.Add (cutScene);
			}
			if (cutScenes.Count > 0) {
				bool isPlayingCutScene = true;
				WarFieldController.PlayCutScene (cutScenes, () => { isPlayingCutScene = false; });
				while (isPlayingCutScene)
					yield return null;
			}
		}
	}
}
