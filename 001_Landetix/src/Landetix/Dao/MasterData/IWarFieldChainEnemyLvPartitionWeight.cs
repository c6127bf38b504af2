/*
 * Weight entry pairing a byte slot ID with an int weight.
 */
namespace Landetix.Dao.MasterData
{
	public interface IWarFieldChainEnemyLvPartitionWeight
	{
		byte SlotID { get; }
		int Weight { get; }
	}
}
