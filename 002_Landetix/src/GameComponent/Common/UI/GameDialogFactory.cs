using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// Makes dialogs from their prefabs under a parent: CreateDialog only makes it (the caller opens
	/// it), OpenDialog also opens it. Null, with an error logged, when the prefab has no such dialog.
	/// </summary>
	public static partial class GameDialogFactory
	{
		public static T CreateDialog<T>(GameObject parent, GameObject prefab) where T : Component
		{
			if (prefab == null)
			{
				Debug.LogError("GameDialogFactory: no prefab for " + typeof(T).Name);
				return null;
			}
			GameObject go = NGUITools.AddChild(parent, prefab);
			T dialog = go.GetComponent<T>();
			if (dialog == null)
			{
				Debug.LogError("GameDialogFactory: " + prefab.name + " has no " + typeof(T).Name);
				Object.Destroy(go);
			}
			return dialog;
		}

		public static T CreateDialog<T>(GameObject parent, string prefabPath) where T : Component
		{
			return CreateDialog<T>(parent, Resources.Load(prefabPath, typeof(GameObject)) as GameObject);
		}

		public static T OpenDialog<T>(GameObject parent, GameObject prefab) where T : GameDialogBase
		{
			T dialog = CreateDialog<T>(parent, prefab);
			if (dialog != null)
			{
				dialog.Open();
			}
			return dialog;
		}
	}
}
