namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// What happened to a character's abnormal state, buff or character type effect, for the
	/// battle log's status line.
	/// </summary>
	public enum AbnormalAndBufDirectionType
	{
		AbnormalStateAdd,
		AbnomarlStateResist,
		AbnomarlStateCure,
		AbnomarlStateCureAll,
		BufAdd,
		BufClear,
		CharacterTypeEffect,
		CharacterTypeUnitEffect,
	}
}
