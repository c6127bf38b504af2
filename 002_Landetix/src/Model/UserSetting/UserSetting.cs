using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;

namespace Landetix.Model.UserSetting
{
	/// <summary>
	/// The user's settings on this device (sound, notifications, sort orders and the like), kept
	/// as the one entry of the UserSettingData DAO.
	/// </summary>
	public static class UserSetting
	{
		/// <summary>
		/// Null until login has loaded the player data.
		/// </summary>
		public static UserSettingData GetUserSettingData()
		{
			return HeapManager.Get(typeof(UserSettingData).ToString()) as UserSettingData;
		}

		/// <summary>
		/// The stored entry, or a new one with the default settings, inserted so later reads find
		/// it.
		/// </summary>
		public static UserSettingDataEntry GetOrCreateUserSettingDaoEntry()
		{
			UserSettingData userSettingData = GetUserSettingData();
			List<UserSettingDataEntry> entries = userSettingData.Entries<UserSettingDataEntry>();
			if (entries.Count > 0)
			{
				return entries[0];
			}
			UserSettingDataEntry entry = new UserSettingDataEntry();
			userSettingData.InsertEntry(entry);
			return entry;
		}
	}
}
