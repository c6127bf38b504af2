/*
 * Produces UserNPCWarFieldModel wrappers around the player's per-scenario war field progress. If
 * no progress exists for a scenario, it creates and inserts one first.
 */
using Landetix.Dao.PlayerData;

namespace Landetix.Model.NPCWarField
{
  public class UserNPCWarFieldBuilder
  {
    public UserNPCWarFieldBuilder()
    {
    }

    public UserNPCWarFieldModel BuildByUserWarFieldData(UserNPCWarFieldDataEntry userNPCWarFieldDataEntry)
    {
      return new UserNPCWarFieldModel(userNPCWarFieldDataEntry);
    }

    /// <summary>
    /// warFieldID is used only as the starting point of a new entry. When an entry already exists,
    /// its saved WarFieldID is kept.
    /// </summary>
    public UserNPCWarFieldModel BuildByScenarioID(uint scenarioID, uint warFieldID)
    {
      UserNPCWarFieldData userNPCWarFieldData =
        (UserNPCWarFieldData) TeldaRel.Transaction.HeapManager.Get(typeof(UserNPCWarFieldData).ToString());
      UserNPCWarFieldDataEntry userNPCWarFieldDataEntry = userNPCWarFieldData.FindByScenarioID(scenarioID);
      if (userNPCWarFieldDataEntry == null)
      {
        userNPCWarFieldDataEntry = new UserNPCWarFieldDataEntry(scenarioID);
        userNPCWarFieldDataEntry.WarFieldID = warFieldID;
        userNPCWarFieldData.InsertEntry(userNPCWarFieldDataEntry);
      }
      return this.BuildByUserWarFieldData(userNPCWarFieldDataEntry);
    }
  }
}
