using UnityEngine;

namespace Landetix.Library
{
	/// <summary>
	/// Hides a screen by pushing it far along Z, out of its camera's range, and shows it again
	/// by bringing it back; the object stays active, so its scripts keep running.
	/// </summary>
	public static class GameObjectExtension
	{
		public static void HideByZ(this GameObject gameObject, float z = -10000f)
		{
			gameObject.SetLocalPositionZ(z);
		}

		public static void ShowByZ(this GameObject gameObject, float z = 0f)
		{
			gameObject.SetLocalPositionZ(z);
		}

		/// <summary>
		/// Validator.HasComponent called on the object itself.
		/// </summary>
		public static bool HasComponent<T>(this GameObject gameObject) where T : Component
		{
			return Validator.HasComponent<T>(gameObject);
		}

		public static void SetLocalPositionZ(this GameObject gameObject, float z)
		{
			Vector3 position = gameObject.transform.localPosition;
			position.z = z;
			gameObject.transform.localPosition = position;
		}
	}
}
