/*
 * Builds the default restriction list in a fixed order: deck organization, protected, favorite,
 * then level max. Each restriction gets a localized message looked up by key, and this order is
 * the order in which violations are reported.
 */
using System.Collections.Generic;
using Landetix.Model.Deck;
using TeldaRel.Localize;

namespace Landetix.Model.Character.TraitTransmission
{
	public class TraitTransmissionRestrictionBuilder
	{
		private DecksModel decks;

		public TraitTransmissionRestrictionBuilder (DecksModel decks)
		{
			this.decks = decks;
		}

		public IList<ITraitTransmissionRestriction> BuildDefault ()
		{
			IList<ITraitTransmissionRestriction> restrictions = new List<ITraitTransmissionRestriction> ();
			restrictions.Add (new DeckOrganizedRestriction (Text.Get ("character_trait_transmission.restrictions.organized"), decks));
			restrictions.Add (new ProtectedRestriction (Text.Get ("character_trait_transmission.restrictions.protected")));
			// The favorite restriction gets its own detector instance, separate from the one the
			// facade holds.
			restrictions.Add (new FavoriteRestriction (Text.Get ("character_trait_transmission.restrictions.favorite"), new FavoriteCharacterDetectionModel ()));
			restrictions.Add (new CharacterLevelMaxRestriction (Text.Get ("character_trait_transmission.restrictions.level_max")));
			return restrictions;
		}
	}
}
