namespace Landetix.Model.Deck
{
	/// <summary>
	/// What a deck's SetCharacter did: the character now in the chosen slot, and the one that was
	/// there before with where it went. A replaced character that left the deck has unit ID 0 and
	/// no slot ID; one swapped to the set character's old slot keeps that unit and slot.
	/// </summary>
	public class CharacterChange<T> where T : class
	{
		public CharacterChange(T specifiedCharacter, T replacedCharacter, byte replacedUnitID, byte? replacedSlotID)
		{
			SpecifiedCharacter = specifiedCharacter;
			ReplacedCharacter = replacedCharacter;
			ReplacedUnitID = replacedUnitID;
			ReplacedSlotID = replacedSlotID;
		}

		public T SpecifiedCharacter { get; private set; }

		public T ReplacedCharacter { get; private set; }

		public byte ReplacedUnitID { get; private set; }

		public byte? ReplacedSlotID { get; private set; }
	}
}
