namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// The sides of an NPC war field by their players' Side numbers: the user's side (also named
	/// Player) is 1, the enemy's 2; an area that nobody holds has the owner side Neutral, 0.
	/// </summary>
	public static class WarFieldSide
	{
		public const uint Neutral = 0;

		public const uint User = 1;

		public const uint Player = User;

		public const uint Enemy = 2;
	}
}
