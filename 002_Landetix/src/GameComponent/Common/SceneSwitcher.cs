using TeldaRel.Scene;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Switches between the game's scenes through TeldaRel's SceneSwitchManager. The parameter
	/// handed to a switch is kept until the next scene takes it with GetAndDestroyParam.
	/// </summary>
	public static class SceneSwitcher
	{
		private static object sceneParam;

		/// <summary> False, and nothing is done, while another switch runs. </summary>
		public static bool SwitchScene(Scenes scene, object param = null, string transitionPrefabName = null)
		{
			if (SceneSwitchManager.IsSceneSwitching)
			{
				return false;
			}
			sceneParam = param;
			SceneSwitchManager.SwitchToScene(scene.ToString(), param, transitionPrefabName);
			return true;
		}

		/// <summary> Goes to the scene; PopScene comes back to the one left. </summary>
		public static void PushScene(Scenes scene, object param = null, string transitionPrefabName = null)
		{
			SwitchScene(scene, param, transitionPrefabName);
		}

		/// <summary> Goes back to the scene that the last switch left. </summary>
		public static void PopScene(object param = null, string transitionPrefabName = null)
		{
			sceneParam = param;
			SceneSwitchManager.SwitchBack(HistoryManager.PopLevel(), param, transitionPrefabName);
		}

		/// <summary> The parameter of the last switch, when it is a T; it is taken only once. </summary>
		public static T GetAndDestroyParam<T>() where T : class
		{
			T param = sceneParam as T;
			sceneParam = null;
			return param;
		}
	}
}
