/*
 * Finds or creates the player's capture history record for a war field enemy and wraps it in a
 * model. The data store is fetched from HeapManager once per builder instance, and removal deletes
 * records by enemy ID.
 */
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;
using UnityEngine;

namespace Landetix.Model.WarField.Preparation
{
    public class UserEnemyCaptureHistoryModelBuilder
    {
        UserEnemyCaptureHistoryData dao;

        public UserEnemyCaptureHistoryModelBuilder()
        {
            this.dao = (Landetix.Dao.PlayerData.UserEnemyCaptureHistoryData)HeapManager.Get(typeof(Landetix.Dao.PlayerData.UserEnemyCaptureHistoryData).ToString());
        }
		
        public UserEnemyCaptureHistoryModel BuildByWarFieldEnemyID(uint warFieldEnemyID)
        {
            UserEnemyCaptureHistoryDataEntry entry = dao.FindByWarFieldEnemyID(warFieldEnemyID);
            // On a miss, a fresh record for this ID is inserted into the store before wrapping, so
            // the model never wraps a null entry.
            if (entry == null)
            {
                entry = new UserEnemyCaptureHistoryDataEntry(warFieldEnemyID);
                dao.InsertEntry(entry);
            }
            return new UserEnemyCaptureHistoryModel(entry);
        }

        public void RemoveEntry(Landetix.Model.WarField.Preparation.UserEnemyCaptureHistoryModel userEnemyCaptureHistoryModel)
        {
            // Removes every stored entry whose WarFieldEnemyID matches the model's, not only the
            // wrapped object.
            dao.RemoveMatchedEntries<UserEnemyCaptureHistoryDataEntry>((UserEnemyCaptureHistoryDataEntry entry) => {
                return entry.WarFieldEnemyID == userEnemyCaptureHistoryModel.UserEnemyCaptureHistoryDataEntry.WarFieldEnemyID;
            });
        }
    }
}
