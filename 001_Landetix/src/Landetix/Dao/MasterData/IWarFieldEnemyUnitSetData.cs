/*
 * Row linking a set ID and byte unit ID to an enemy unit ID.
 */
namespace Landetix.Dao.MasterData
{
	public interface IWarFieldEnemyUnitSetData
	{
		uint SetID { get; }
		byte UnitID { get; }
		uint EnemyUnitID { get; }
	}
}
