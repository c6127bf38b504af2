/*
 * Plays the show and hide clips of the right dialogue panel as a cut-scene step. SetupAction
 * stores the action and clears both flags, and Play runs the named clip until it ends. Skip sets a
 * flag that Play checks each frame; if the clip is still running when Play sees it, Play stops the
 * clip and plays the matching fast skip clip.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model.CutScene;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	public class RightDialogueActionController : GameBehaviour,ICutSceneActionController
	{
		#region Member Fields
		
        private ICutSceneAction cutSceneAction;
        private Animation anim;
		private bool isSkipping = false;

		#endregion
		
		
		#region Properties
		
		public bool IsPlaying { get; private set; }
		
		#endregion
		
		
		#region Mono
		
		#endregion
		
		
		#region ICutSceneActionController implemtation
		
		public void Initialize()
		{
			var widget = GetComponent<UIWidget>();
			widget.SetAnchor(transform.parent);
			widget.leftAnchor.Set(0f, 0f);
			widget.rightAnchor.Set(1f, 0f);
			widget.bottomAnchor.Set(0f, 0f);
			widget.topAnchor.Set(1f, 0f);

			// The Animation must be on this object itself, not on a child.
			anim = GetComponent<Animation>();
		}
		
		public void SetupAction(ICutSceneAction cutSceneAction)
		{
			this.cutSceneAction = cutSceneAction;
			IsPlaying = false;
			isSkipping = false;
		}
		
		public System.Collections.IEnumerator Play()
		{
			IsPlaying = true;
			
			anim.Play(cutSceneAction.Action);
			while( anim.isPlaying && !isSkipping )
			{
				yield return null;
			}
			if( isSkipping && anim.isPlaying )
			{
				anim.Stop(cutSceneAction.Action);				
				string skipAnimName = null;
				// RightDialogue@Show maps to SkipShow and Hide maps to SkipHide; other actions are
				// only stopped.
				switch (cutSceneAction.Action)
				{
					case "RightDialogue@Show":
						skipAnimName = "RightDialogue@SkipShow";
						break;
					case "RightDialogue@Hide":
						skipAnimName = "RightDialogue@SkipHide";
						break;
				}
				if (skipAnimName != null)
				{
					anim.Play(skipAnimName);
					while (anim.IsPlaying(skipAnimName))
					{
						yield return null;
					}
				}
			}
			// Resetting both flags prepares the controller for the next SetupAction.
			isSkipping = false;
			IsPlaying = false;
		}
		
		public System.Collections.IEnumerator Skip()
		{
			isSkipping = true;
			yield break;
		}
		
		#endregion
		
		
		#region Private Methods
		
		#endregion
	}
}
