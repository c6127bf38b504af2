/*
 * Builds one PvP unit game object from a deck ID and unit ID. BuildPlayerUnit selects the deck
 * character entries for that deck and unit that have a nonzero user character ID, and creates a
 * child named "Unit" under the root. When entries exist, it attaches a temporary
 * PvpEventPlayerCharacterBuilder to create character children beneath the unit. The PvpCharacter
 * components of those children are handed to a PvpUnit component added to the unit object.
 */
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using Landetix.Model.City;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Model
{
    public class PvpEventPlayerUnitBuilder : GameBehaviour
    {
        public PvpEventPlayerUnitBuilder()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {

        }

        /// <summary>
        /// プレイヤーユニットを構築する
        /// </summary>
        /// <returns>unitGameObject.</returns>
        /// <param name="deckID">Deck I.</param>
        /// <param name="unitID">Unit I.</param>
        public GameObject BuildPlayerUnit(GameObject rootGameObject, byte deckID, byte unitID, Dictionary<uint, CityModel.PowerUpParams> cityPowerUpParamMap)
        {
            UserDeckCharacterData userDeckCharacterDao = (UserDeckCharacterData)TeldaRel.Transaction.HeapManager.Get(typeof(UserDeckCharacterData).ToString());
            var userDeckCharacters = userDeckCharacterDao.GetAllMatchedEntry<UserDeckCharacterDataEntry>(each =>
                {
                    // uint.MinValue is 0, so entries with user character ID 0 (unfilled slots) are
                    // excluded.
                    return (each.DeckID == deckID 
                        && each.UserCharacterID != (long)uint.MinValue
                        && each.UnitID == unitID);
                });

            //ユニットゲームオブジェクトを作成
            GameObject unitGameObject = new GameObject();
            unitGameObject.transform.parent = rootGameObject.transform;
            unitGameObject.name = "Unit";

            //キャラクターを作ってユニットに入れる
            List<IPvpCharacter> characters = new List<IPvpCharacter>();
            // With no matching entries, the builder is skipped and PvpUnit is initialised with an
            // empty list.
            if (userDeckCharacters.Count > 0)
            {
                // The builder derives from GameBehaviour, so it is added as a component, used
                // once, then destroyed; Unity defers Destroy to the end of the frame.
                var playerPartyBuilder = unitGameObject.AddComponent<PvpEventPlayerCharacterBuilder>();
                // The unit object is passed as root, so the characters become children of the
                // unit.
                List<GameObject> characterGameObject = playerPartyBuilder.BuildPlayerCharacters(unitGameObject, userDeckCharacters, cityPowerUpParamMap);
                GameObject.Destroy(playerPartyBuilder);
                characterGameObject.ForEach(go =>
                    {
                        characters.Add(go.GetComponent<PvpCharacter>());
                    });
            }
            // PvpUnit is added only after the characters exist, so Initialize receives the full
            // list.
            PvpUnit unit = unitGameObject.AddComponent<PvpUnit>();
            unit.Initialize(unitID, characters);

            return unitGameObject;
        }
    }
}
