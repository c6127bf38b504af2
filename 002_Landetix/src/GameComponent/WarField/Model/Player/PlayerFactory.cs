/*
 * Builds the three kinds of war-field player (user, enemy and friend) as components added to a
 * given GameObject. Each Create method first has a new DeckFactory, sharing this factory's unit
 * prefab, build the matching deck, then adds the player component and passes it that deck. For the
 * user side the method also attaches rank-based skills, an optional GemHandler and a helper
 * selector. It then creates one child GameObject per friend helper and registers each helper with
 * the player's Statistic. The helpers come either from FriendCharacterModel objects or, when none
 * are given, from key/value dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.City;
using Landetix.Model.Friend;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using Landetix.GameComponent.WarField.Model.Character;
using Landetix.GameComponent.WarField.Model.Skill;
using UserCharacterData = Landetix.GameComponent.WarField.Model.Character.UserCharacterData;
using Landetix.GameComponent.WarField.Model.Deck;

namespace Landetix.GameComponent.WarField.Model.Player {
    /// <summary>
    /// Holds no state besides the prefab, so one factory can create several players; each call
    /// makes its own DeckFactory.
    /// </summary>
    public class PlayerFactory {
        /// <summary>
        /// Prefab handed to every DeckFactory this class creates, for building unit objects.
        /// </summary>
        private GameObject unitPrefab;

        public PlayerFactory(GameObject unitPrefab) {
            this.unitPrefab = unitPrefab;
        }

        /// <summary>
        /// Steps run in a fixed order: deck, skills, User component, GemHandler, helper selector,
        /// then helpers. The User is initialized with the deck and skills before any helper is
        /// reported to its Statistic. helperCharacters takes priority; helperCharacterDicts is read
        /// only when helperCharacters is null or empty.
        /// </summary>
        public User CreateUser(GameObject selfGameObject, GameObject stageGameObject, uint side, uint unitMax, List<UserDeckCharacterDataEntry> userDeckCharacters, List<UserCharacterDataEntry> userCharacters, int userRank, uint winConditionType, string winConditionText, List<ILootModel> reservedLoots, List<WarFieldEventMasterEntry> warFieldEventMasters, List<UserWarFieldEventPreLotDataEntry> userWarFieldEventPreLotDataList, List<UserWarFieldEventTriggerLotDataEntry> userWarFieldEventTriggerLotDataList, List<FriendCharacterModel> helperCharacters, List<Dictionary<string, object>> helperCharacterDicts, Dictionary<uint, CityModel.PowerUpParams> cityPowerUpParamMap, bool enableContinue, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings) {
            var deckFactory = new DeckFactory(unitPrefab);
            Deck.User deck = deckFactory.CreateUser(selfGameObject, stageGameObject, side, unitMax, userDeckCharacters, userCharacters, cityPowerUpParamMap, parameterBoostSettings);

            List<Landetix.GameComponent.WarField.Model.Skill.User> skills = new SkillFactory().CreateUsers(userRank);
            // Makes the skill objects children of the player object so they sit under it in the
            // hierarchy.
            skills.ForEach(skill => { skill.gameObject.transform.parent = selfGameObject.transform; });

            User instance = selfGameObject.AddComponent<User>();
            instance.Initialize(side, deck, skills, winConditionType, winConditionText, reservedLoots, warFieldEventMasters, userWarFieldEventPreLotDataList, userWarFieldEventTriggerLotDataList, cityPowerUpParamMap);

            // The GemHandler component is added only when continuing is enabled; otherwise the
            // player has none.
            if (enableContinue) {
                GemHandler gemHandler = instance.gameObject.AddComponent<GemHandler>();
                gemHandler.Initialize();
            }

            // The selector is added for every user player, even when no helpers are given.
            UserHelperCharacterSelector sel = selfGameObject.AddComponent<UserHelperCharacterSelector>();
            sel.Initialize(instance);

            //フレンドヘルパーの初期化
            if (helperCharacters != null && helperCharacters.Count > 0) {
                //フレンドヘルパーがいる場合はそのオブジェクトを使用
                int index = 0;
                // index starts at 0 and follows list order, so the first helper is named
                // HelperCharacter_0 and is given index 0.
                helperCharacters.ForEach(helperCharacterModel => {
                    GameObject helperCharacterGameObject = new GameObject();
                    helperCharacterGameObject.transform.parent = selfGameObject.transform;
                    helperCharacterGameObject.name = string.Format("HelperCharacter_{0}", index);
                    uint characterID = helperCharacterModel.AttributeID;
                    CityModel.PowerUpParams? powerUpParams = null;

                    // cityPowerUpParamMap is read here without a null check, so it must be
                    // non-null whenever helpers are given. A character with no entry gets null
                    // power-up params.
                    if (cityPowerUpParamMap.ContainsKey(characterID)) {
                        powerUpParams = cityPowerUpParamMap[characterID];
                    }

                    UserCharacterData characterData = new UserCharacterData(helperCharacterModel, powerUpParams);

                    UserHelperCharacter userHelperCharacter = helperCharacterGameObject.AddComponent<UserHelperCharacter>();
                    userHelperCharacter.Initialize(index, characterData, helperCharacterModel.OwnerPlayerID, helperCharacterModel.IsOwnerFriend);

                    // Statistic.AddHelper appends, so the helper's position in the Statistic list
                    // matches this index, which RecordHelperJoin relies on.
                    instance.Statistic.AddHelper(userHelperCharacter, helperCharacterModel.OwnerPlayerID);

                    index++;
                } );
            } else if (helperCharacterDicts != null && helperCharacterDicts.Count > 0) {
                //フレンドヘルパーがいない場合は辞書データから生成
                foreach (Dictionary<string, object> h in helperCharacterDicts) {
                    // Entries without an "Index" key are skipped and create no object.
                    if(!h.ContainsKey("Index")) {continue;}
                    // The value is converted through ToString, so both boxed numbers and numeric
                    // strings work; anything else makes int.Parse throw.
                    int index = int.Parse(h["Index"].ToString());
                    GameObject helperCharacterGameObject = new GameObject();
                    helperCharacterGameObject.transform.parent = selfGameObject.transform;
                    helperCharacterGameObject.name = string.Format("HelperCharacter_{0}", index);
                    UserHelperCharacter userHelperCharacter = helperCharacterGameObject.AddComponent<UserHelperCharacter>();
                    userHelperCharacter.Initialize(h, cityPowerUpParamMap);
                    // The owner ID is read back from the helper after Initialize has filled it
                    // from the dictionary.
                    instance.Statistic.AddHelper(userHelperCharacter, userHelperCharacter.OwnerPlayerID);
                }
            }

            return instance;
        }

        /// <summary>
        /// Builds the enemy deck, then adds the Enemy component and initializes it with that deck,
        /// the event data and the user's win condition type.
        /// </summary>
        public Enemy CreateEnemy(GameObject selfGameObject, GameObject stageGameObject, uint warFieldID, uint side, List<WarFieldEventMasterEntry> warFieldEventMasters, List<UserWarFieldEventPreLotDataEntry> userWarFieldEventPreLotDataList, List<UserWarFieldEventTriggerLotDataEntry> userWarFieldEventTriggerLotDataList, uint userWinConditionType, List<ILootModel> reservedLoots, WarFieldEnemyUnitSet unitSet, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings) {
            var deckFactory = new DeckFactory(unitPrefab);
            Deck.Enemy deck = deckFactory.CreateEnemy(selfGameObject, stageGameObject, warFieldID, side, warFieldEventMasters, reservedLoots, unitSet, parameterBoostSettings);

            Enemy instance = selfGameObject.AddComponent<Enemy>();
            instance.Initialize(side, deck, warFieldEventMasters, userWarFieldEventPreLotDataList, userWarFieldEventTriggerLotDataList, userWinConditionType);
            return instance;
        }

        /// <summary>
        /// Same as CreateEnemy but for an allied side; masterSide may be null and is passed through
        /// to Friend.Initialize unchanged.
        /// </summary>
        public Friend CreateFriend(GameObject selfGameObject, GameObject stageGameObject, uint warFieldID, uint side, List<WarFieldEventMasterEntry> warFieldEventMasters, List<UserWarFieldEventPreLotDataEntry> userWarFieldEventPreLotDataList, List<UserWarFieldEventTriggerLotDataEntry> userWarFieldEventTriggerLotDataList, uint? masterSide, uint winConditionType, List<ILootModel> reservedLoots, WarFieldEnemyUnitSet unitSet, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings) {
            var deckFactory = new DeckFactory(unitPrefab);
            Deck.Friend deck = deckFactory.CreateFriend(selfGameObject, stageGameObject, warFieldID, side, warFieldEventMasters, reservedLoots, unitSet, parameterBoostSettings);

            Friend instance = selfGameObject.AddComponent<Friend>();
            instance.Initialize(side, deck, warFieldEventMasters, userWarFieldEventPreLotDataList, userWarFieldEventTriggerLotDataList, masterSide, winConditionType);

            return instance;
        }
    }
}
