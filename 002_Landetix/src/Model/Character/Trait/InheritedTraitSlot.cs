/*
 * Two implementations of an inherited trait slot. InheritedTraitSlot reads and writes the slot's
 * trait ID in a user character data entry and raises TraitIDUpdated on each write.
 * ImmutableInheritedTraitSlot holds a fixed trait ID and refuses writes. Both ask the slot
 * strategy, together with the leveled character, whether the slot is open and what condition opens
 * it.
 */
using System;


using Landetix.Dao.PlayerData;

namespace Landetix.Model.Character.Trait
{
public class InheritedTraitSlot : IInheritedTraitSlot
{
    /// <summary>
    /// Starts with an empty handler, so the setter can raise it with no subscribers.
    /// </summary>
    public event Action<uint, uint?, uint?> TraitIDUpdated = (_, __, ___) => {};
    
    private uint slotID;
    private IUserCharacterDataEntry dataEntry;
    private ILeveledCharacter character;
    private IInheritedTraitSlotStrategy inheritedTraitSlotStrategy;
    
    public InheritedTraitSlot(uint slotID, IUserCharacterDataEntry dataEntry,
        ILeveledCharacter character, IInheritedTraitSlotStrategy inheritedTraitSlotStrategy)
    {
        this.slotID = slotID;
        this.dataEntry = dataEntry;
        this.character = character;
        this.inheritedTraitSlotStrategy = inheritedTraitSlotStrategy;
    }

    public uint SlotID
    {
        get
        {
            return slotID;
        }
    }

    public uint? TraitID
    {
        get
        {
            return dataEntry.GetInheritedTrait(this.SlotID);
        }
        set
        {
            // Writes are allowed only on an opened slot. The old value is read before writing, so
            // the event reports slot ID, old trait ID and new trait ID in that order. Writing to a
            // closed slot throws instead and leaves the data entry unchanged.
            if(IsOpened)
            {
                uint? oldTraitID = TraitID;
                dataEntry.SetInheritedTrait(this.SlotID, value);

                TraitIDUpdated(this.SlotID, oldTraitID, value);
            }
            else
            {
                throw new Exception("This slot is not opened yet!");
            }
        }
    }
    
    public bool IsOpened
    {
        get
        {
            return inheritedTraitSlotStrategy.IsSlotOpened(SlotID, character);
        }
    }

    public string OpenCondition
    {
        get
        {
            return inheritedTraitSlotStrategy.GetSlotOpenCondition(SlotID);
        }
    }
}

public class ImmutableInheritedTraitSlot : IInheritedTraitSlot
{

    public event Action<uint, uint?, uint?> TraitIDUpdated = (_, __, ___) => {};

    public ImmutableInheritedTraitSlot(uint slotID, uint traitID, ILeveledCharacter leveledCharacter, IInheritedTraitSlotStrategy inheritedTraitSlotStrategy)
    {
        this.SlotID = slotID;
        this.__inheritedTraitID = traitID;
        this.leveledCharacter = leveledCharacter;
        this.inheritedTraitSlotStrategy = inheritedTraitSlotStrategy;
    }

    public uint SlotID
    {
        get;
        set;
    }

    public uint? TraitID
    {
        get
        {
            // A stored trait ID of 0 means the slot is empty and is reported as null.
            if( __inheritedTraitID == 0)
            {
                return null;
            }
            return __inheritedTraitID;
        }
        set
        {
            // Every write throws NotSupportedException, so this class never raises TraitIDUpdated
            // itself.
            throw new NotSupportedException();
        }
    }

    private ILeveledCharacter leveledCharacter;

    private uint __inheritedTraitID;

    public bool IsOpened
    {
        get
        {
            return this.inheritedTraitSlotStrategy.IsSlotOpened(this.SlotID, leveledCharacter);
        }
    }
    
    public string OpenCondition
    {
        get
        {
            return inheritedTraitSlotStrategy.GetSlotOpenCondition(SlotID);
        }
    }

    private IInheritedTraitSlotStrategy inheritedTraitSlotStrategy;
}
}
