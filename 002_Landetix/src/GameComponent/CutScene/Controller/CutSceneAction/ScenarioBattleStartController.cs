using UnityEngine;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	/// <summary>
	/// The battle start effect of a scenario cut scene: Show turns it on and plays its animation.
	/// </summary>
	public class ScenarioBattleStartController : GameBehaviour
	{
		public void Show()
		{
			gameObject.SetActive(true);
			Animation anim = GetComponentInChildren<Animation>();
			if (anim != null) {
				anim.Play();
			}
		}
	}
}
