/*
 * Special feature kinds starting at 1, so the default 0 names no member.
 */
namespace Landetix.Model.Battle
{
	public enum SpecialFeatureType
	{
		LevelMax = 1,
		FirstAttack,
	}
}
