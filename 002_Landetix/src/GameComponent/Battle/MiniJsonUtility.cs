using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// Reads values out of an object that MiniJSON's Json.Deserialize gave, as the pawns' animation
	/// notifies do.
	/// </summary>
	public static class MiniJsonUtility
	{
		/// <summary>
		/// The value under key, or default(T) when the object has no such key. A Vector3 is read
		/// from an object of "x", "y" and "z".
		/// </summary>
		public static T DeserializePair<T>(object deserializedObj, string key)
		{
			var dict = deserializedObj as Dictionary<string, object>;
			object value;
			if (dict == null || !dict.TryGetValue(key, out value) || value == null)
			{
				return default(T);
			}
			if (typeof(T) == typeof(Vector3))
			{
				var xyz = (Dictionary<string, object>)value;
				return (T)(object)new Vector3(ToFloat(xyz, "x"), ToFloat(xyz, "y"), ToFloat(xyz, "z"));
			}
			return (T)Convert.ChangeType(value, typeof(T));
		}

		private static float ToFloat(Dictionary<string, object> xyz, string key)
		{
			object value;
			return xyz.TryGetValue(key, out value) ? Convert.ToSingle(value) : 0f;
		}
	}
}
