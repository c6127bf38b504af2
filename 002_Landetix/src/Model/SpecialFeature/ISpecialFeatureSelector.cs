/*
 * Chooses one special feature container from a list of candidates.
 */
using System.Collections.Generic;

namespace Landetix.Model.SpecialFeature
{
	/// <summary>
	/// 特別特性のコンテナを選択する
	/// </summary>
	public interface ISpecialFeatureSelector
	{
		ISpecialFeatureContainer SelectContainer(IList<ISpecialFeatureContainer> containers);
	}
}
