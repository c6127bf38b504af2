namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// Ids of the events BattlePawn sends to its current state: TakeDamage on a hit, TakeHate when
	/// another pawn targets it.
	/// </summary>
	public enum BattlePawnStateEvID
	{
		TakeDamage = 0,
		TakeHate = 1,
	}
}
