namespace Landetix.Events.Common.UserEventResultData
{
	/// <summary>
	/// The player's stored result of one event, handing out one typed slice per scheme.
	/// </summary>
	public interface IUserEventResultDataModel
	{
		uint ID { get; }

		int EventID { get; }

		TSchemeData GetUserEventResultSchemeData<TScheme, TSchemeData>() where TScheme : IEventScheme where TSchemeData : class, IUserEventResultSchemeDataModel, new();
	}
}
