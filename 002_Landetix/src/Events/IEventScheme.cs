using Landetix.Model.Ranking;

namespace Landetix.Events
{
	/// <summary>
	/// What one kind of event brings to a scheduled event: its name, its type and its ranking.
	/// </summary>
	public interface IEventScheme
	{
		string Name { get; }

		EventSchemeType Type { get; }

		ISakashoRankingMapper PrimarySakashoRankingMapper { get; }

		void Initialize();

		string EventName();
	}
}
