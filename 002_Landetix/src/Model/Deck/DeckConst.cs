using System.Collections.Generic;

namespace Landetix.Model.Deck
{
	/// <summary>
	/// The user's deck IDs: ten decks the player organizes freely, and two kept for one kind of
	/// battle each and hidden from the normal deck lists (the challenge war field and the limited
	/// war field), which fight with their first unit only.
	/// </summary>
	public static class DeckConst
	{
		public const byte ChallengeWarFieldDeckId = 11;
		public const byte ChallengeWarFieldUnitId = 1;
		public const byte LimitedWarFieldDeckId = 12;

		public static readonly IList<byte> LimitedWarFieldUnitIds = new List<byte> { 1 }.AsReadOnly();

		public static readonly IList<byte> normalDeckIds = new List<byte> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }.AsReadOnly();

		public static readonly IList<byte> HiddenByUserDeckIds = new List<byte> { ChallengeWarFieldDeckId, LimitedWarFieldDeckId }.AsReadOnly();

		public static readonly IList<byte> allDeckIds = new List<byte> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, ChallengeWarFieldDeckId, LimitedWarFieldDeckId }.AsReadOnly();
	}
}
