using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserBlackListData : TeldaRel.Transaction.MutableDaoBase<UserBlackListDataEntry>
	{
		public UserBlackListData(IList list) : base(list) {}
		public UserBlackListData(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The players listed for the event whose listing was sent to the server (send status not 0)
		/// or, with isSent false, not yet sent.
		/// </summary>
		public List<uint> GetCurrentEventUserIDList(uint eventID, bool isSent)
		{
			return GetAllMatchedEntry<UserBlackListDataEntry>(e => e.EventID == eventID && (e.SendStatus != 0) == isSent).ConvertAll(e => e.ID);
		}

		/// <summary> Gives every entry of the event not yet sent (send status 0) the send status. </summary>
		public void SetAllDirtySendStatus(uint eventID, int sendStatus)
		{
			foreach (UserBlackListDataEntry entry in GetAllMatchedEntry<UserBlackListDataEntry>(e => e.EventID == eventID && e.SendStatus == 0))
			{
				entry.ResetStatus(entry.UpdatedAt, sendStatus);
				InsertEntry(entry);
			}
		}

		public UserBlackListDataEntry FindByEventUserData(uint eventID, uint userID)
		{
			return GetEntry(UserBlackListDataEntry.Key(eventID, userID)) as UserBlackListDataEntry;
		}

		public bool IsCurrentContainsPlayer(uint eventID, uint userID)
		{
			return FindByEventUserData(eventID, userID) != null;
		}
	}
}
