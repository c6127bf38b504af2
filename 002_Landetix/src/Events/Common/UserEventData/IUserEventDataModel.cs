namespace Landetix.Events.Common.UserEventData
{
	/// <summary>
	/// The player's stored data of one event, handing out one typed slice per scheme.
	/// </summary>
	public interface IUserEventDataModel
	{
		uint ID { get; }

		int EventID { get; }

		TSchemeData GetUserEventSchemeData<TScheme, TSchemeData>() where TScheme : IEventScheme where TSchemeData : class, IUserEventSchemeDataModel, new();
	}
}
