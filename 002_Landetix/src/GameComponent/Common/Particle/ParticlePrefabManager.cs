using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Common.Particle
{
	/// <summary>
	/// Loads the particle effect prefabs once and keeps them until the scene unloads
	/// (ClearCacheAll), so an effect played many times is read from the resources only once.
	/// </summary>
	public static class ParticlePrefabManager
	{
		private static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

		public static GameObject LoadPrefab(string path)
		{
			GameObject prefab;
			if (!cache.TryGetValue(path, out prefab) || prefab == null)
			{
				prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
				if (prefab == null)
				{
					Debug.LogWarning("ParticlePrefabManager: no prefab at " + path);
					return null;
				}
				cache[path] = prefab;
			}
			return prefab;
		}

		/// <summary> An instance of the effect under the parent; null when there is no such prefab. </summary>
		public static GameObject AddChild(GameObject parent, string path)
		{
			GameObject prefab = LoadPrefab(path);
			return prefab != null ? NGUITools.AddChild(parent, prefab) : null;
		}

		public static void ClearCacheAll()
		{
			cache.Clear();
		}
	}
}
