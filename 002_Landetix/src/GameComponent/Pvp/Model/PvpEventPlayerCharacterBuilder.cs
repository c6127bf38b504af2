/*
 * Turns deck slot entries into PvP character game objects. BuildPlayerCharacters collects the user
 * character IDs from the deck entries. It loads the matching user characters, then their character
 * masters, from the transaction heap, and indexes both by ID. For each deck entry it builds a
 * UserCharacterModel and creates a child of the given root named after the slot. It then attaches
 * PvpCharacter and PvpUserCharacter components, both initialised with that model. City power-up
 * parameters are picked per character by attribute ID. Deck entries without a loaded user
 * character are skipped, while a missing master raises an exception.
 */
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.City;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Model
{
    public class PvpEventPlayerCharacterBuilder : GameBehaviour
    {
        public PvpEventPlayerCharacterBuilder()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {

        }

        /// <summary>
        /// プレイヤーキャラクターを構築する
        /// </summary>
        /// <returns>Character game objects.</returns>
        /// <param name="userDeckCharacters">User deck characters.</param>
        public List<GameObject> BuildPlayerCharacters(GameObject rootGameObject, List<UserDeckCharacterDataEntry> userDeckCharacters, Dictionary<uint, CityModel.PowerUpParams> cityPowerUpParamMap)
        {
            //userCharacterByIDとcharacterMasterMapを取る
            HashSet<uint> userCharacterIDSet = new HashSet<uint>();
            // A set, so a user character ID that appears in several deck entries becomes a single
            // lookup key.
            userDeckCharacters.ForEach(each =>
                {
                    userCharacterIDSet.Add(each.UserCharacterID);
                });

            UserCharacterData userCharacterDao = (UserCharacterData)TeldaRel.Transaction.HeapManager.Get(typeof(UserCharacterData).ToString());
            // Only user characters whose ID is in the deck set are loaded.
            var userCharacters = userCharacterDao.GetAllMatchedEntry<UserCharacterDataEntry>(x =>
                {
                    return userCharacterIDSet.Contains(x.ID);
                });
            Dictionary<uint, UserCharacterDataEntry> userCharacterByID = new Dictionary<uint, UserCharacterDataEntry>();
            // Dictionary.Add throws if two loaded entries share an ID, so IDs are expected to be
            // unique here.
            userCharacters.ForEach(each =>
                {
                    userCharacterByID.Add(each.ID, each);
                });
            // Two user characters built on the same master character add that master ID twice; the
            // list is passed to FindByIDs as is.
            List<uint> characterIDs = new List<uint>();
            userCharacters.ForEach(each =>
                {
                    characterIDs.Add(each.CharacterID);
                });

            CharacterMaster characterMasterDao = (CharacterMaster)TeldaRel.Transaction.HeapManager.Get(typeof(CharacterMaster).ToString());
            var characterMasters = characterMasterDao.FindByIDs(characterIDs);
            // As above, Add throws if the same master ID appears twice in the result.
            Dictionary<uint, CharacterMasterEntry> characterMasterMap = new Dictionary<uint, CharacterMasterEntry>();
            characterMasters.ForEach(each =>
                {
                    characterMasterMap.Add(each.ID, each);
                });

            // These builders and the trait slot strategy are created once and shared by every
            // character built in the loop.
            CharacterBuilder characterBuilder = new CharacterBuilder();
            IInheritedTraitSlotStrategy inheritedTraitSlotStrategy = (new InheritedTraitSlotStrategyBuilder()).Build();
            CharacterTypeBuilder characterTypeBuilder = new CharacterTypeBuilder();

            List<GameObject> characters = new List<GameObject>();
            //Pvpはバフデバフ未対応（9/2までの実装）なのでPvpCharacterModelへは変換しない
            userDeckCharacters.ForEach(userDeckCharacter =>
                {
                    // A deck entry whose user character was not loaded is skipped silently, so the
                    // returned list can be shorter than userDeckCharacters.
                    if (userCharacterByID.ContainsKey(userDeckCharacter.UserCharacterID))
                    {
                        UserCharacterDataEntry userCharacter = userCharacterByID[userDeckCharacter.UserCharacterID];

                        // A missing master aborts the whole build, and objects already created for
                        // earlier slots stay under the root.
                        if (!characterMasterMap.ContainsKey(userCharacter.CharacterID))
                        {
                            string exceptionString = string.Format("Character:{0} in UserCharacterDataEntry:{1} not exists", userCharacter.CharacterID, userCharacter.ID);
                            throw new Exception(exceptionString);
                        }
                        CharacterMasterEntry characterMaster = characterMasterMap[userCharacter.CharacterID];
                        CharacterModel characterModel = characterBuilder.BuildByCharacterMaster(characterMaster);
                        CityModel.PowerUpParams? powerUpParams = null;
                        // With a null map, or no entry for the character's attribute ID,
                        // powerUpParams stays null and is passed on as null.
                        if (cityPowerUpParamMap != null && cityPowerUpParamMap.ContainsKey(characterModel.AttributeID))
                        {
                            powerUpParams = cityPowerUpParamMap[characterModel.AttributeID];
                        }

                        // The model gets builder methods as delegates rather than prebuilt traits,
                        // types and resistances.
                        UserCharacterModel userCharacterModel = new UserCharacterModel(
                            userCharacter,
                            characterModel,
                            inheritedTraitSlotStrategy,
                            TraitModelBuilder.BuildByTraitIDs,
                            characterTypeBuilder.BuildByID,
                            characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs,
                            LeveledResistanceBuilder.BuildByResistanceAndLeveledCharacter
                        );

                        //ゲームオブジェクトにアタッチ
                        GameObject characterGameObject = new GameObject();
                        // Parenting under the root groups all characters in the hierarchy below
                        // the caller's object.
                        characterGameObject.transform.parent = rootGameObject.transform;
                        // Named by slot, for example slot 3 gives "Character_3".
                        characterGameObject.name = string.Format("Character_{0}", userDeckCharacter.SlotID);

                        // The list holds game objects, not components; callers fetch PvpCharacter
                        // with GetComponent.
                        PvpCharacter player = characterGameObject.AddComponent<PvpCharacter>();
                        player.Initialize(userDeckCharacter, userCharacterModel, powerUpParams);
                        characters.Add(characterGameObject);

                        // PvpUserCharacter gets the same UserCharacterModel instance as
                        // PvpCharacter above.
                        PvpUserCharacter userCharacter_ = characterGameObject.AddComponent<PvpUserCharacter>();
                        userCharacter_.Initialize(userCharacterModel);
                    }
                });
            // The order follows userDeckCharacters, minus the skipped entries.
            return characters;
        }
    }
}
