namespace Landetix.Model.Battle
{
	
	public enum PawnAttribute
	{
		/// <summary>
		/// 0 is kept as INVALID so an unset field reads as invalid. The classes follow from 1.
		/// </summary>
		INVALID = 0,
		
		Sword,
		Lancer,
		Rider,
		Archer,
		Rifle,
		// A projectile's damage attribute when it keeps the thrower's.
		Others = 6,
	}
}
