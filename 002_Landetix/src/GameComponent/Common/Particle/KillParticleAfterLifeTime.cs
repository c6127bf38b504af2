using UnityEngine;

namespace Landetix.GameComponent.Common.Particle
{
	/// <summary>
	/// Destroys its effect object once the particle systems under it have run their course: the
	/// longest start delay plus duration among them. Removing this component keeps the object.
	/// </summary>
	public class KillParticleAfterLifeTime : GameBehaviour
	{
		public float GetLifeTime()
		{
			float lifeTime = 0f;
			foreach (ParticleSystem particleSystem in GetComponentsInChildren<ParticleSystem>(true))
			{
				lifeTime = Mathf.Max(lifeTime, particleSystem.startDelay + particleSystem.duration);
			}
			return lifeTime;
		}

		private void Start()
		{
			Destroy(gameObject, GetLifeTime());
		}
	}
}
