using System.Collections.Generic;

namespace Landetix.Model.DeckOrganize
{
	/// <summary>
	/// 特性の条件情報
	/// </summary>
	public interface IExtraFeatureParam
	{
		/// <summary>
		/// NULL なら全ての特性で適用可能, 値がある時は, 特性の専用の ID で比較する
		/// </summary>
		int? MatchTypeID { get; }

		/// <summary>
		/// Entries are nullable, so a null entry may sit in the list next to real feature IDs.
		/// </summary>
		IList<uint?> ExtraFeatureList { get; }
	}
}
