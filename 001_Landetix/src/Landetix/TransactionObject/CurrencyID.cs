namespace Landetix.TransactionObject
{
    /// <summary>
    /// Values are not contiguous: In_App is 2, and the rest run from 100 to 105.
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
        // No currency set yet.
        Unknown = 0,
        // The same currencies under the names other callers give them.
        GEM = Gem,
        GOLD = Gold,
        // Bought with real money (yen) through the app store.
        IN_APP = In_App,
        JAPANESE_YEN = In_App,
        GACHA_TICKET = Ticket,
        TIME_LIMITED_GACHA_TICKET = TimeLimitedTicket,
    }
}
