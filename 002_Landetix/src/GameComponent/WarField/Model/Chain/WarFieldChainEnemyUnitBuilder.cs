/*
 * Supplies the generic enemy-unit builder base with the chain level, enemy unit set and set
 * condition master tables. Each property asks the DAO for its table on every access, so nothing is
 * cached in this class.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.WarField.Model.Chain
{
	public class WarFieldChainEnemyUnitBuilder : WarFieldChainEnemyUnitBuilderBase<WarFieldChainLevelMasterEntry, WarFieldChainEnemyUnitSetMasterEntry, WarFieldChainEnemyUnitSetConditionMasterEntry>
	{
		protected override List<WarFieldChainLevelMasterEntry> ChainLevelDataList
		{
			get { return TeldaRel.Transaction.Dao.GetInstance<WarFieldChainLevelMaster>().Entries<WarFieldChainLevelMasterEntry>(); }
		}

		protected override List<WarFieldChainEnemyUnitSetMasterEntry> UnitSetDataList
		{
			get { return TeldaRel.Transaction.Dao.GetInstance<WarFieldChainEnemyUnitSetMaster>().Entries<WarFieldChainEnemyUnitSetMasterEntry>(); }
		}

		protected override List<WarFieldChainEnemyUnitSetConditionMasterEntry> UnitSetDataConditionList
		{
			get { return TeldaRel.Transaction.Dao.GetInstance<WarFieldChainEnemyUnitSetConditionMaster>().Entries<WarFieldChainEnemyUnitSetConditionMasterEntry>(); }
		}
	}
}
