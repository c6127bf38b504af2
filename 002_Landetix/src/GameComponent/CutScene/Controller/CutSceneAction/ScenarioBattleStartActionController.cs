/*
 * Places the battle-start effect on the scenario background and starts it. Initialize moves this
 * object under the background's Field child, so it follows that layer's moves and scales.
 * SetupAction stores an X,Y position, with Setting overriding PartSetting. Play on Show positions
 * the object, calls Show on the ScenarioBattleStartController on this object, schedules a sound
 * effect and returns at once. Every other action, and Skip, do nothing.
 */
using UnityEngine;
using Landetix.Model.CutScene;
using Landetix.GameComponent.Common.Sound;
using System.Collections;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	public class ScenarioBattleStartActionController : GameBehaviour,ICutSceneActionController
	{
		protected MateAnimatorExt.AnimatorData AnimData;
		protected string TakeName = "Take1";
		
		
		#region Member Fields
		
		private Vector2 targetVector = Vector2.zero;
		private ICutSceneAction cutSceneAction;
		
		#endregion
		
		
		#region Properties
		
		public bool IsPlaying { get; private set; }
		
		#endregion
		
		
		#region Mono
		
		#endregion
		
		
		#region ICutSceneController implemtation
		
		public void Initialize()
		{
			AddToBackground();
		}
		
		private void AddToBackground()
		{
			// If no background controller exists, the object keeps its current parent.
			ScenarioBackgroundActionController ScenarioBackgroundCtrl = FindObjectOfType(typeof(ScenarioBackgroundActionController)) as ScenarioBackgroundActionController;
			if( ScenarioBackgroundCtrl != null )
			{
				transform.parent = ScenarioBackgroundCtrl.gameObject.transform.FindChild("Field");
			}
		}
		
		public void SetupAction(ICutSceneAction cutSceneAction)
		{
			this.cutSceneAction = cutSceneAction;
			IsPlaying = false;
		
			Vector2 targetVector = Vector2.zero;
			var partSettings = cutSceneAction.PartSetting;
			// A present dictionary must hold X and Y as numeric text, because float.Parse throws
			// otherwise.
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
		
		private void PlaySE(float delay)
		{
			// The sound runs in its own coroutine on this behaviour, so it plays after Play has
			// already returned with IsPlaying false. It does not play if this object is
			// deactivated before the delay ends.
			StartCoroutine( PlaySEIter(delay) );
		}
		
		private IEnumerator PlaySEIter(float delay)
		{
			yield return new WaitForSeconds(delay);
			DeALAudio.Instance.Play("ScenarioOpeningSE", "BattleEffect");
		}
		
		public System.Collections.IEnumerator Play()
		{
			IsPlaying = true;					
			string action = cutSceneAction.Action;
			
			bool completed = false;					
			if( action == "Show" )
			{
				// z is forced to 0 here, while the other controllers keep the current z.
				transform.localPosition = new Vector3(targetVector.x, targetVector.y, 0f);		
ScenarioBattleStartController ctrl = GetComponent<ScenarioBattleStartController>();
				ctrl.Show();

				// The effect sound starts 0.65 seconds after Show.
				PlaySE(0.65f);
				completed = true;
			}else{
				completed = true;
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
