/*
 * Battle action kinds: 0 is None, and skills split into normal and super.
 */
namespace Landetix.Model.Battle
{
	public enum BattleActionType
	{
		None = 0,
		NormalAttack = 1,
		NormalSkill  = 2,
		SuperSkill   = 3,
		SpecialAction = 4,
	}
}
