namespace UniRx
{
    // Transition enum of ReactiveCollection
    public enum CountChangedStatus
    {
        /// <summary>
        /// Values are explicit, from 0 to 3, so the numbering does not depend on member order.
        /// </summary>
        Increment = 0,
        Decrement = 1,
        Empty = 2,
        Max = 3
    }
}
