using UnityEngine;

namespace Landetix.Library
{
	/// <summary>
	/// Checks that a prefab or scene object carries the components a script needs, and reports
	/// the ones that are missing; like Assert, it only logs.
	/// </summary>
	public static class Validator
	{
		public static bool HasComponent<T>(GameObject gameObject) where T : Component
		{
			if (gameObject != null && gameObject.GetComponent<T>() != null)
			{
				return true;
			}
			Assert.OnFailed(string.Format("{0} has no {1}.", gameObject == null ? "null" : gameObject.name, typeof(T).Name));
			return false;
		}

		/// <summary>
		/// True when one of the direct children (not the object itself, not deeper) has a T.
		/// </summary>
		public static bool HasComponentInItsOwnChildren<T>(GameObject gameObject) where T : Component
		{
			if (gameObject != null && GameBehaviour.GetComponentsInItsOwnChildren<T>(gameObject).Count > 0)
			{
				return true;
			}
			Assert.OnFailed(string.Format("no child of {0} has {1}.", gameObject == null ? "null" : gameObject.name, typeof(T).Name));
			return false;
		}
	}
}
