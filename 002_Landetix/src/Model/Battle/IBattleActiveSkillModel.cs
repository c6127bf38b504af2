/*
 * Holds normal and super skill parameters, with CurrentSkillParam, IsSuperSkill and GetSkillType
 * for the one in use.
 */
namespace Landetix.Model.Battle
{
	public interface IBattleActiveSkillModel
	{
		BattleActiveSkillParam		NormalSkillParam	{	get;}
		BattleActiveSkillParam		SuperSkillParam		{	get;}
		BattleActiveSkillParam		CurrentSkillParam	{	get;}

		bool		IsSuperSkill();

		SkillType 	GetSkillType();
	}
}
