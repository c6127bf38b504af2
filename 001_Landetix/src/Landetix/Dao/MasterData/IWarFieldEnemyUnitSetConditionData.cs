/*
 * Enemy unit set condition: set and map group IDs, a nullable clan, attribute and abnormal-state
 * sets, a rarity range and a unit count.
 */
using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	public interface IWarFieldEnemyUnitSetConditionData
	{
		uint SetID { get; }
		uint MapGroup { get; }
		uint? Clan { get; }
		HashSet<byte> AttributeSet { get; }
		HashSet<int> AbnormalStateSet { get; }
		uint MinRarity { get; }
		uint MaxRarity { get; }
		uint UnitNum { get; }
	}
}
