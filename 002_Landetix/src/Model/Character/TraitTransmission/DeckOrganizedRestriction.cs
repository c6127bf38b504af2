/*
 * A transmission restriction that applies to a character whenever the given DecksModel's
 * IsOrganized returns true for it; Text is the message the caller supplies.
 */
namespace Landetix.Model.Character.TraitTransmission
{
	using Landetix.Model.Deck;

	public class DeckOrganizedRestriction : ITraitTransmissionRestriction
	{
		private DecksModel decks;

		public DeckOrganizedRestriction (string text, DecksModel decks)
		{
			this.Text = text;
			this.decks = decks;
		}

		public string Text { get; private set; }

		public bool IsRestricted (IUserCharacter userCharacter)
		{
			return this.decks.IsOrganized (userCharacter);
		}
	}
}
