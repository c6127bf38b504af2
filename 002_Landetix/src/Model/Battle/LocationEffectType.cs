/*
 * Location effect kinds numbered from 1, so the default value 0 names no member.
 */
namespace Landetix.Model.Battle
{
	public enum LocationEffectType
	{
		Normal = 1,
		Fort,
		Castle,
	}
}
