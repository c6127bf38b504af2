/*
 * Declares how a deck is filled from candidate characters under a cost ceiling, returned as an
 * IEnumerator for the caller to step through.
 */
using System.Collections;
using System.Collections.Generic;

using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;

namespace Landetix.Model.DeckOrganize.AutoOrganize
{
	public interface IAutoOrganize<T, U, V>
		where T : class, IDeckUnit<U, V>
		where U : class, ILeveledCharacter, IOrganizedInDeck
		where V : class, ILeveledCharacter
	{
		IEnumerator AutoOrganize(IDeck<T, U, V> deck, IList<V> characters, uint allowedCost);
	}
}
