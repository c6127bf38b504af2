namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// How strong an attack's hit effect is: a plain attack, a skill on one target, a skill on the
	/// whole side, or a super skill.
	/// </summary>
	public enum AttackEffectLevel
	{
		Normal,
		Skill,
		SkillWhole,
		SuperSkill,
	}
}
