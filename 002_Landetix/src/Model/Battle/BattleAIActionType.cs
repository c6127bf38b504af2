/*
 * What the battle AI picks: normal attack, active skill or special action.
 */
namespace Landetix.Model.Battle
{
	public enum BattleAIActionType
	{
		NormalAttack = 0,
		ActiveSkill  = 1,
		SpecialAction  = 2,
	}
}
