/*
 * Sort keys for character lists, stored in a byte and numbered upward from 1.
 */
namespace Landetix.Model.Character
{
	public enum SortType : byte
	{
		Date = 1,
		Rarity,
		Life,
		Defense,
		Cost,
		BelongingTo,
		Level,
		Attribute,
		Attack,
		Wisdom,
		Kana,
		Luck,
		RecommendedEnhancement,
		RecommendedBanishment,
		CharacterType,
		RecommendedMaturityEnhancement,
	}
}
