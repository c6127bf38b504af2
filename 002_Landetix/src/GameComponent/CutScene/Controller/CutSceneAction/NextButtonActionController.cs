/*
 * Shows the next-button prompt in a cut scene and plays a sound when the player skips past it.
 * Initialize sets the Show clip to loop, so Play on NextButton@Show never ends by itself and waits
 * for Skip to set the flag. When the flag is set, Play swaps to the skip clip. Skip on a running
 * Show first waits for the sound bank, then plays the sound, then raises the flag.
 */
using UnityEngine;
using System.Collections;
using Landetix.Model.CutScene;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	public class NextButtonActionController : GameBehaviour,ICutSceneActionController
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
		
		
		#region ICutSceneController implemtation
		
		public void Initialize()
		{
			var widget = GetComponent<UIWidget>();
			widget.SetAnchor(transform.parent);
			widget.leftAnchor.Set(0f, 0f);
			widget.rightAnchor.Set(1f, 0f);
			widget.bottomAnchor.Set(0f, 0f);
			widget.topAnchor.Set(1f, 0f);
			
			anim = GetComponent<Animation>();
			// Looping keeps isPlaying true, so Play holds here until Skip is called.
			anim["NextButton@Show"].wrapMode  = WrapMode.Loop;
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
			
			string animName = cutSceneAction.Action;
			anim.Play(animName);
			while( anim.isPlaying && !isSkipping )
			{
				yield return null;
			}
			if( isSkipping && anim.isPlaying )
			{
				anim.Stop(animName);				
				string skipAnimName = null;
				switch (cutSceneAction.Action)
				{
					case "NextButton@Show":
						skipAnimName = "NextButton@SkipShow";
						break;
					case "NextButton@Hide":
						skipAnimName = "NextButton@SkipHide";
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
			isSkipping = false;
			IsPlaying = false;
		}
		
		public System.Collections.IEnumerator Skip()
		{
			// Only the first Skip of a running Show plays the sound; repeated calls, or any other
			// action, just set the flag.
			if( ! isSkipping && IsPlaying && cutSceneAction.Action == "NextButton@Show" )
			{
				// Waits at most 3 seconds of frame time, about 180 frames at 60 fps, then plays
				// whether or not the bank loaded. Play keeps looping during this wait because the
				// flag is set only afterwards.
				float wait = 3;
				while( ! DeALAudio.Instance.IsBankLoaded("CommonTextSE") && wait > 0 )
				{
					wait -= Time.deltaTime;
					yield return null;
				}
				DeALAudio.Instance.Play("CommonTextSE", "ViewTalkWindow");
			}
			isSkipping = true;
			yield break;
		}
		
		#endregion
		
		
		#region Private Methods
		
		#endregion
	}
}
