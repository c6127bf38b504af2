using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// たてだて保有特性
	/// </summary>
	public interface ITraitHolderDataEntry
	{
		/// <summary>
		/// 付与する特性ID
		/// </summary>
		List<uint> TraitIDs { get; }
	}
}
