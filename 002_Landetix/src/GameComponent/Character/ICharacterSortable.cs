namespace Landetix.GameComponent.Character
{
	/// <summary>
	/// The keys a character list is sorted by (see CharacterComparer). UnitID is null when the
	/// character is in no unit.
	/// </summary>
	public interface ICharacterSortable
	{
		uint CharacterID { get; }
		byte? UnitID { get; set; }
		long Date { get; }
		uint Rarity { get; }
		uint Life { get; }
		uint Defense { get; }
		uint Cost { get; }
		string ClanName { get; }
		uint CharacterLevel { get; }
		uint AttributeID { get; }
		uint Attack { get; }
		uint Wisdom { get; }
		string Kana { get; }
		uint Luck { get; }
		uint CharacterTypeID { get; }
		bool IsProtected { get; }
		uint EnhancementMaturity { get; }
	}
}
