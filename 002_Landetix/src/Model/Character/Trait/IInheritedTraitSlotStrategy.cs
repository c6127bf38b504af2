/*
 * Lists slot ids and decides, for a given leveled character, whether a slot is open.
 */
namespace Landetix.Model.Character.Trait
{
	public interface IInheritedTraitSlotStrategy
	{
		uint SlotsNum {get;}
		uint[] SlotIds {get;}
		
		string GetSlotOpenCondition(uint slotID);
		bool IsSlotOpened(uint slotID, ILeveledCharacter character);
	}
}
