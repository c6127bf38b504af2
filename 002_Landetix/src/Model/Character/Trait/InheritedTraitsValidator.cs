using System.Collections.Generic;

namespace Landetix.Model.Character.Trait
{
public class InheritedTraitsValidator
{
    private TraitIDValidator traitIDValidator;
    private IInheritedTraitSlotStrategy inheritedTraitSlotStrategy;

    public InheritedTraitsValidator()
    {
        traitIDValidator = new TraitIDValidator();
        inheritedTraitSlotStrategy = new InheritedTraitSlotStrategyBuilder().Build();
    }

    /// <summary>
    /// Null fails and an empty map passes. Otherwise it needs no more entries than slots, slot IDs
    /// 1..SlotsNum, no repeated trait ID, and each trait ID accepted by TraitIDValidator. Slot
    /// openness is not checked.
    /// </summary>
    public bool Validate(IDictionary<uint, uint> inheritedTraits)
    {
        //if data does not exist, return false
        if(inheritedTraits == null)
        {
            return false;
        }
        
        if(inheritedTraits.Count > 0)
        {
            if(inheritedTraits.Count > inheritedTraitSlotStrategy.SlotsNum)
            {
                return false;
            }
            
            //for check for duplicate
            HashSet<uint> slotIDs = new HashSet<uint>();
            HashSet<uint> traitIDs = new HashSet<uint>();

            foreach(var inheritedTrait in inheritedTraits)
            {
                uint slotID = inheritedTrait.Key;
                uint traitID = inheritedTrait.Value;

                //check for duplicate slot id
                if(!slotIDs.Add(slotID))
                {
                    return false;
                }
                
                //check if slot id in the valid range
                if(slotID < 1 || slotID > inheritedTraitSlotStrategy.SlotsNum)
                {
                    return false;
                }
                
                //check for duplicate trait id
                if(!traitIDs.Add(traitID))
                {
                    return false;
                }

                //check if trait id in the valid range
                if(!traitIDValidator.Validate(traitID))
                {
                    return false;
                }
            }
        }

        return true;
    }
}
}
