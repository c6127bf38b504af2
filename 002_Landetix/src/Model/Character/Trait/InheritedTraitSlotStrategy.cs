/*
 * Decides whether an inherited trait slot is open by comparing a character's luck with that slot's
 * threshold in a table from slot ID to threshold. It formats the open condition by inserting the
 * same threshold into a format string. For example, a slot with threshold 5 opens once luck is 5
 * or more.
 */
using System.Collections.Generic;



namespace Landetix.Model.Character.Trait
{
public class InheritedTraitSlotStrategy : IInheritedTraitSlotStrategy
{
    //key: slotID
    //value: if LeveledCharacter's luck is not less than it, slot is active
    private IDictionary<uint, uint> slotData;
    private string conditionStringFormat;
    
    public InheritedTraitSlotStrategy(IDictionary<uint, uint> slotData, string conditionStringFormat)
    {
        this.slotData = slotData;
        this.conditionStringFormat = conditionStringFormat;
    }
    

    public uint SlotsNum
    {
        get
        {
             return (uint) slotData.Keys.Count;
        }
    }
    public uint[] SlotIds
    {
        get
        {
            uint[] slotIds = new uint[SlotsNum];
            // Keys are copied in the dictionary's enumeration order, which is not guaranteed to be
            // sorted by slot ID.
            slotData.Keys.CopyTo(slotIds, 0);
            return slotIds;
        }
    }

    public bool IsSlotOpened(uint slotID, ILeveledCharacter character)
    {
        return slotData[slotID] <= character.Luck;
    }
    
    public string GetSlotOpenCondition(uint slotID)
    {
        return string.Format(this.conditionStringFormat, this.slotData[slotID]);
    }
}
}
