/*
 * Skill effect kinds numbered from 0, with INVALID placed after the valid ones.
 */
namespace Landetix.Model.Battle
{
	
	public enum SkillType
	{
		PhysicalDamage = 0,
		WisDamage,
		RecoverHp,
		AbnormalAdd,
		AbnormalCure,
		Buff,
		RecoverSkillGauge,
		
		INVALID,
	}
}
