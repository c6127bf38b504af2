using System.Collections.Generic;

namespace Landetix.Model.Deck
{
	/// <summary>
	/// Lists of the user's deck IDs that the deck carousels mark. Nothing in the project fills
	/// them (no data, server answer or caller names their decks), so each starts empty.
	/// </summary>
	public class UserDeckListModel
	{
		public IList<byte> ChodomnmeDeckIds { get; private set; }
		public IList<byte> ChodombmeDeckIds { get; private set; }
		public IList<byte> HiddenByCostDeckIds { get; private set; }

		public UserDeckListModel()
		{
			ChodomnmeDeckIds = new List<byte>();
			ChodombmeDeckIds = new List<byte>();
			HiddenByCostDeckIds = new List<byte>();
		}
	}
}
