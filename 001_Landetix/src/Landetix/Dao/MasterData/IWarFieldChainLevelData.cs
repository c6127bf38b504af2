/*
 * Chain level row with a level group and chain level, rarity and unit-count ranges, and inherited
 * life coefficient bounds.
 */
namespace Landetix.Dao.MasterData
{
	public interface IWarFieldChainLevelData : IWarFieldChainEnemyParameterRandomCoeff
	{
		uint LevelGroup { get; }
		uint ChainLevel { get; }
		uint MinRarity { get; }
		uint MaxRarity { get; }
		uint MinUnitNum { get; }
		uint MaxUnitNum { get; }
	}
}
