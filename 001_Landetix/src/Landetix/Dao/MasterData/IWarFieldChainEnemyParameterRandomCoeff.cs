/*
 * Minimum and maximum float life coefficients, inherited by IWarFieldChainLevelData.
 */
namespace Landetix.Dao.MasterData
{
	public interface IWarFieldChainEnemyParameterRandomCoeff
	{
		float LifeCoeffMin { get; }
		float LifeCoeffMax { get; }
	}
}
