/*
 * Wires a default TraitTransmissionFacade from three parts: a model from TraitTransmissionBuilder,
 * the default restriction list for the given decks, and a new favorite detector. The restriction
 * list creates its own separate favorite detector instance.
 */
using System.Collections.Generic;
using Landetix.Model.Deck;

namespace Landetix.Model.Character.TraitTransmission
{
	public class TraitTransmissionFacadeBuilder
	{
		public TraitTransmissionFacadeBuilder ()
		{
		}

		public TraitTransmissionFacade BuildDefault (DecksModel decks)
		{
			ITraitTransmissionModel traitTransmissionModel = new TraitTransmissionBuilder ().BuildDefault ();
			IList<ITraitTransmissionRestriction> restrictions = new TraitTransmissionRestrictionBuilder (decks).BuildDefault ();
			FavoriteCharacterDetectionModel favoriteCharacterDetectionModel = new FavoriteCharacterDetectionModel ();
			return new TraitTransmissionFacade (traitTransmissionModel, restrictions, favoriteCharacterDetectionModel);
		}
	}
}
