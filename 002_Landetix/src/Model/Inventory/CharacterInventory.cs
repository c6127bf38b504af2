/*
 * Keeps a list of owned characters in step with the player's UserCharacterData DAO: one
 * InventoryItemCharacter per DAO entry, matched by entry ID and InstanceID. UpdateList reconciles
 * in both directions, and Items calls it whenever the DAO reports a change. AddEntry and
 * RemoveEntry change the DAO and the list together, so the two stay aligned without a full
 * reconcile. InspectList checks that alignment and throws on the first mismatch.
 */
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using System;
using System.Collections.Generic;
using Landetix.Model.Item;
using UnityEngine;

namespace Landetix.Model.Inventory
{
    public class CharacterInventory : IInventory
    {
        #region fields
        private UserCharacterData characterData;

        private List<IInventoryItem> characterEntryList = new List<IInventoryItem>();
        #endregion

        public CharacterInventory()
        {
            // アイテム情報をロードしておく
            characterData = InventoryModel.GetDao<UserCharacterData>();

            UpdateList();
        }

        public void UpdateList()
        {
            // With no DAO the list is left as it is, which is empty right after construction.
            if(characterData != null)
            {
                // UserCharacterDataから削除されてしまったentryを削除する
                List<uint> removeList = characterEntryList
                    .FindAll(item => characterData.GetEntry(item.InstanceID.ToString()) == null)
                    .ConvertAll(item => item.InstanceID);

                foreach (uint instanceID in removeList)
                {
                    // Removal goes through RemoveEntry, so the DAO removal for that ID also runs.
                    RemoveEntry(instanceID);
                }

                // CharacterInventoryに登録されていないentiryを登録する
                var addList = characterData.GetAllMatchedEntry<UserCharacterDataEntry>
                                (
                                    entory =>
                                    {
                                        // An entry is added only when no list item already has its
                                        // ID, so repeated calls create no duplicates. Example: DAO
                                        // IDs {1,2,3} and list {2,4} leave the list as {2,1,3},
                                        // with 4 removed and 1 and 3 added.
                                        return (characterEntryList.Find(item => item.InstanceID == entory.ID) == null);
                                    }
                                );

                foreach (var ch in addList)
                {
                    characterEntryList.Add(new InventoryItemCharacter(ch));
                }
            }
        }
        
        #region IInventory implements
        public List<IInventoryItem> Items
        {
            get
            {
                // The list is reconciled only when the DAO reports a change; otherwise the cached
                // list is returned as is. Callers get the live list object, not a copy.
                if (characterData.IsChanged)
                {
                    UpdateList();
                }
                
                return characterEntryList;
            }
        }
        
        /// <summary>
        /// ItemEntryCount and ItemCount are equal because each character counts as 1.
        /// </summary>
        public uint ItemEntryCount
        {
            get
            {
                return (uint)characterEntryList.Count;
            }
        }

        public uint ItemCount
        {
            get { return (uint)characterEntryList.Count; }
        }

        public List<IInventoryItem> AddEntry(uint elementID, uint count)
        {
            List<IInventoryItem> ret = new List<IInventoryItem>();
            // One DAO entry and one list item are created per unit, so count 3 adds three separate
            // characters, each with its own ID. Count 0 adds none, but IncrementGetCount is still
            // called with 0.
            for (uint i = 0; i < count; ++i)
            {
                UserCharacterDataEntry newCharacterEntry = new UserCharacterDataEntry(elementID);
                characterData.InsertEntry(newCharacterEntry);
                IInventoryItem newItem = new InventoryItemCharacter(newCharacterEntry);
                characterEntryList.Add(newItem);
                ret.Add(newItem);
                
            }
            
            UserItemCollectionModelUtility.IncrementGetCount(InventoryItemType.Character, elementID, count);
            return ret;
        }

        public IInventoryItem RemoveEntry(uint instanceID)
        {
            // When no item has that InstanceID, nothing changes and null is returned. Otherwise
            // the item is removed from both the DAO and the list and then returned.
            IInventoryItem itemToRemove = characterEntryList.Find(n => n.InstanceID == instanceID);
            if(itemToRemove != null)
            {
                characterData.RemoveMatchedEntries<UserCharacterDataEntry>(n => n.ID == itemToRemove.InstanceID);
                characterEntryList.Remove(itemToRemove);
            }
            
            return itemToRemove;
        }

        /// <summary>
        /// for debug.
        /// </summary>
        public void InspectList()
        {
            // There are two passes. Every list item must have a DAO entry, and then every DAO
            // entry must have a list item.
            foreach (IInventoryItem inventoryItem in characterEntryList)
            {
                if(characterData.GetEntry(inventoryItem.InstanceID.ToString()) == null)
                    throw new Exception(string.Format("InstanceID: {0} was not found on UserCharacterData!", inventoryItem.InstanceID));
            }

            foreach (UserCharacterDataEntry entory in characterData.Entries<UserCharacterDataEntry>())
            {
                if(characterEntryList.Find(item=> entory.ID == item.InstanceID) == null)
                    throw new Exception(string.Format("InstanceID: {0} was not found on CharacterInventory!", entory.ID));
            }
        }
        #endregion
    }
}
