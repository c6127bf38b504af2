/*
 * Builds an EnemyDeck for one side of a war field, either from master data or from a prepared
 * enemy unit set, and passes the boost settings through unchanged.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;

namespace Landetix.Model.WarField
{
	public class EnemyDeckFactory
	{
		public EnemyDeckFactory()
		{}
		
		public EnemyDeck CreateDeck(uint warFieldID, uint side, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings)
		{
			// 敵ユニットのリストを取得する
			EnemyDeck enemyDeck = new EnemyDeck(warFieldID, side, parameterBoostSettings);
			
			return enemyDeck;
		}
		
		public EnemyDeck CreateDeckWithUnitSet(uint warFieldID, uint side, WarFieldEnemyUnitSet unitSet, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings)
		{
			// 敵ユニットのリストを取得する
			EnemyDeck enemyDeck = new EnemyDeck(warFieldID, side, unitSet, parameterBoostSettings);
			
			return enemyDeck;
		}
	}
}
