/*
 * Creates the session model from the heap's session data. Only the first entry is used, and a
 * missing table or an empty list gives a model whose HasSession is false.
 */
using Landetix.Dao.PlayerData;

namespace Landetix.Model.NPCWarField
{
  public class UserNPCWarFieldSessionModelBuilder
  {
    public UserNPCWarFieldSessionModelBuilder()
    {
    }

    public UserNPCWarFieldSessionModel BuildByUserNPCWarFieldSessionData(UserNPCWarFieldSessionDataEntry session)
    {
      return new UserNPCWarFieldSessionModel(session);
    }

    public UserNPCWarFieldSessionModel Build()
    {
      UserNPCWarFieldSessionData data = (UserNPCWarFieldSessionData) TeldaRel.Transaction.HeapManager.Get(
        typeof(UserNPCWarFieldSessionData).ToString()
      );

      // A missing table and an empty table both end with a null session, so callers check
      // HasSession in either case.
      var entries = (data != null) ? data.Entries<UserNPCWarFieldSessionDataEntry>() : null;

      UserNPCWarFieldSessionDataEntry session = null;
      if (entries != null && entries.Count > 0)
      {
        session = entries[0];
      }

      return this.BuildByUserNPCWarFieldSessionData(session);
    }
  }
}
