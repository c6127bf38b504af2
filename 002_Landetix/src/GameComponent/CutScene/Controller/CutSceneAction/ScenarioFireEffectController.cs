using UnityEngine;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	/// <summary>
	/// The flames of a scenario cut scene: Play starts every particle system under it, Hide stops
	/// them and clears the flames shown.
	/// </summary>
	public class ScenarioFireEffectController : GameBehaviour
	{
		public void Play()
		{
			foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>(true))
			{
				particle.gameObject.SetActive(true);
				particle.Play();
			}
		}

		public void Hide()
		{
			foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>(true))
			{
				particle.Stop();
				particle.Clear();
			}
		}
	}
}
