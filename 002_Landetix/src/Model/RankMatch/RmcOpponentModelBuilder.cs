/*
 * Turns ranked-match opponent data into an RmcOpponentModel from one of two sources: raw search
 * results, or stored opponent data that already carries a name and city power-up parameters. Both
 * paths share BuildRmcOpponentCharacterModel. That method first collects every character's basic
 * type effects into one CharacterTypeEffectApplicationModel. It then builds a per-slot character
 * model that receives the same effect instance and any city power-up for its attribute. Facility
 * master data and the default name are read once in the constructor and reused by every build.
 */
using System.Collections.Generic;
using System;
using Landetix;
using Landetix.Dao;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.City;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using TeldaRel.Transaction;

namespace Landetix.Model.RankMatch
{
    public class RmcOpponentModelBuilder
    {
        private FacilityMaster facilityMasterDao;
        private FacilityLevelMaster facilityLevelMasterDao;
        private string defaultUserName;

        public RmcOpponentModelBuilder()
        {
            // Both masters are looked up by type name in HeapManager, and a lookup that fails or
            // returns another type leaves the field null.
            facilityMasterDao = HeapManager.Get(typeof(FacilityMaster).ToString()) as FacilityMaster;
            facilityLevelMasterDao = HeapManager.Get(typeof(FacilityLevelMaster).ToString()) as FacilityLevelMaster;
            // Search results carry no name, so every searched opponent gets the initial user name.
            defaultUserName = UserModel.InitialUserDataEntry.Name;
        }

        public RmcOpponentModel BuildForOpponentSearchJob(uint playerID, UserMainUnitDataEntry searchedMainUnitData, List<UserFacilityDataEntry> searchedFacilityDataList, bool isRival)
        {            
            // Throws instead of returning null when the searched main unit data is missing, and
            // puts the player ID in the message.
            if (searchedMainUnitData == null) {
                throw new System.Exception("Tried to construct RmcOpponentModel from a user with invalid UserMainUnitData. PlayerID:" + playerID);
            }
            
            // Stays an empty dictionary when no facility list is given, so characters get no city
            // power-up but the model is still built.
            Dictionary<uint, MinimalCityPowerUpParam> cityPowerUpParams = new Dictionary<uint, MinimalCityPowerUpParam>();
            if (searchedFacilityDataList != null) {
                List<IUserFacilityLevel> facilityLevels = new List<IUserFacilityLevel>();
                foreach (UserFacilityDataEntry userFacilityDataEntry in searchedFacilityDataList) {
                    // The cast throws if an entry does not implement IUserFacilityLevel.
                    facilityLevels.Add((IUserFacilityLevel)userFacilityDataEntry);
                }
                CityModel.CityParams cityParams = CityModel.MakeCityParams(facilityLevels, facilityMasterDao, facilityLevelMasterDao);
                cityPowerUpParams = CityModel.GetMinimalCityPowerUpParamsByCityParams(cityParams);
            }
            
            return new RmcOpponentModel(playerID, 
                                        defaultUserName,
                                        searchedMainUnitData.MainUnitStrength,
                                        BuildRmcOpponentCharacterModel(searchedMainUnitData.Characters, cityPowerUpParams),
                                        cityPowerUpParams,
                                        isRival);
        }

        public RmcOpponentModel BuildByOpponentData(UserRankMatchDataEntry.OpponentData opponentData)
        {
            // Every field comes straight from the stored data, including the rival flag and the
            // city power-up parameters.
            return new RmcOpponentModel(opponentData.PlayerID,
                                        opponentData.Name,
                                        opponentData.MainUnitStrength,
                                        BuildRmcOpponentCharacterModel(opponentData.Characters, opponentData.CityPowerUpParams),
                                        opponentData.CityPowerUpParams,
                                        opponentData.IsRival);
        }

        private RmcOpponentUnitModel BuildRmcOpponentCharacterModel(Dictionary<byte, MinimalCharacterData> characters,
                                                                    Dictionary<uint, MinimalCityPowerUpParam> cityPowerUpParams)
        {
            Dictionary<byte, IRmcCharacterModel> rmcCharacterModels = new Dictionary<byte, IRmcCharacterModel>();
            
            // One trait slot strategy is shared by all character models in the unit.
            InheritedTraitSlotStrategyBuilder inheritedTraitSlotStrategyBuilder = new InheritedTraitSlotStrategyBuilder();
            IInheritedTraitSlotStrategy inheritedTraitSlotStrategy = inheritedTraitSlotStrategyBuilder.Build();

            CharacterTypeBuilder characterTypeBuilder = new CharacterTypeBuilder();
            CharacterBuilder characterBuilder = new CharacterBuilder();
            CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel = new CharacterTypeEffectApplicationModel();
            // First pass: collect every character's basic type effects into the shared application
            // model before any character model is built.
            foreach (MinimalCharacterData characterData in characters.Values) {
                CharacterTypeModel characterType = null;
                // An invalid current type ID falls back to the type of the character's base data,
                // looked up by character ID.
                if (!CharacterTypeModel.IsCharacterTypeIDValid(characterData.CharacterCurrentCharacterTypeID)) {
                    characterType = characterBuilder.BuildByCharacterID(characterData.CharacterID).CharacterTypeModel;
                }
                else {
                    characterType = characterTypeBuilder.BuildByID(characterData.CharacterCurrentCharacterTypeID);
                }

                // effect of character type
                foreach (ICharacterTypeEffect typeEffect in characterType.BasicEffects) {
                    characterTypeEffectApplicationModel.CharacterTypeEffects.Add(typeEffect);
                }
            }
            
            // Second pass: builds one model per slot and keeps the slot key from the input
            // dictionary.
            foreach (KeyValuePair<byte,MinimalCharacterData> kv in characters) {
                byte characterSlotID = kv.Key;
                MinimalCharacterData characterData = kv.Value;

                uint characterTypeID = characterData.CharacterCurrentCharacterTypeID;
                // Repeats the first pass's fallback so the stored type ID matches the type whose
                // effects were collected.
                if (!CharacterTypeModel.IsCharacterTypeIDValid(characterTypeID)) {
                    characterTypeID = characterBuilder.BuildByCharacterID(characterData.CharacterID).CharacterTypeID;
                }

                RmcOpponentCharacterModel characterModel = new RmcOpponentCharacterModel(characterData.CharacterID, characterData.CharacterExp,
                                                                                         characterData.CharacterLuck, characterData.CharacterLimitBreakLevel,
                                                                                        characterTypeID, characterData.CharacterMaturedCharacterTypeIDs,
                                                                                         characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs(characterData.CharacterMaturedCharacterTypeIDs),
                                                                                         characterSlotID,
                                                                                         characterData.InheritedTraits,
                                                                                         inheritedTraitSlotStrategy,
                                                                                         TraitModelBuilder.BuildByTraitIDs,
                                                                                         characterTypeEffectApplicationModel);

                // Power-ups are keyed by attribute ID. A character whose attribute has no entry,
                // or a null dictionary, keeps its default CityPowerUpParams.
                if (cityPowerUpParams != null && cityPowerUpParams.ContainsKey(characterModel.AttributeID)) {
                    MinimalCityPowerUpParam minimalCityPowerUpParam = cityPowerUpParams[characterModel.AttributeID];
                    characterModel.CityPowerUpParams = CityModel.ConvertMinimalCityPowerUpParamToPowerUpParams(minimalCityPowerUpParam);
                }
                
                rmcCharacterModels.Add(characterSlotID, characterModel);
            }
            
            // The unit holds the same effect model that every character references.
            RmcOpponentUnitModel unitModel = new RmcOpponentUnitModel(rmcCharacterModels, characterTypeEffectApplicationModel);
            return unitModel;
        }

    

    }
}
