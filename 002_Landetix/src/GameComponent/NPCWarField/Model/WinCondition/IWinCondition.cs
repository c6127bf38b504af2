using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.NPCWarField.Model.WinCondition
{
	/// <summary>
	/// A win condition can wrap a primary condition. Its descriptions come in two forms, one worded
	/// as a win condition and one worded as the opponent's defeat condition.
	/// </summary>
	public interface IWinCondition
	{
		/// <summary>
		/// Primary condition.
		/// </summary>
		IWinCondition PrimaryCondition { get; }

		/// <summary>
		/// 説明.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// 説明のリスト.
		/// </summary>
		List<List<string>> Descriptions { get; }

		/// <summary>
		/// 敵の敗北条件としての説明.
		/// </summary>
		string DescriptionAsDefeatConditionOfOpponents { get; }

		/// <summary>
		/// 敵の敗北条件としての説明のリスト.
		/// </summary>
		List<List<string>> DescriptionsAsDefeatConditionOfOpponents { get; }

		/// <summary>
		/// 条件を満たしているか.
		/// </summary>
		bool IsSatisfied { get; }

		/// <summary>
		/// 指定した型の組み合わせを含むか.
		/// </summary>
		bool ContainsTypeCombination(HashSet<Type> typeSet);

		/// <summary>
		/// ユニットの行動終了処理.
		/// </summary>
		bool ProcessEndingOfUnitAction();
	}
}
