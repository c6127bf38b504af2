using System.Collections;
using System.Collections.Generic;
using Landetix.Model.CutScene;
using UnityEngine;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	/// <summary>
	/// A tutorial tip of a cut scene: a title, a description and an image on the tip's view, read
	/// from the action's part setting and then its own setting ("Title", "Description", "Image").
	/// Play plays the animation the action names and ends with it.
	/// </summary>
	public class TutorialVisualTipActionController : GameBehaviour, ICutSceneActionController
	{
		private Animation anim;
		private ICutSceneAction cutSceneAction;

		public bool IsPlaying { get; private set; }

		public void Initialize()
		{
			anim = GetComponent<Animation>();
		}

		public void SetupAction(ICutSceneAction cutSceneAction)
		{
			this.cutSceneAction = cutSceneAction;
			IsPlaying = false;
			List<Dictionary<string, object>> tips = GetTips(cutSceneAction);
			TutorialSlidableVisualTipViewController[] views = GetComponentsInChildren<TutorialSlidableVisualTipViewController>(true);
			for (int i = 0; i < views.Length && i < tips.Count; i++)
			{
				views[i].Initialize(Read(tips[i], "Description"), Read(tips[i], "Title"), Read(tips[i], "Image"));
			}
		}

		/// <summary>
		/// The one tip of the action's settings, the setting overriding the part setting.
		/// </summary>
		protected virtual List<Dictionary<string, object>> GetTips(ICutSceneAction cutSceneAction)
		{
			Dictionary<string, object> tip = new Dictionary<string, object>();
			foreach (Dictionary<string, object> settings in new[] { cutSceneAction.PartSetting, cutSceneAction.Setting })
			{
				if (settings != null)
				{
					foreach (KeyValuePair<string, object> pair in settings)
					{
						tip[pair.Key] = pair.Value;
					}
				}
			}
			return new List<Dictionary<string, object>> { tip };
		}

		private static string Read(Dictionary<string, object> tip, string key)
		{
			return tip.ContainsKey(key) && tip[key] != null ? tip[key].ToString() : null;
		}

		public IEnumerator Play()
		{
			IsPlaying = true;
			if (anim != null && anim[cutSceneAction.Action] != null)
			{
				anim.Play(cutSceneAction.Action);
				while (anim.isPlaying)
				{
					yield return null;
				}
			}
			IsPlaying = false;
		}

		public IEnumerator Skip()
		{
			yield break;
		}
	}
}
