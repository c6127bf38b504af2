/*
 * Builds SpecialFeatureCharacterModel wrappers, giving each character one event container per
 * requested event id. The id-based entry loads CharacterModel objects through CharacterBuilder and
 * then takes the same path as the model-based entry. That path pairs each character with feature
 * lists from CharacterSpecialFeatureBuilder and selects a context only when there is a single
 * event id.
 */
using System.Collections;
using System.Collections.Generic;


using Landetix.Model.SpecialFeature;
using Landetix.Model.SpecialFeature.Character;

using Landetix.Model.Character.Trait;


namespace Landetix.Model.Character
{
	public class SpecialFeaturedCharacterBuilder
	{
        private CharacterBuilder characterBuilder;
        private CharacterSpecialFeatureBuilder specialFeatureBuilder;

        public SpecialFeaturedCharacterBuilder() 
        {
            characterBuilder = new CharacterBuilder();
            specialFeatureBuilder = new CharacterSpecialFeatureBuilder();
        }

        public IList<SpecialFeatureCharacterModel> BuildByEventIdsAndCharacterIds(IList<int> eventIds, IList<uint> characterIds)
        {
            IList<CharacterModel> characters = this.characterBuilder.BuildByCharacterIDs(characterIds);
            return this.BuildByEventIdsAndCharacters(eventIds, characters);
        }

        public IList<SpecialFeatureCharacterModel> BuildByEventIdsAndCharacters(IList<int> eventIds, IList<CharacterModel> characters)
        {
            IList<SpecialFeatureCharacterModel> models = new List<SpecialFeatureCharacterModel>();
            IList<ISpecialFeatureContainer> containers;
            IList<ISpecialFeature> features = null;
            SpecialFeatureCharacterModel model;
            foreach (CharacterModel character in characters)
            {
                // A fresh list for each character, so containers are never shared between models;
                // with null eventIds it stays empty.
                containers = new List<ISpecialFeatureContainer>();
                if (eventIds != null)
                {
                    foreach (int eventId in eventIds)
                    {
                        // Containers follow the order of eventIds, and a duplicate id adds a
                        // duplicate container; AcrossContexts lookups favour the earlier ids.
                        features = this.specialFeatureBuilder.BuildByCharacterIDAndEventID(eventId, character.CharacterID);
                        containers.Add(new EventSpecialFeatureContainerModel(eventId, features));
                    }
                }

                model = new SpecialFeatureCharacterModel(character, containers);

                // With exactly one event id, the model gets an EventSpecialFeatureSelector built
                // from that id. With zero or several ids nothing is selected until the caller
                // calls SelectContext, so SpecialFeatures stays empty.
                if (eventIds != null && eventIds.Count == 1)
                {
                    model.SelectContext(new EventSpecialFeatureSelector(eventIds[0]));
                }
                models.Add(model);
            }
            return models;
        }
    }
}
