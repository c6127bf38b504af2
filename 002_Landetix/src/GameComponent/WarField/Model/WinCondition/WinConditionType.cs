namespace Landetix.GameComponent.WarField.Model.WinCondition
{
    // NOTE: WarFieldEntry.WinConditionTypeと同じ値を使用する
    public enum WinConditionType : uint
    {
        /// <summary>
        /// Null = 0 means no condition set.
        /// </summary>
        Null                  = 0,
        DefeatMainUnit        = 1,
        DefeatAll             = 2,
        RoundLimit            = 3,
        OccupyHomeArea        = 4,
        OccupyObjectiveArea   = 5,
        // The player retired; the retire dialogs record it. Its number is chosen after the others.
        Retirement            = 6,
    }
}
