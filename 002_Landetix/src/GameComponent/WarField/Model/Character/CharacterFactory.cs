/*
 * Builds the war-field character components: each character gets its own new GameObject named
 * after its slot, with a User, Enemy or Friend component added and initialized. Player characters
 * are built by joining deck entries to owned characters and to character master data fetched from
 * HeapManager, then wrapping them in a UserCharacterModel. Enemies and friends share one generic
 * path that first groups reserved loot by enemy unit and slot, then hands each character its own
 * loot list. Returned lists keep the order of the input entries.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model.Character;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.City;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Character
{
    public class CharacterFactory
    {
        
        /// <summary>
        /// The deck entries decide which characters are built and in what order; userCharacters
        /// only supplies lookup data, so owned characters that are not in the deck are ignored.
        /// Duplicate IDs in either userCharacters or the master results make Dictionary.Add throw.
        /// </summary>
        public List<User> CreateUsers(List<UserDeckCharacterDataEntry> userDeckCharacters, List<UserCharacterDataEntry> userCharacters, Dictionary<uint, CityModel.PowerUpParams> cityPowerUpParamMap, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings)
        {
            userDeckCharacters.ForEach(delegate (UserDeckCharacterDataEntry each)
            {
                Debug.Log(each.ToString());
            });
            userCharacters.ForEach(delegate (UserCharacterDataEntry each)
            {
                Debug.Log(each.ToString());
            });
            // Master IDs are gathered from every owned character, not only the deck ones, so one
            // FindByIDs call covers all lookups below.
            List<uint> characterIDs = new List<uint>();
            userCharacters.ForEach(delegate (UserCharacterDataEntry each)
            {
                characterIDs.Add(each.CharacterID);
            });
            CharacterMaster characterMaster = HeapManager.Get(typeof(CharacterMaster).ToString()) as CharacterMaster;
            List<CharacterMasterEntry> characterMasterEntries = characterMaster.FindByIDs(characterIDs);
            Dictionary<uint, CharacterMasterEntry> characterMasterMap = new Dictionary<uint, CharacterMasterEntry>();
            characterMasterEntries.ForEach(delegate (CharacterMasterEntry each)
            {
                characterMasterMap.Add(each.ID, each);
            });
            characterMasterEntries.ForEach(delegate (CharacterMasterEntry each)
            {
                Debug.Log(each.ToString());
            });
            Dictionary<uint, UserCharacterDataEntry> userCharacterMap = new Dictionary<uint, UserCharacterDataEntry>();
            userCharacters.ForEach(delegate (UserCharacterDataEntry each)
            {
                userCharacterMap.Add(each.ID, each);
            });
            CharacterBuilder characterBuilder = new CharacterBuilder();
            InheritedTraitSlotStrategyBuilder traitSlotStrategyBuilder = new InheritedTraitSlotStrategyBuilder();
            IInheritedTraitSlotStrategy inheritedTraitSlotStrategy = traitSlotStrategyBuilder.Build();
            CharacterTypeBuilder characterTypeBuilder = new CharacterTypeBuilder();
            List<User> characters = new List<User>();
            userDeckCharacters.ForEach(delegate (UserDeckCharacterDataEntry each)
            {
                // A deck entry whose UserCharacterID is not among userCharacters makes this
                // indexer throw KeyNotFoundException; a missing master entry is reported below
                // with its own message.
                UserCharacterDataEntry character = userCharacterMap[each.UserCharacterID];
                if (!characterMasterMap.ContainsKey(character.CharacterID))
                {
                    string message = string.Format("Character:{0} in UserCharacterDataEntry:{1} not exists", character.CharacterID, character.ID);
                    throw new Exception(message);
                }
                CharacterMasterEntry master = characterMasterMap[character.CharacterID];
                CharacterModel characterModel = characterBuilder.BuildByCharacterMaster(master);
                // City power-ups are keyed by attribute: if the map holds an entry for attribute
                // 3, every deck character whose AttributeID is 3 receives that entry. A null map
                // or a missing key leaves the value null.
                CityModel.PowerUpParams? powerUpParam = null;
                if (cityPowerUpParamMap != null && cityPowerUpParamMap.ContainsKey(characterModel.AttributeID))
                {
                    powerUpParam = cityPowerUpParamMap[characterModel.AttributeID];
                }
                // The model receives builder methods as delegates rather than ready trait, type
                // and resistance models, and every character in this call shares the one
                // trait-slot strategy built above.
                UserCharacterModel userCharacter = new UserCharacterModel(character, characterModel, inheritedTraitSlotStrategy, new Func<IList<uint>, IList<uint>, TraitModel>(TraitModelBuilder.BuildByTraitIDs), new Func<uint, CharacterTypeModel>(characterTypeBuilder.BuildByID), new Func<IList<uint>, IList<CharacterTypeModel.MaturedEffectModel>>(characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs), new Func<IResistance, UserCharacterModel, LeveledResistanceModel>(LeveledResistanceBuilder.BuildByResistanceAndLeveledCharacter));
                // The GameObject is created with no parent, so the caller is in charge of placing
                // and destroying it.
                GameObject gameObject = new GameObject();
                gameObject.name = string.Format("Character_{0}", each.SlotID);
                User user = gameObject.AddComponent<User>();
                user.Initialize(each, userCharacter, powerUpParam, parameterBoostSettings);
                characters.Add(user);
            });
            return characters;
        }

        /// <summary>
        /// Builds one player character straight from saved data, with no master lookup or power-up
        /// handling; the unit and slot IDs come from the caller.
        /// </summary>
        public User CreateUserWithUserCharacterData(UserCharacterData userCharacterData, byte unitID, byte slotID)
        {
            GameObject gameObject = new GameObject();
            gameObject.name = string.Format("Character_{0}", slotID);

            User user = gameObject.AddComponent<User>();
            user.Initialize(userCharacterData, unitID, slotID);
            return user;
        }
        
        public List<Enemy> CreateEnemies(List<EnemyCharacter> enemyCharacters, List<ILootModel> reservedLoots)
        {
            List<Enemy> enemies = CreateCharacters<Enemy>(enemyCharacters, reservedLoots);
            return enemies;
        }

        public List<Friend> CreateFriends(List<EnemyCharacter> enemyCharacters, List<ILootModel> reservedLoots)
        {
            List<Friend> friends = CreateCharacters<Friend>(enemyCharacters, reservedLoots);
            return friends;
        }

        /// <summary>
        /// reservedLoots must not be null because ForEach is called on it directly, while
        /// enemyCharacters may hold characters that have no loot at all.
        /// </summary>
        private List<TCharacter> CreateCharacters<TCharacter>(List<EnemyCharacter> enemyCharacters, List<ILootModel> reservedLoots) where TCharacter : NonUserBase
        {
            // Loot is indexed by WarFieldEnemyUnitID, then SlotID; loots (unit 5, slot 2), (5, 2)
            // and (5, 3) become {5: {2: [first, second], 3: [third]}}.
            Dictionary<uint, Dictionary<byte, List<ILootModel>>> reservedLootMap = new Dictionary<uint, Dictionary<byte, List<ILootModel>>>();
            reservedLoots.ForEach(delegate (ILootModel each)
            {
                UserLootDataEntry lootData = each.UserLootData;
                if (!reservedLootMap.ContainsKey(lootData.WarFieldEnemyUnitID))
                {
                    reservedLootMap.Add(lootData.WarFieldEnemyUnitID, new Dictionary<byte, List<ILootModel>>());
                }
                if (!reservedLootMap[lootData.WarFieldEnemyUnitID].ContainsKey(lootData.SlotID))
                {
                    reservedLootMap[lootData.WarFieldEnemyUnitID].Add(lootData.SlotID, new List<ILootModel>());
                }
                reservedLootMap[lootData.WarFieldEnemyUnitID][lootData.SlotID].Add(each);
            });

            List<TCharacter> characters = new List<TCharacter>();
            Type type = typeof(TCharacter);
            // Initialize is found by reflection because AddComponent(Type) returns a plain
            // Component. The lookup matches the public NonUserBase signature, and Invoke still
            // dispatches to the Enemy or Friend override.
            MethodInfo initializeMethod = type.GetMethod("Initialize", new Type[] { typeof(EnemyCharacter), typeof(List<ILootModel>) });
            enemyCharacters.ForEach(delegate (EnemyCharacter enemyCharacter)
            {
                uint enemyUnitID = enemyCharacter.EnemyUnitID;
                byte slotID = enemyCharacter.SlotID;
                // A character with no reserved loot gets null here, which NonUserBase.Initialize
                // turns into an empty list.
                List<ILootModel> loots = reservedLootMap.ContainsKey(enemyUnitID) && reservedLootMap[enemyUnitID].ContainsKey(slotID) ? reservedLootMap[enemyUnitID][slotID] : null;
                GameObject gameObject = new GameObject();
                gameObject.name = string.Format("Character_{0}", slotID);
                TCharacter character = gameObject.AddComponent(type) as TCharacter;
                initializeMethod.Invoke(character, new object[] { enemyCharacter, loots });
                characters.Add(character);
            });
            return characters;
        }
    }
}
