/*
 * Limit break result display kinds, numbered 0 to 4 with Invalid last.
 */
namespace Landetix.Model.WarFieldResult
{
	public enum LimitBreakResultViewType
	{
		AddExp = 0, // 経験値追加
		Deadman = 1,
		NoExp = 2, // 経験値なし
		NotEnhancementLevelMax = 3,
		Invalid = 4, // 無効
	};
}
