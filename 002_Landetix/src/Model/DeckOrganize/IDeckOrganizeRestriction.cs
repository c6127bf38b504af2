using System;
using Landetix.Model.Character;

namespace Landetix.Model.DeckOrganize
{
	/// <summary>
	/// デッキ編成時の制限情報
	/// </summary>
	public interface IDeckOrganizeRestriction
	{
		/// <summary>
		/// 許容コスト
		/// </summary>
		uint? AllowedUnitCost { get; }

		/// <summary>
		/// レアリティ総和
		/// </summary>
		uint? AllowedUnitRarityCost { get; }

		/// <summary>
		/// When null, no rule on limited war fields applies, as with the other nullable limits
		/// here.
		/// </summary>
		bool? AllowedLimitedWarField { get; }

		/// <summary>
		/// 特性の条件情報
		/// </summary>
		IExtraFeatureParam ExtraFeatureParam { get; }

		/// <summary>
		/// キャラクターが編成可能かどうかを判断する述語
		/// </summary>
		Predicate<IUserCharacter> IsCharacterOrganizable { get; }

		/// <summary>
		/// ユニット個別の編成制限情報
		/// </summary>
		IUnitRestrictions UnitRestrictions { get; }
	}
}
