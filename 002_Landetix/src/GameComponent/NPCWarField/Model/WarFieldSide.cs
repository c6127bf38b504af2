namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// The sides of an NPC war field by their players' Side numbers: the user's side (also named
	/// Player) is 1, the enemy's 2.
	/// </summary>
	public static class WarFieldSide
	{
		public const uint User = 1;

		public const uint Player = User;

		public const uint Enemy = 2;
	}
}
