/*
 * Trait kinds; Unavailable is 0 and therefore the default value.
 */
namespace Landetix.Model.Character.Trait
{
	public enum TraitType
	{
		Unavailable = 0,
		
		PassiveSkill,
		Killer,
		BattleParameter,
	}
}
