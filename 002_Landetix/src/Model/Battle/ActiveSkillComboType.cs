namespace Landetix.Model.Battle
{
	public enum ActiveSkillComboType
	{
		PawnAttribute = 1,
		BelongingTo   = 2,
	}
	
}
