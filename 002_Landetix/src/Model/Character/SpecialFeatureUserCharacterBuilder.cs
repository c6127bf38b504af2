/*
 * Builds SpecialFeatureUserCharacterModel lists by pairing each user character with the special
 * features its character has in one or more events. Every public entry point turns its input into
 * two lists and hands both to BuildByEventIdsAndUserCharacters, which does all the work. The first
 * list holds event IDs, or is null. The second holds user characters. The two helper builders are
 * created once in the constructor and reused for every call.
 */
using System.Collections.Generic;











using Landetix.Model.SpecialFeature;








using Landetix.Model.SpecialFeature.Character;

























































namespace Landetix.Model.Character
{
public class SpecialFeatureUserCharacterBuilder 
{
    UserCharacterBuilder userCharacterBuilder;
    CharacterSpecialFeatureBuilder specialFeatureBuilder;
    
    public SpecialFeatureUserCharacterBuilder() 
    {
        userCharacterBuilder = new UserCharacterBuilder();
        specialFeatureBuilder = new CharacterSpecialFeatureBuilder();
    }
    
    /// <summary>
    /// A null eventID becomes a null event list, so the resulting models get no event containers
    /// and no selected context.
    /// </summary>
    public IList<SpecialFeatureUserCharacterModel> BuildByEventIDAndCharacterIds
        (int? eventID, IList<uint> characterIds)
    {
        return BuildByEventIdsAndUserCharacters(
            eventID == null ? null : new List<int>{ (int) eventID },
            userCharacterBuilder.BuildByIds(characterIds)
        );
    }
    
    /// <summary>
    /// Wraps the single character in a one-element list and returns the first result. The main
    /// method adds exactly one model per input character, so index 0 exists.
    /// </summary>
    public SpecialFeatureUserCharacterModel BuildByEventIDAndUserCharacter
        (int? eventID, UserCharacterModel userCharacter)
    {
        return BuildByEventIdsAndUserCharacters(
            eventID == null ? null : new List<int>{ (int) eventID },
            new List<UserCharacterModel>{ userCharacter }
        )[0];
    }
    
    public IList<SpecialFeatureUserCharacterModel> BuildAllByEventID(int? eventID)
    {
        return BuildByEventIdsAndUserCharacters(
            eventID == null ? null : new List<int>{ (int) eventID },
            userCharacterBuilder.BuildAll(null)
        );
    }
    
    public SpecialFeatureUserCharacterModel BuildByEventIdsAndUserCharacter
            (IList<int> eventIds, UserCharacterModel userCharacter)
    {
        return BuildByEventIdsAndUserCharacters(
            eventIds, new List<UserCharacterModel>{ userCharacter }
        )[0];
    }

    public IList<SpecialFeatureUserCharacterModel> BuildAllAllowedInDeckByEventIds
            (IList<int> eventIds)
    {
        return BuildByEventIdsAndUserCharacters(
            eventIds, userCharacterBuilder.BuildAllAllowedInDeck()
        );
    }

    /// <summary>
    /// For each character, builds one EventSpecialFeatureContainerModel per event ID, in the order
    /// given, from the features that event grants that character. Models are returned in the same
    /// order as the input characters.
    /// </summary>
    public IList<SpecialFeatureUserCharacterModel> BuildByEventIdsAndUserCharacters
            (IList<int> eventIds, IList<UserCharacterModel> userCharacters)
    {
        IList<SpecialFeatureUserCharacterModel> models
            = new List<SpecialFeatureUserCharacterModel>();
        
        IList<ISpecialFeatureContainer> specialFeatureContainerModels;
        IList<ISpecialFeature> specialFeatures = null;
        
        foreach(UserCharacterModel userCharacter in userCharacters)
        {
            specialFeatureContainerModels
                = new List<ISpecialFeatureContainer>();
            
            // A null event list skips this loop, giving the model an empty container list.
            if(eventIds != null)
            foreach(int eventID in eventIds)
            {
                specialFeatures = specialFeatureBuilder
                    .BuildByCharacterIDAndEventID
                        (eventID, userCharacter.CharacterID);
                
                specialFeatureContainerModels.Add
                    (new EventSpecialFeatureContainerModel
                        (eventID, specialFeatures)
                        );
            }
            
            SpecialFeatureUserCharacterModel model
                = new SpecialFeatureUserCharacterModel
                    (userCharacter, specialFeatureContainerModels);
            
            // That event is selected as the model's context only when exactly one event is given.
            // With zero or several events, no context is selected here.
            if(eventIds != null && eventIds.Count == 1)
            {
                model.SelectContext
                    (new EventSpecialFeatureSelector(eventIds[0]));
            }
                            
            models.Add(model);
        }
        
        return models;
    }
}
}
