/*
 * Currency kinds numbered implicitly from Gold at 0, so ConvertedPaidGem is 11; inserting a member
 * shifts later values.
 */
namespace Landetix.Dao.MasterData
{
	public enum CurrencyType
	{
		Gold = 0,
		Gem,
		Ticket,
		BoxGachaTicket,
		TimeLimitedTicket,
		Premium,
		ClanPromotion,
		AllClanPromotion,
		Stone,
		Piece,
		Friendship,
		ConvertedPaidGem
	}
}
