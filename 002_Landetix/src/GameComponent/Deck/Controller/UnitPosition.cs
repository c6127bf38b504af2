namespace Landetix.GameComponent.Deck.Controller
{
    /// <summary>
    /// Where a unit row stands in a deck selection: the deck's ID and the row's place in the
    /// deck's unit order.
    /// </summary>
    public struct UnitPosition
    {
        public UnitPosition(byte deckID, byte unitIndex)
        {
            DeckID = deckID;
            UnitIndex = unitIndex;
        }

        public byte DeckID { get; private set; }

        public byte UnitIndex { get; private set; }
    }
}
