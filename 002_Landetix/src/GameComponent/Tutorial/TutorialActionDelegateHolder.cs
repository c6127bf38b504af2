/*
 * Maps each TutorialActionID to one TutorialAction and runs it on request. Registering an ID twice
 * throws, and so does unregistering an absent one. DoAction on an absent ID just calls the
 * callback, so the caller continues either way.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Tutorial
{
	public class TutorialActionDelegateHolder
	{
		private Dictionary<TutorialActionID, TutorialAction> tutorialActions;
		
		public TutorialActionDelegateHolder()
		{
			this.tutorialActions = new Dictionary<TutorialActionID, TutorialAction>();	
		}
		
		public void UnregisterAll()
		{
			Debug.Log("TutorialAction UnregisterAll");
			this.tutorialActions.Clear();
		}
		
		public void RegisterAction(TutorialActionID id, TutorialAction tutorialAction)
		{
			Debug.Log("TutorialAction RegisterAction");
			if(tutorialActions.ContainsKey(id))
			{
				throw new System.Exception("Already contains Action for this id: " + id);	
			}
			this.tutorialActions.Add(id, tutorialAction);
		}

		public void UnregisterAction(TutorialActionID id)
		{
			Debug.Log("TutorialAction UnregisterAction id:" + id);
			if(!tutorialActions.ContainsKey(id))
			{
				throw new System.Exception("Id is not registered : " + id);	
			}
			
			this.tutorialActions.Remove(id);
		}
		
		public void DoAction(TutorialActionID id, System.Action callback)
		{
			if(!this.tutorialActions.ContainsKey(id))
			{
				if(callback!=null)
				{
					callback();
				}
				return;
			}
			var tutorialAction = this.tutorialActions[id];
			// The callback is passed to the action rather than called here, so the action decides
			// when it runs.
			tutorialAction(callback);
		}
		
	}
}
