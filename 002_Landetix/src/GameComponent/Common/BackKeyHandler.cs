using TeldaRel;
using TeldaRel.Scene;
using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// The device's back key: once enabled, each press goes to the back key history
	/// (HistoryManager.ProcessBackKey), unless the back key is guarded or a scene switch runs.
	/// </summary>
	public class BackKeyHandler : Singleton<BackKeyHandler>
	{
		private static bool isEnabled;

		public static bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				isEnabled = value;
				if (isEnabled)
				{
					// The handler lives from the first enabling on.
					BackKeyHandler handler = Instance;
				}
			}
		}

		private void Update()
		{
			if (!isEnabled || !Input.GetKeyDown(KeyCode.Escape) || TouchGuardManager.IsBackKeyGuarded || SceneSwitchManager.IsSceneSwitching)
			{
				return;
			}
			HistoryManager.ProcessBackKey(SceneSwitchManagerSetting.BackkeyTransitionParameters);
		}
	}
}
