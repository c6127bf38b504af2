/*
 * Controls the scenario background layer: it picks the background image, positions and scales the
 * field, tints it, waits, and runs fade in and fade out. Initialize caches the Field/Background
 * texture and the fade controller, and moves a castle controller found in the scene under Field so
 * the castle pans and scales with the background. SetupAction stores an X,Y pair and a content
 * number, with Setting overriding PartSetting. Play reads them according to the action name and
 * drives either an iTween from 0 to 1 or the fade controller. It returns once a completion
 * callback sets the local flag. Skip does nothing.
 */
using UnityEngine;
using Landetix.Model.CutScene;
using Landetix.GameComponent.Common;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	public class ScenarioBackgroundActionController : GameBehaviour,ICutSceneActionController
	{
		#region Member Fields
		
		private ICutSceneAction cutSceneAction;
		private UITexture backgroundTexture;
		private Vector2 targetVector = Vector2.zero;
		/// <summary>
		/// Background number used to build the texture path; it is set by SetupAction.
		/// </summary>
		private uint contentID;
		private ScenarioFadeoutController scenarioFadeoutController;
		
		#endregion
		
		
		#region Properties
		
		public bool IsPlaying { get; private set; }

		#endregion
		
		
		#region Mono
		
		#endregion
		
		
		#region ICutSceneController implemtation
		
		public void Initialize()
		{
			var background = transform.FindChild("Field/Background").gameObject;
			backgroundTexture = background.GetComponent<UITexture>();
			scenarioFadeoutController = GetComponentInChildren<ScenarioFadeoutController>();
			AddComponents();
		}
		
		private void AddComponents()
		{
			// FindObjectOfType returns a single match, so at most one castle controller is moved.
			// The castle and battle-start controllers also move themselves under Field in their
			// own Initialize, so the order in which they initialize does not matter for the
			// parenting.
			ScenarioCastleActionController castleController = FindObjectOfType(typeof(ScenarioCastleActionController)) as ScenarioCastleActionController;
			if( castleController != null )
			{
				castleController.transform.parent = transform.FindChild("Field");
			}
		}
		
		public void SetupAction(ICutSceneAction cutSceneAction)
		{
			this.cutSceneAction = cutSceneAction;
			IsPlaying = false;
			
			Vector2 targetVector = Vector2.zero;
			
			// Content 101 is used only when neither dictionary is present. A present dictionary
			// must hold X, Y and ID as parseable text.
			uint contentID = 101;
			var partSettings = cutSceneAction.PartSetting;			
			if( partSettings != null )
			{
				targetVector = new Vector2(float.Parse(partSettings["X"].ToString()), 
				                           float.Parse(partSettings["Y"].ToString()));
				contentID = uint.Parse(partSettings["ID"].ToString());
				Debug.Log(contentID);
			}
			
			var settings = cutSceneAction.Setting;
			if( settings != null )
			{
				targetVector = new Vector2(float.Parse(settings["X"].ToString()), 
				                           float.Parse(settings["Y"].ToString()));
				contentID = uint.Parse(settings["ID"].ToString());
			}
			
			this.targetVector = targetVector;
			this.contentID = contentID;
			
		}
		
		private void SetBackGroundTexture()
		{	
			// A missing texture or a missing background widget leaves the current image unchanged.
			string path = Path.ScenarioOpening.BackGroundPath(contentID);
			
			Texture texture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(path);
			if(texture != null && backgroundTexture != null)
			{
				backgroundTexture.mainTexture = texture;
			}
		}
		
		public System.Collections.IEnumerator Play()
		{
			IsPlaying = true;					
			string action = cutSceneAction.Action;
			
			bool completed = false;
			bool useiTween = true;			
			float duration = 2.0f;

			System.Action<float> onUpdate = null;
			System.Action onComplete = () =>
			{
				completed = true;
			};
			
			if( action == "Show" )
			{
				// Show swaps the image, sets alpha and position at once, starts the fade-in and
				// completes immediately; no tween runs because completed is already true.
				SetBackGroundTexture();
				backgroundTexture.alpha = 1;
				transform.localPosition = new Vector3(targetVector.x, targetVector.y, transform.localPosition.z);
				onUpdate = (float val) =>
				{
					backgroundTexture.alpha = val;
				};
				duration = 0f;
				completed = true;	
				scenarioFadeoutController.Fadein();
			}else if( action == "Wait" )
			{
				// Wait uses the tween only as a timer, with X as the length in seconds; for
				// example, X of 1.5 holds this step for 1.5 seconds.
				duration = targetVector.x;
				onUpdate = (float val) =>
				{
				};
			}else if( action == "Brighter" ){
				// Brighter and Darker lerp between white and half grey in opposite directions; at
				// val 0.5 both give 0.75 grey, and alpha stays 1.
				Color brightCol = new Color(1.0f,1.0f,1.0f);
				Color darkCol = new Color(0.5f,0.5f,0.5f);
				onUpdate = (float val) =>
				{
					backgroundTexture.color = brightCol * (1f - val) + darkCol * val;
				};
			}else if( action == "Darker" ){
				Color brightCol = new Color(1.0f,1.0f,1.0f);
				Color darkCol = new Color(0.5f,0.5f,0.5f);
				onUpdate = (float val) =>
				{
					backgroundTexture.color = darkCol * (1f - val) + brightCol * val;
				};
			}else if( action == "Move")
			{
				// The start point is captured when the action begins, so the move runs from
				// wherever the layer is then.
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
			}else if( action == "Fadeout")
			{
				// Fadeout hands the timing to the fade controller, whose EndAnimation event calls
				// onComplete. If no controller is found, the step falls through to the iTween
				// below with no update callback.
				scenarioFadeoutController = GetComponentInChildren<ScenarioFadeoutController>();
				if( scenarioFadeoutController != null )
				{
					useiTween = false;
					scenarioFadeoutController.EndAnimation += onComplete;
					scenarioFadeoutController.Play();
				}

			}else{
				// An unknown action completes at once.
				completed = true;
			}
			
			// Both conditions are needed: Fadeout turns off the tween, and the immediate actions
			// are already complete.
			if( useiTween && ! completed )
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
