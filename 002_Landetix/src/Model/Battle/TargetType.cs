/*
 * Targeting kinds from 1; Damage1Times is pinned to 2, which the implicit sequence would give
 * anyway.
 */
namespace Landetix.Model.Battle
{
	public enum TargetType
	{
		Opposite1 = 1,
		
		Damage1Times = 2,
		Damage2Times,
		Damage3Times,
		Opposite3,
		
		FellowSelf,
		Fellow3,
		FellowWhole,
	}
}
