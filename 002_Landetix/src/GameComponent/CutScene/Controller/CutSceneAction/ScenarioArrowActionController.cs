/*
 * Fades in, moves, scales or recolors an arrow sprite in a scenario cut scene by tweening a value
 * from 0 to 1. SetupAction reads an X,Y pair, with Setting overriding PartSetting. Play uses that
 * pair as a position, a scale or a red-green pair, depending on the action name. Play starts an
 * iTween on this object and returns once the tween's completion callback sets a local flag. Skip
 * does nothing, so every tween runs its full 2 seconds.
 */
using UnityEngine;
using Landetix.Model.CutScene;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	public class ScenarioArrowActionController : GameBehaviour,ICutSceneActionController
	{
		#region Member Fields
		
		private ICutSceneAction cutSceneAction;
		private UITexture pawnTexture;
		/// <summary>
		/// X,Y pair from the last SetupAction; it is zero when neither settings dictionary exists.
		/// </summary>
		private Vector2 targetVector = Vector2.zero;
		
		#endregion
		
		
		#region Properties
		
		public bool IsPlaying { get; private set; }
		
		#endregion
		
		
		#region Mono
		
		#endregion
		
		
		#region ICutSceneController implemtation
		
		public void Initialize()
		{
			pawnTexture = GetComponentInChildren<UITexture>();
		}
		
		public void SetupAction(ICutSceneAction cutSceneAction)
		{
			this.cutSceneAction = cutSceneAction;
			IsPlaying = false;
			
			Vector2 targetVector = Vector2.zero;
			var partSettings = cutSceneAction.PartSetting;
			// A present dictionary must hold both X and Y as numeric text, because float.Parse
			// throws otherwise.
			if( partSettings != null )
			{
				targetVector = new Vector2(float.Parse(partSettings["X"].ToString()), 
				                           float.Parse(partSettings["Y"].ToString()));
			}
			var settings = cutSceneAction.Setting;
			if( settings != null )
			{
				targetVector = new Vector2(float.Parse(settings["X"].ToString()), 
				                           float.Parse(settings["Y"].ToString()));
			}
			this.targetVector = targetVector;
		}

		public System.Collections.IEnumerator Play()
		{
			IsPlaying = true;					

			string action = cutSceneAction.Action;

			bool completed = false;
			// Each tween lasts 2 seconds with easeOutQuint, so most of the change happens early.
			float duration = 2.0f;

			System.Action<float> onUpdate = null;
			System.Action onComplete = () =>
			{
				completed = true;
			};
			
			if( action == "Show" )
			{
				// Show places the arrow at once and fades its alpha from 0 to 1.
				pawnTexture.alpha = 0f;
				transform.localPosition = new Vector3(targetVector.x, targetVector.y, transform.localPosition.z);
				onUpdate = (float val) =>
				{
					pawnTexture.alpha = val;
				};
			
			}else if( action == "Move" )
			{
				// The start point is captured once and val is already eased by iTween, so val 0.5
				// between (0,0) and (100,50) gives (50,25).
				Vector3 currentPos = transform.localPosition;
				Vector3 targetPos = new Vector3(targetVector.x, targetVector.y, currentPos.z);
				onUpdate = (float val) =>
				{
					transform.localPosition = currentPos * (1f - val) + targetPos * val;
				};
			}else if( action == "Scale")
			{
				Vector3 currentScale = transform.localScale;
				Vector3 targetScale = new Vector3(targetVector.x, targetVector.y, currentScale.z);
				onUpdate = (float val) =>
				{
					transform.localScale = currentScale * (1f - val) + targetScale * val;
				};
			}else if( action == "Color" )
			{
				// Reads the UITexture on this object, not the child pawnTexture. X and Y become
				// red and green, blue is kept, and alpha moves toward 1 from the three-argument
				// Color.
				var texture = GetComponent<UITexture>();
				Color currentColor = texture.color;
				Color targetColor = new Color(targetVector.x, targetVector.y, currentColor.b);
				onUpdate = (float val) =>
				{
					texture.color = currentColor * (1f - val) + targetColor * val;
				};
			}else{
				
				// An unknown action finishes at once without touching the sprite.
				completed = true;
			}
			
			if( ! completed )
			{
				iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "easetype", iTween.EaseType.easeOutQuint, "time", duration, "onupdate", onUpdate, "oncomplete", onComplete));
			}
			
			while( ! completed )
			{
				yield return null;
			}
			
			IsPlaying = false;
			yield break;
		}
		
		public System.Collections.IEnumerator Skip()
		{
			yield break;
		}
		
		#endregion
		
		
		#region Private Methods
		
		#endregion
	}
}
