/*
 * Wraps the player's saved war field progress entry, and every property writes straight through to
 * it. The entry field is public so other models can edit area and range progress directly. The
 * loop clear flag is derived from a counter, not stored as a bool.
 */
using Landetix.Dao.PlayerData;

namespace Landetix.Model.NPCWarField
{
  public class UserNPCWarFieldModel
  {
    public UserNPCWarFieldDataEntry userNPCWarFieldDataEntry;

    public UserNPCWarFieldModel(UserNPCWarFieldDataEntry userNPCWarFieldDataEntry)
    {
      this.userNPCWarFieldDataEntry = userNPCWarFieldDataEntry;
    }

    public uint WarFieldID
    {
      get { return this.userNPCWarFieldDataEntry.WarFieldID; }
      set { this.userNPCWarFieldDataEntry.WarFieldID = value; }
    }

    public void AreaClear()
    {
      // Each call adds one cleared area; the ranking later submits this total as its score.
      this.userNPCWarFieldDataEntry.TotalClearArea += 1;
    }

    public bool IsLoopWarFieldCleared
    {
      get { return (this.userNPCWarFieldDataEntry.LoopMapClearCount != 0); }
      // Writing true adds one to the loop clear count and writing false does nothing, so once set
      // the flag can never read false again.
      private set { if (value){ this.userNPCWarFieldDataEntry.LoopMapClearCount += 1; } }
    }

    public void ClearLoopWarField()
    {
      this.IsLoopWarFieldCleared = true;
    }
  }
}
