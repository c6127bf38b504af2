using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Blocks input while keys are held: the UI cameras (NGUI), the touch manager and the back key
	/// each keep their own keys, and each is blocked while it holds at least one. Guard takes a key
	/// on all three; a key may be taken more than once and is held until as many unguards.
	/// </summary>
	public static class TouchGuardManager
	{
		private static readonly List<string> nguiKeys = new List<string>();
		private static readonly List<string> touchManagerKeys = new List<string>();
		private static readonly List<string> backKeyKeys = new List<string>();

		public static bool IsInstanceExist
		{
			get { return true; }
		}

		public static IEnumerable<string> NguiKeys
		{
			get { return nguiKeys.ToArray(); }
		}

		public static bool IsNGUIGuarded
		{
			get { return nguiKeys.Count > 0; }
		}

		public static bool IsTouchManagerGuarded
		{
			get { return touchManagerKeys.Count > 0; }
		}

		public static bool IsBackKeyGuarded
		{
			get { return backKeyKeys.Count > 0; }
		}

		public static void Guard(string key)
		{
			GuardNGUI(key);
			GuardTouchManager(key);
			GuardBackKey(key);
		}

		public static void Unguard(string key)
		{
			UnguardNGUI(key);
			UnguardTouchManager(key);
			UnguardBackKey(key);
		}

		/// <summary> Drops every hold of the key, on all three, if there is any. </summary>
		public static void UnguardAllIfNecessary(string key)
		{
			nguiKeys.RemoveAll(k => k == key);
			touchManagerKeys.RemoveAll(k => k == key);
			backKeyKeys.RemoveAll(k => k == key);
			UpdateNGUI();
		}

		public static void GuardNGUI(string key)
		{
			nguiKeys.Add(key);
			UpdateNGUI();
		}

		public static void UnguardNGUI(string key)
		{
			nguiKeys.Remove(key);
			UpdateNGUI();
		}

		public static void GuardTouchManager(string key)
		{
			touchManagerKeys.Add(key);
		}

		public static void UnguardTouchManager(string key)
		{
			touchManagerKeys.Remove(key);
		}

		public static void GuardBackKey(string key)
		{
			backKeyKeys.Add(key);
		}

		public static void UnguardBackKey(string key)
		{
			backKeyKeys.Remove(key);
		}

		public static bool ContainsNGUIKey(string key)
		{
			return nguiKeys.Contains(key);
		}

		public static bool ContainsTouchManagerKey(string key)
		{
			return touchManagerKeys.Contains(key);
		}

		public static bool ContainsBackKeyKey(string key)
		{
			return backKeyKeys.Contains(key);
		}

		/// <summary> Every guardable UI camera takes input only while no NGUI key is held. </summary>
		private static void UpdateNGUI()
		{
			foreach (UICamera uiCamera in UICamera.AllUICameraList.Where(c => c != null && c.IsGuardable))
			{
				uiCamera.enabled = !IsNGUIGuarded;
			}
		}
	}
}
