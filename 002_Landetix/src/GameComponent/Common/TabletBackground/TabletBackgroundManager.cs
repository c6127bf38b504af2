using UnityEngine;

namespace Landetix.GameComponent.Common.TabletBackground
{
	/// <summary>
	/// On a screen wider than the game's view (a tablet), the cameras draw the game pillarboxed
	/// (CameraAspectAdapter); this puts the background behind the bars. It is made once and kept
	/// across scenes.
	/// </summary>
	public static class TabletBackgroundManager
	{
		private const string PrefabName = "Prefabs/Common/TabletBackground";

		/// <summary> The widest screen shape (width / height) that the game's view fills. </summary>
		private const float MaxAspectRatio = 3.0f / 4.5f;

		private static GameObject background;

		public static void Display()
		{
			if (background != null || Screen.height <= 0 || (float)Screen.width / Screen.height <= MaxAspectRatio)
			{
				return;
			}
			GameObject prefab = Resources.Load(PrefabName, typeof(GameObject)) as GameObject;
			background = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject("TabletBackground");
			Object.DontDestroyOnLoad(background);
		}
	}
}
