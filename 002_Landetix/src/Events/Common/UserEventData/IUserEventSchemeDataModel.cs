using Landetix.Dao.PlayerData;

namespace Landetix.Events.Common.UserEventData
{
	/// <summary>
	/// One scheme's slice of the player's event data, read from the stored record.
	/// </summary>
	public interface IUserEventSchemeDataModel
	{
		void Initialize(UserEventDataEntry userEventData);
	}
}
