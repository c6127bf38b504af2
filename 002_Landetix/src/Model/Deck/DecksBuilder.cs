/*
 * Wraps a byte-keyed map of user decks in a DecksModel by passing the map straight to its
 * constructor.
 */
using System.Collections.Generic;

namespace Landetix.Model.Deck
{
	public class DecksBuilder
	{
		public DecksModel BuildByDeckMap(IDictionary<byte, UserDeckModel> deckMap)
		{
			return new DecksModel(deckMap);
		}
	}
}
