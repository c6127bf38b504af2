/*
 * Balloon display kinds with explicit uint values 1 to 3, the same values ScenarioTypeName uses.
 */
namespace Landetix.Dao.MasterData
{
	public enum BalloonDisplayType : uint
	{
		WorldScenario = 1,

		ReinforcementScenario = 2,

		EventScenario = 3,
	}
}
