using System.Collections.Generic;
using Landetix.Model.CutScene;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	/// <summary>
	/// Tutorial tips the player slides through: one view a tip, in the order of the action's
	/// "Tips" setting.
	/// </summary>
	public class TutorialSlidableVisualTipsActionController : TutorialVisualTipActionController
	{
		protected override List<Dictionary<string, object>> GetTips(ICutSceneAction cutSceneAction)
		{
			List<Dictionary<string, object>> tips = new List<Dictionary<string, object>>();
			if (cutSceneAction.Setting != null && cutSceneAction.Setting.ContainsKey("Tips"))
			{
				(cutSceneAction.Setting["Tips"] as List<object>).ForEach(tip => tips.Add(tip as Dictionary<string, object>));
			}
			return tips;
		}
	}
}
