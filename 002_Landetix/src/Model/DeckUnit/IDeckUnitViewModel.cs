using Landetix.Model.Character;

namespace Landetix.Model.DeckUnit
{
	/// <summary>
	/// 部隊ユニット
	/// </summary>
	public interface IDeckUnitViewModel<T, U, V>
		where T : IDeckUnit<U, V>
		where U : class, ILeveledCharacter, IOrganizedInDeck
		where V : class, ILeveledCharacter
	{
		/// <summary>
		/// 部隊ユニットのモデル
		/// </summary>
		T DeckUnitModel { get; }

		/// <summary>
		/// 部隊の命の合計値
		/// </summary>
		uint TotalLife { get; }

		/// <summary>
		/// 部隊の槍の合計値
		/// </summary>
		uint TotalAttack { get; }

		/// <summary>
		/// 部隊の弓の合計値
		/// </summary>
		uint TotalDefense { get; }

		/// <summary>
		/// 部隊の刀の合計値
		/// </summary>
		uint TotalWisdom { get; }

		/// <summary>
		/// 部隊のコストの合計値
		/// </summary>
		uint TotalCost { get; }
	}
}
