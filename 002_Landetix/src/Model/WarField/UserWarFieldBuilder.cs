/*
 * Returns a model over the player's record for a war field, creating and storing an empty record
 * on first access so the caller always gets a model.
 */
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;

namespace Landetix.Model.WarField
{
    public class UserWarFieldBuilder
    {
        public UserWarFieldBuilder()
        {
        }

        public UserWarFieldModel BuildByUserWarFieldData(UserWarFieldDataEntry userWarFieldDataEntry)
        {
            return new UserWarFieldModel(userWarFieldDataEntry);
        }

        public UserWarFieldModel BuildByWarFieldID(uint warFieldID)
        {
            UserWarFieldData dao = (UserWarFieldData)HeapManager.Get(typeof(UserWarFieldData).ToString());
            UserWarFieldDataEntry entry = dao.FindByWarFieldID(warFieldID);
            // On a miss the new record is inserted, so the model wraps a record the store holds.
            if(entry == null) {
                entry = new UserWarFieldDataEntry(warFieldID);
                dao.InsertEntry(entry);
            }
            return this.BuildByUserWarFieldData(entry);
        }
    }
}
