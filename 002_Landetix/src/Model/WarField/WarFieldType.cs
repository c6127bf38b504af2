namespace Landetix.Model.WarField
{
	/// <summary>
	/// The kind of war field the deck editor builds its decks for. Nothing sets it yet, so the
	/// editor's decks take the plain form (value 0, no member); numbers chosen from 1.
	/// </summary>
	public enum WarFieldType
	{
		SpecialArena = 1,
		SpecialPVP = 2,
	}
}
