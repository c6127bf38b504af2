using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Common.Particle
{
	/// <summary>
	/// Shows the effect prefab at ParticleName (a resource path) under this object, on the layer
	/// LayerName, once or repeating, and hides it again; each call may wait a delay first.
	/// </summary>
	public class ParticlePlayer : GameBehaviour
	{
		[SerializeField]
		public string ParticleName;

		[SerializeField]
		public string LayerName = "Default";

		private readonly List<GameObject> instances = new List<GameObject>();

		public void Show(bool repeat, float delay)
		{
			if (delay > 0f)
			{
				StartCoroutine(AfterDelay(delay, () => Show(repeat, 0f)));
				return;
			}
			GameObject instance = ParticlePrefabManager.AddChild(gameObject, ParticleName);
			if (instance == null)
			{
				return;
			}
			NGUITools.SetLayer(instance, LayerMask.NameToLayer(LayerName));
			foreach (ParticleSystem particleSystem in instance.GetComponentsInChildren<ParticleSystem>(true))
			{
				particleSystem.loop = repeat;
			}
			instances.Add(instance);
		}

		public void Hide(float delay)
		{
			if (delay > 0f)
			{
				StartCoroutine(AfterDelay(delay, () => Hide(0f)));
				return;
			}
			foreach (GameObject instance in instances)
			{
				if (instance != null)
				{
					Destroy(instance);
				}
			}
			instances.Clear();
		}

		private IEnumerator AfterDelay(float delay, System.Action action)
		{
			yield return new WaitForSeconds(delay);
			action();
		}
	}
}
