/*
 * Wraps records of the player's item collection data in UserItemCollectionModel objects: one
 * record by type and element ID, all records, all records of one type, or all records of a given
 * data object. All but the last fetch the shared collection data from HeapManager by type name.
 */
namespace Landetix.Model.Item {
    using TeldaRel;
    using TeldaRel.Transaction;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;
    using System.Collections.Generic;

    public class UserItemCollectionModelBuilder {
        
        public UserItemCollectionModelBuilder() {
        }

        public UserItemCollectionModel Build(InventoryItemType itemType, uint elementID, bool bCreateIfNotFound = false)
        {
            UserItemCollectionData userItemCollectionData = (UserItemCollectionData)HeapManager.Get(typeof(UserItemCollectionData).ToString());

            // Records are keyed by the type's master data name plus the element ID, and with
            // bCreateIfNotFound set, FindRecord is asked to create a missing record.
            var entry = userItemCollectionData.FindRecord(itemType.MasterDataName, elementID, bCreateIfNotFound);
            // A null record, such as one from a lookup without creation that finds nothing, gives
            // null rather than an empty model.
            if (entry == null)
            {
                return null;
            }

            return new UserItemCollectionModel(entry);
        }

        public List<UserItemCollectionModel> BuildAll()
        {
            List<UserItemCollectionModel> models = new List<UserItemCollectionModel>();

            UserItemCollectionData userItemCollectionData = (UserItemCollectionData)HeapManager.Get(typeof(UserItemCollectionData).ToString());

            // Each record gets its own model, in the order FindAllRecords yields them.
            var entryList = userItemCollectionData.FindAllRecords();
            foreach (var entry in entryList)
            {
                models.Add(new UserItemCollectionModel(entry));
            }

            return models;
        }

        public List<UserItemCollectionModel> BuildAllOfType(InventoryItemType itemType)
        {
            List<UserItemCollectionModel> models = new List<UserItemCollectionModel>();

            UserItemCollectionData userItemCollectionData = (UserItemCollectionData)HeapManager.Get(typeof(UserItemCollectionData).ToString());

            var entryList = userItemCollectionData.FindRecordsOfType(itemType.MasterDataName);
            foreach (var entry in entryList)
            {
                models.Add(new UserItemCollectionModel(entry));
            }

            return models;
        }

        /// <summary>
        /// Uses the given data object instead of the shared one, so records not held by HeapManager
        /// can be wrapped too.
        /// </summary>
        public List<UserItemCollectionModel> BuildByUserItemCollectionData(UserItemCollectionData data)
        {
            List<UserItemCollectionModel> models = new List<UserItemCollectionModel>();

            var entryList = data.FindAllRecords();
            foreach (var entry in entryList)
            {
                models.Add(new UserItemCollectionModel(entry));
            }

            return models;
        }
    }
}
