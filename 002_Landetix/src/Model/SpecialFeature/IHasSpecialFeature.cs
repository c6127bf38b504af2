/*
 * Contract for objects holding special features: a list, presence flags, and lookup or presence
 * checks by feature type, each also offered across contexts. SelectContext takes a selector, which
 * per ISpecialFeatureSelector picks one container from a list.
 */
using System.Collections.Generic;


namespace Landetix.Model.SpecialFeature
{
	public interface IHasSpecialFeature
	{
		/// <summary>
		/// 特別特性のリスト
		/// </summary>
		IList<ISpecialFeature> SpecialFeatures { get; }

		/// <summary>
		/// 特別特性を所持しているか
		/// </summary>
		bool HasAnySpecialFeature { get; }

		/// <summary>
		/// いずれかのコンテキストで特別特性を所持しているか
		/// </summary>
		bool HasAnySpecialFeatureAcrossContexts { get; }

		/// <summary>
		/// 特別特性の取得
		/// </summary>
		T GetSpecialFeature<T>() where T : class, ISpecialFeature;

		/// <summary>
		/// 特別特性を所持しているかどうか
		/// </summary>
		bool HasSpecialFeature<T>() where T : class, ISpecialFeature;

		T GetSpecialFeatureAcrossContexts<T>() where T : class, ISpecialFeature;
		bool HasSpecialFeatureAcrossContexts<T>() where T : class, ISpecialFeature;

		void SelectContext(ISpecialFeatureSelector selector);
	}
}
