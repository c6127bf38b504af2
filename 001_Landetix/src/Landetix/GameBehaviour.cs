using System.Collections.Generic;
using UnityEngine;

namespace Landetix
{
	/// <summary>
	/// The base of the game's scripts.
	/// </summary>
	public class GameBehaviour : TeldaRel.GameBehaviour
	{
		/// <summary>
		/// The T components on the direct children of the given object (not on itself, not deeper).
		/// </summary>
		public static List<T> GetComponentsInItsOwnChildren<T>(GameObject parent) where T : Component
		{
			List<T> components = new List<T>();
			foreach (Transform child in parent.transform)
			{
				T component = child.GetComponent<T>();
				if (component != null)
				{
					components.Add(component);
				}
			}
			return components;
		}

		/// <summary>
		/// The first T component on the direct children of the given object, or null.
		/// </summary>
		public static T GetComponentInItsOwnChildren<T>(GameObject parent) where T : Component
		{
			List<T> components = GetComponentsInItsOwnChildren<T>(parent);
			return components.Count > 0 ? components[0] : null;
		}
	}
}
