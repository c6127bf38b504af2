using System.Collections.Generic;

namespace Landetix.Model.SpecialFeature
{
	/// <summary>
	/// 特別特性を保持するコンテナ
	/// </summary>
	public interface ISpecialFeatureContainer
	{
		/// <summary>
		/// 特別特性のリスト
		/// </summary>
		IList<ISpecialFeature> SpecialFeatures { get; }
	}
}
