using Landetix.Dao.PlayerData;

namespace Landetix.Events.Common.UserEventResultData
{
	/// <summary>
	/// One scheme's slice of the player's event result, read from the stored record.
	/// </summary>
	public interface IUserEventResultSchemeDataModel
	{
		void Initialize(UserEventResultDataEntry userEventResultData);
	}
}
