using System.Collections.Generic;

using Landetix.Model.Battle;

namespace Landetix.Model.Character.Trait
{
public class InheritedTraitSlotStrategyBuilder
{
    /// <summary>
    /// Slot IDs must stay 1..N with no gaps, because the validator checks the range 1..SlotsNum.
    /// </summary>
    private static readonly IDictionary<uint, uint> slotData = 
        new Dictionary<uint, uint>()
        {
            //{ slotID, if LeveledCharacter's luck is not less than it, slot is active }
            { 1, 1 },
            { 2, 2 },
            { 3, 5 },
        };

    public InheritedTraitSlotStrategyBuilder()
    {
    }

    public InheritedTraitSlotStrategy Build()
    {
        return new InheritedTraitSlotStrategy(slotData, "運{0}以上で解放");
    }
}
}
