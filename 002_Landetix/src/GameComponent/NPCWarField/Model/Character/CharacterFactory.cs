/*
 * Builds the in-battle character components for a war field. It makes one User component per deck
 * slot from player save data, and one Enemy (or subclass) component per enemy entry. For users, it
 * joins deck entries to owned characters by user character ID, then to character master rows by
 * character ID. It then builds the character model through the shared builders, picks city
 * power-up parameters by attribute, and passes all of it to User.Initialize. Each character gets
 * its own new GameObject named after its slot, and enemies are created generically and initialized
 * through reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Landetix.GameComponent.NPCWarField.Model.Character
{
    public class CharacterFactory
    {
        /// <summary>
        /// Returns users in the same order as userDeckCharacters. Entry IDs must be unique in both
        /// input lists, because the lookup maps are filled with Dictionary.Add, which throws on a
        /// repeated key.
        /// </summary>
        public List<User> CreateUsers(List<Landetix.Dao.PlayerData.UserDeckCharacterDataEntry> userDeckCharacters, List<Landetix.Dao.PlayerData.UserCharacterDataEntry> userCharacters)
        {
            userDeckCharacters.ForEach((Landetix.Dao.PlayerData.UserDeckCharacterDataEntry each) => {
                global::Debug.Log(each.ToString());
            });
            userCharacters.ForEach((Landetix.Dao.PlayerData.UserCharacterDataEntry each) => {
                global::Debug.Log(each.ToString());
            });

            // The master IDs of all owned characters are collected, not only those in the deck, so
            // the master lookup is a single batch query.
            List<uint> characterIDs = new List<uint>();
            userCharacters.ForEach((Landetix.Dao.PlayerData.UserCharacterDataEntry each) => characterIDs.Add(each.CharacterID));
            var characterMaster = TeldaRel.Transaction.HeapManager.Get(typeof(Landetix.Dao.MasterData.CharacterMaster).ToString()) as Landetix.Dao.MasterData.CharacterMaster;
            List<Landetix.Dao.MasterData.CharacterMasterEntry> characterMasterEntries = characterMaster.FindByIDs(characterIDs);
            var characterMasterMap = new Dictionary<uint, Landetix.Dao.MasterData.CharacterMasterEntry>();
            // Keyed by master ID. A master entry missing from the result does not fail here; it
            // surfaces later as the explicit "not exists" exception when a deck slot needs it.
            characterMasterEntries.ForEach((Landetix.Dao.MasterData.CharacterMasterEntry each) => characterMasterMap.Add(each.ID, each));
            characterMasterEntries.ForEach((Landetix.Dao.MasterData.CharacterMasterEntry each) => {
                global::Debug.Log(each.ToString());
            });

            var userCharacterMap = new Dictionary<uint, Landetix.Dao.PlayerData.UserCharacterDataEntry>();
            userCharacters.ForEach((Landetix.Dao.PlayerData.UserCharacterDataEntry each) => userCharacterMap.Add(each.ID, each));

            var cityModel = Landetix.Model.ModelFacade.Get<Landetix.Model.City.CityModel>();
            // Initialize is called with null before the city parameters are read.
            cityModel.Initialize(null);
            Landetix.Model.City.CityModel.CityParams cityParams = cityModel.GetCityParams();
            // Only attribute IDs 2 to 5 have city bonuses. A character with any other AttributeID
            // gets null, which User treats as no city bonus.
            var cityPowerUpParamsByAttribute = new Dictionary<uint, Landetix.Model.City.CityModel.PowerUpParams>(){
                { 2, cityParams.SpearParams },
                { 3, cityParams.HorseParams },
                { 4, cityParams.BowParams },
                { 5, cityParams.GunParams }
            };

            Landetix.Model.Character.CharacterBuilder characterBuilder = new Landetix.Model.Character.CharacterBuilder();

            List<User> characters = new List<User>();
            // The trait strategy and the character type builder are built once and shared by every
            // user character in this call.
            Landetix.Model.Character.Trait.IInheritedTraitSlotStrategy inheritedTraitSlotStrategy = new Landetix.Model.Character.Trait.InheritedTraitSlotStrategyBuilder().Build();
            Landetix.Model.Character.CharacterType.CharacterTypeBuilder characterTypeBuilder = new Landetix.Model.Character.CharacterType.CharacterTypeBuilder();
            userDeckCharacters.ForEach((Landetix.Dao.PlayerData.UserDeckCharacterDataEntry each) => {
                // A deck entry whose UserCharacterID matches no owned character throws
                // KeyNotFoundException from this indexer.
                Landetix.Dao.PlayerData.UserCharacterDataEntry userCharacter = userCharacterMap[each.UserCharacterID];
                if( characterMasterMap.ContainsKey(userCharacter.CharacterID) == false ){
                    string message = string.Format("Character:{0} in UserCharacterDataEntry:{1} not exists", userCharacter.CharacterID, userCharacter.ID);
                    throw new Exception(message);
                }
                Landetix.Dao.MasterData.CharacterMasterEntry characterMasterEntry = characterMasterMap[userCharacter.CharacterID];
                Landetix.Model.Character.CharacterModel characterModel = characterBuilder.BuildByCharacterMaster(characterMasterEntry);
                Landetix.Model.City.CityModel.PowerUpParams? cityPowerUpParams = null;
                if( cityPowerUpParamsByAttribute.ContainsKey(characterModel.AttributeID) == true ){
                    cityPowerUpParams = cityPowerUpParamsByAttribute[characterModel.AttributeID];
                }
                Landetix.Model.Character.UserCharacterModel userCharacterModel = new Landetix.Model.Character.UserCharacterModel(userCharacter, 
                                                                                                                               characterModel, 
                                                                                                                               inheritedTraitSlotStrategy, 
                                                                                                                               Landetix.Model.Character.Trait.TraitModelBuilder.BuildByTraitIDs, 
                                                                                                                               characterTypeBuilder.BuildByID, 
                                                                                                                               characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs, 
                                                                                                                               Landetix.Model.Character.Trait.LeveledResistanceBuilder.BuildByResistanceAndLeveledCharacter);
                var gameObject = new UnityEngine.GameObject();
                // For example, SlotID 3 yields a GameObject named "Character_3". Enemy objects use
                // the same pattern, so names differ only by slot.
                gameObject.name = string.Format("Character_{0}", each.SlotID);
                User newCharacter = gameObject.AddComponent<User>();
                // Stores the deck entry, model and city params; the stat values themselves are
                // derived later in User's getters and PostInitialize.
                newCharacter.Initialize(each, userCharacterModel, cityPowerUpParams);
                characters.Add(newCharacter);
            });
            return characters;
        }

        public List<Enemy> CreateEnemies(List<Landetix.Model.WarField.EnemyCharacter> enemyCharacters)
        {
            List<Enemy> enemys = CreateCharacters<Enemy>(enemyCharacters);
            return enemys;
        }

        /// <summary>
        /// TCharacter is fixed to Enemy or a subclass. Its public Initialize(EnemyCharacter) method
        /// is looked up once by reflection, before the loop.
        /// </summary>
        private List<TCharacter> CreateCharacters<TCharacter>(List<Landetix.Model.WarField.EnemyCharacter> enemyCharacters) where TCharacter : Enemy
        {
            var characters = new List<TCharacter>();
            Type type = typeof(TCharacter);
            MethodInfo initializeMethod = type.GetMethod("Initialize", new System.Type[]{typeof(Landetix.Model.WarField.EnemyCharacter)});
            enemyCharacters.ForEach((Landetix.Model.WarField.EnemyCharacter enemyCharacter) => {
                byte slotID = enemyCharacter.SlotID;
                var gameObject = new UnityEngine.GameObject();
                gameObject.name = string.Format("Character_{0}", slotID);
                // AddComponent with a runtime Type returns a Component, so the result is cast back
                // to TCharacter.
                TCharacter character = gameObject.AddComponent(type) as TCharacter;
                // Passes the enemy entry as the single argument. Because Enemy.Initialize is
                // virtual, an override in TCharacter is the one that runs.
                initializeMethod.Invoke(character, new object[]{enemyCharacter});
                characters.Add(character);
            });
            return characters;
        }
    }
}
