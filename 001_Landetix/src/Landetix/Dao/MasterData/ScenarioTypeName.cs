/*
 * Scenario type names with explicit values 1 to 3, matching BalloonDisplayType.
 */
namespace Landetix.Dao.MasterData
{
	public enum ScenarioTypeName
	{
		WorldScenario = 1,
		ReinforcementScenario = 2,
		EventScenario = 3
	}
}
