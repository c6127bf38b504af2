namespace Landetix.GameComponent.WarField.Model
{
	/// <summary>
	/// The sides of the war field, as the players' Side numbers: the player's own side, the enemy,
	/// and the allies that fight with the player.
	/// </summary>
	public static class Side
	{
		public const uint User = 1;
		public const uint Enemy = 2;
		public const uint Helper = 3;
	}
}
