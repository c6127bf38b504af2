using UnityEngine;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	/// <summary>
	/// The title board of a scenario cut scene: its widget is anchored by
	/// ScenarioTitleActionController, and its label shows the war field's title.
	/// </summary>
	public class ScenarioTitleController : GameBehaviour
	{
		public UIWidget GetAncherWidget()
		{
			return GetComponent<UIWidget>();
		}

		public void SetTitle(string title)
		{
			GetComponentInChildren<UILabel>().text = title;
		}
	}
}
