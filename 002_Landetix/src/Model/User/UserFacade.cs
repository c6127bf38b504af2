/*
 * Resets a user's data to defaults. InitializeUserData resets the user model, installs the default
 * facility data and adds the city's bonuses to the user's limits, then rebuilds the character list
 * and deck slots from the default deck map. GetDefaultDeckCharacterIDs reads the same deck map to
 * list the distinct character IDs it contains. Each part is skipped with a warning when its
 * default data is null.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Model.City;
using Landetix.Model.Inventory;

namespace Landetix.Model.User
{
    public class UserFacade
    {
        // 初期化用データ
        private IDictionary defaultFacilityData;
        /// <summary>
        /// Keyed by deck key, then by number within that deck, mapping to the ordered character IDs
        /// for that group.
        /// </summary>
        private IDictionary<byte, IDictionary<byte, IList<uint>>> defaultDeckData;

        public UserFacade (IDictionary defaultFacilityData, IDictionary<byte, IDictionary<byte, IList<uint>>> defaultDeckData)
        {
            this.defaultFacilityData = defaultFacilityData;
            this.defaultDeckData = defaultDeckData;
        }

        /// <summary>
        /// ユーザーデータを初期化する
        /// </summary>
        public void InitializeUserData()
        {
            // 現在のデータを消去しておく
            UserModel userModel = ModelFacade.Get<UserModel>();
            // ResetData runs first, and the city bonuses below are added with += to whatever
            // values it leaves behind.
            userModel.ResetData();

            // 施設情報を初期化
            if (null != defaultFacilityData)
            {
                UserFacilityData facilitiesData = TeldaRel.Transaction.Dao.GetInstance<UserFacilityData>();
                // Facility data is cleared before the single entry built from the defaults is
                // inserted.
                facilitiesData.Clear();
                UserFacilityDataEntry newFacilitiesData = new UserFacilityDataEntry(defaultFacilityData);
                facilitiesData.InsertEntry(newFacilitiesData);

                // 施設情報を反映させる
                CityModel cityModel = ModelFacade.Get<CityModel>();
                CityModel.CityParams cityParams = cityModel.GetCityParams();
                userModel.StaminaMax += cityParams.AddStamina;
                userModel.ItemNum += cityParams.AddItemMax;
                userModel.CharacterNum += cityParams.AddCharacterNum;
                userModel.DeckCostMax += cityParams.AddDeckCostMax;

                // スタミナは回復する
                int staminaDiff = userModel.StaminaMax - userModel.GetCurrentStamina();
                // Stamina is refilled up to the new maximum: with a max of 50 and a current value
                // of 30, 20 is recovered. A current value at or above the max is left alone.
                if (staminaDiff > 0) {
                    userModel.RecoverStamina( userModel.StaminaMax - userModel.GetCurrentStamina() );
                }
            }
            else
            {
                Debug.LogWarning("No default facility data was given.");
            }

            // 初期デッキを指定
            if (null != defaultDeckData)
            {
                CharacterInventory characterInventory = InventoryModel.GetInventory<CharacterInventory>();
                UserDeckCharacterData userDeckCharacterData = TeldaRel.Transaction.Dao.GetInstance<UserDeckCharacterData>();
                UserCharacterData userCharacterData = TeldaRel.Transaction.Dao.GetInstance<UserCharacterData>();
                // Only the character data is cleared; deck entries are fetched or created through
                // GetOrInit and overwritten slot by slot.
                userCharacterData.Clear();

                foreach (byte deckKey in defaultDeckData.Keys)
                {
                    IDictionary<byte, IList<uint>> deckInfo = defaultDeckData[deckKey];
                    foreach (byte number in deckInfo.Keys)
                    {
                        IList<uint> characterIDs = deckInfo[number];
                        // Positions are 1-based and restart for each number: IDs [a, b, c] land in
                        // positions 1, 2 and 3.
                        byte position = 0;
                        foreach (uint characterID in characterIDs)
                        {
                            position++;
                            // Every listed ID gets its own AddEntry call with count 1, so an ID
                            // listed in two slots is added twice. The first returned item supplies
                            // the InstanceID stored in the slot.
                            InventoryItemCharacter inventoryItemCharacter = (InventoryItemCharacter)characterInventory.AddEntry(characterID, 1)[0];

                            // 格納
                            UserDeckCharacterDataEntry userDeckCharacterDataEntry = userDeckCharacterData.GetOrInit(deckKey, number, position);
                            userDeckCharacterDataEntry.UserCharacterID = inventoryItemCharacter.InstanceID;
                        }
                    }
                }
            }
            else
            {
                Debug.LogWarning("No default character ids were given.");
            }
			
			Debug.LogWarning("InitializeUserData");
        }

        /// <summary>
        /// Collects IDs across all decks and numbers; the dictionary keys collapse duplicates, and
        /// a null deck map gives an empty list.
        /// </summary>
        public IList<uint> GetDefaultDeckCharacterIDs()
        {
            IDictionary<uint, bool> results = new Dictionary<uint, bool>();
            if (null != defaultDeckData)
            {
                foreach (byte deckKey in defaultDeckData.Keys)
                {
                    IDictionary<byte, IList<uint>> deckInfo = defaultDeckData[deckKey];
                    foreach (byte number in deckInfo.Keys)
                    {
                        IList<uint> characterIDs = deckInfo[number];
                        foreach (uint characterID in characterIDs)
                        {
                            results[characterID] = true;
                        }
                    }
                }
            }

            return new List<uint>(results.Keys);
        }
    }
}
