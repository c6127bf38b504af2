/*
 * Shows, hides and labels a castle marker on the scenario background. Initialize caches the child
 * sprite and the name label, and moves this object under the background's Field child so it pans
 * and scales with that layer. SetupAction stores an X,Y position and an optional name, with
 * Setting overriding PartSetting. Play applies them according to the action, fading the sprite's
 * alpha with an iTween from 0 to 1. It returns once the tween's completion callback fires. Skip
 * does nothing.
 */
using UnityEngine;
using Landetix.Model.CutScene;
using Landetix.GameComponent.WarField;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	public class ScenarioCastleActionController : GameBehaviour,ICutSceneActionController
	{
		#region Member Fields
		
		private ICutSceneAction cutSceneAction;
		private UITexture pawnTexture;
		private UILabel nameLabel;
		private Vector2 targetVector = Vector2.zero;
		/// <summary>
		/// Text for the name label; it is empty when no Name is given, and the hide actions clear
		/// it.
		/// </summary>
		private string contentName;
		/// <summary>
		/// Default tween length in seconds; Play copies it into a local, so a per-action change
		/// does not last.
		/// </summary>
		private float duration = 2.0f;
		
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
			nameLabel = GetComponentInChildren<UILabel>();
			AddToBackground();
		}
		
		private void AddToBackground()
		{
			ScenarioBackgroundActionController ScenarioBackgroundCtrl = FindObjectOfType(typeof(ScenarioBackgroundActionController)) as ScenarioBackgroundActionController;
			if( ScenarioBackgroundCtrl != null )
			{
				// If no background controller exists, the marker keeps its current parent.
				transform.parent = ScenarioBackgroundCtrl.gameObject.transform.FindChild("Field");
			}
		}
		
		public void SetupAction(ICutSceneAction cutSceneAction)
		{
			this.cutSceneAction = cutSceneAction;
			IsPlaying = false;
			
			string contentName = string.Empty;
			Vector2 targetVector = Vector2.zero;
			var partSettings = cutSceneAction.PartSetting;
			if( partSettings != null )
			{
				targetVector = new Vector2(float.Parse(partSettings["X"].ToString()), 
				                           float.Parse(partSettings["Y"].ToString()));
				// A null Name leaves the name from before, so a null in Setting keeps the
				// PartSetting name.
				object tmpName = partSettings["Name"];
				if(tmpName != null)
				{
					contentName = tmpName.ToString();
				}
			}
			var settings = cutSceneAction.Setting;
			if( settings != null )
			{
	    		targetVector = new Vector2(float.Parse(settings["X"].ToString()), 
				                           float.Parse(settings["Y"].ToString()));
	    		object tmpName = settings["Name"];
				if(tmpName != null)
				{
					contentName = tmpName.ToString();
				}
			}
			this.targetVector = targetVector;
			this.contentName = contentName;
		}
		
		private void SetNameLabel()
		{
			if( nameLabel != null )
			{
				nameLabel.text = contentName;
			}
		}
		
		public System.Collections.IEnumerator Play()
		{
			IsPlaying = true;					
			string action = cutSceneAction.Action;
			
			bool completed = false;
			float duration = this.duration;
			
			System.Action<float> onUpdate = null;
			System.Action onComplete = () =>
			{
				completed = true;
			};
			
			// Create places the marker and sets its label without a fade; setting completed here
			// skips the tween.
			if( action == "Create" )
			{
				SetNameLabel();
				transform.localPosition = new Vector3(targetVector.x, targetVector.y, transform.localPosition.z);
				onUpdate = (float val) =>
				{
				};
				duration = 0f;
				completed = true;
				
			}else if( action == "Show" )
			{
				SetNameLabel();
				// With zero duration the fade-in is a zero-length tween, so Show waits only for
				// iTween to report completion.
				duration = 0f;
				pawnTexture.alpha = 0f;
				transform.localPosition = new Vector3(targetVector.x, targetVector.y, transform.localPosition.z);	
				onUpdate = (float val) =>
				{
					pawnTexture.alpha = val;
				};
			
			}else if( action == "Hide" )
			{
				// 非表示処理中はコンテンツ名を修正
				contentName = string.Empty;
				// The cleared name stays in the field, so a later Show or Create without a new
				// SetupAction shows an empty label.
				SetNameLabel();
				
				// Alpha drops to 0 here, but the first update sets it to 1 - val, which is about
				// 1. Hide therefore fades from full to clear over 2 seconds, and HideFire does the
				// same.
				pawnTexture.alpha = 0f;
				transform.localPosition = new Vector3(targetVector.x, targetVector.y, transform.localPosition.z);	
				onUpdate = (float val) =>
				{
					pawnTexture.alpha = 1.0f - val;
				};
			}else if( action == "HideFire" )
			{
				// 非表示処理中はコンテンツ名を修正
				contentName = string.Empty;
				SetNameLabel();
				
				pawnTexture.alpha = 0f;
				transform.localPosition = new Vector3(targetVector.x, targetVector.y, transform.localPosition.z);	
				onUpdate = (float val) =>
				{
					pawnTexture.alpha = 1.0f - val;
				};
			}else{
				
				// An unknown action completes at once and leaves the marker as it was.
				completed = true;
			}
			
			if( ! completed )
			{
				// The tween is created on this GameObject and runs until completion, since Skip
				// never stops it.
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
