/*
 * Builds the two decks of an NPC war field as components on a given GameObject, while their units
 * are created under the stage object. A UnitFactory made from the constructor's unit prefab
 * creates the units. They are sorted by ascending UnitID and handed to the deck's Initialize, and
 * PostInitialize is left to the caller. For the enemy side, units come from the enemy deck built
 * for the war field and are kept only when their area ID is beyond the AreaID stored in the
 * scenario's NPC war field data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.NPCWarField.Model.Player;
using Landetix.GameComponent.NPCWarField.Model.Unit;
using Landetix.Model.Event;
using Landetix.Model.Friend;
using Landetix.Model.User;
using Landetix.GameComponent.Friend;
using Landetix.Model.NPCWarField;

namespace Landetix.GameComponent.NPCWarField.Model.Deck
{
    public class DeckFactory
    {
        private GameObject unitPrefab;

        public DeckFactory(GameObject unitPrefab)
        {
            this.unitPrefab = unitPrefab;
        }

        public User CreateUser(GameObject selfGameObject, GameObject stageGameObject,
                                                          uint side, uint unitMax, List<UserDeckCharacterDataEntry> userDeckCharacters, List<UserCharacterDataEntry> userCharacters)
        {
            UnitFactory unitFactory = new UnitFactory(unitPrefab);
            List<Landetix.GameComponent.NPCWarField.Model.Unit.User> userUnits = unitFactory.CreateUsers(stageGameObject,  side,  unitMax, userDeckCharacters,  userCharacters);

            userUnits.Sort((Landetix.GameComponent.NPCWarField.Model.Unit.User a, Landetix.GameComponent.NPCWarField.Model.Unit.User b) =>
            {
                // Subtracting the IDs as int gives ascending order. For example, IDs 3 and 1 give
                // 2, which places ID 1 first.
                return (int)a.UnitID - (int)b.UnitID;
            });

            User user = selfGameObject.AddComponent<Landetix.GameComponent.NPCWarField.Model.Deck.User>();
            user.Initialize(userUnits);

            return user;
        }

        public Enemy CreateEnemy(GameObject selfGameObject, GameObject stageGameObject, uint scenarioID, uint warFieldID,
            uint side, List<WarFieldEventMasterEntry> warFieldEventMasters)
        {
            Landetix.Model.WarField.EnemyDeckFactory partyAIDeckFactory = new Landetix.Model.WarField.EnemyDeckFactory();
            Landetix.Model.WarField.EnemyDeck partyAIDeck = partyAIDeckFactory.CreateDeck(warFieldID, side, null);
            // Writes the whole enemy deck to the log before filtering.
            Debug.Log(partyAIDeck.ToString());
            Landetix.Model.NPCWarField.UserNPCWarFieldModel userNPCWarFieldModel = new Landetix.Model.NPCWarField.UserNPCWarFieldBuilder().BuildByScenarioID(scenarioID, warFieldID);
            // Keeps only units whose WarFieldAreaID is strictly greater than the stored AreaID.
            // With AreaID 2, units in areas 1 and 2 are dropped and units in areas 3 and up are
            // kept.
            List<Landetix.Model.WarField.EnemyUnit> enemyUnits = partyAIDeck.Units.FindAll((Landetix.Model.WarField.EnemyUnit enemyUnit) => {
                return enemyUnit.WarFieldAreaID > userNPCWarFieldModel.userNPCWarFieldDataEntry.AreaID;} );

            UnitFactory unitFactory = new UnitFactory(unitPrefab);

            List<Landetix.GameComponent.NPCWarField.Model.Unit.Enemy> enemyUnitsPartyAI = unitFactory.CreateEnemies(stageGameObject, enemyUnits, warFieldEventMasters);
            enemyUnitsPartyAI.Sort((Landetix.GameComponent.NPCWarField.Model.Unit.Enemy a, Landetix.GameComponent.NPCWarField.Model.Unit.Enemy b) =>
            {
                // Same ascending UnitID order as the user units.
                return (int)a.UnitID - (int)b.UnitID;
            });

            Landetix.GameComponent.NPCWarField.Model.Deck.Enemy enemy = selfGameObject.AddComponent<Landetix.GameComponent.NPCWarField.Model.Deck.Enemy>();
            enemy.Initialize(enemyUnitsPartyAI);

            return enemy;
        }

    }
}
