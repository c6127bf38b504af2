namespace Landetix.TransactionObject
{
    /// <summary>
    /// Values are not contiguous: In_App is 2, and the rest run from 100 to 106.
    /// </summary>
    public enum CurrencyID : uint
    {
        In_App = 2,
        Gem = 100,
        Gold = 101,
        Ticket = 102,
        BoxGachaTicket = 103,
        TimeLimitedTicket = 104,
        BoxGachaTicket_2nd = 105,
        // The item log's platina purchases and draws; no product of the server names it yet (number chosen).
        BUY_TYPE_PLATINA = 106,
        // No currency set yet.
        Unknown = 0,
    }
}
