namespace Landetix.Unit
{
	/// <summary>
	/// How a unit attacks. ArmsType numbers the arms that the city's facilities power up, in the
	/// order the city model lists them; the numbers key each arm's power-up parameters.
	/// </summary>
	public static class AttackType
	{
		public enum ArmsType : uint
		{
			Spear = 1,
			Horse = 2,
			LongRange = 3,
			Gun = 4,
		}
	}
}
