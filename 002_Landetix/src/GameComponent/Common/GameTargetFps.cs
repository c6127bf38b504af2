using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Model.UserSetting;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// The frame rate the game runs at: lower while the player's low power mode is on.
	/// </summary>
	public static class GameTargetFps
	{
		public const int Normal = 60;

		public const int LowPower = 30;

		public static int Value
		{
			get
			{
				UserSettingData data = UserSetting.GetUserSettingData();
				List<UserSettingDataEntry> entries = data != null ? data.Entries<UserSettingDataEntry>() : null;
				return entries != null && entries.Count > 0 && entries[0].LowPowerModeOn ? LowPower : Normal;
			}
		}
	}
}
