/*
 * Defines a read-only collection of friend request entries, each keyed by the requesting player's
 * ID taken from a nested player dictionary.
 */
using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.Dao.ImmutableDao {
	public class FriendRequestDao : TeldaRel.Transaction.ImmutableDaoBase<FriendRequestDaoEntry> {

		public FriendRequestDao(IList list) : base(list) {}
		public FriendRequestDao(IDictionary dict) : base(dict) {}
	}

	public class FriendRequestDaoEntry :  TeldaRel.Transaction.DaoEntry {
		public FriendRequestDaoEntry() {}

		public FriendRequestDaoEntry(IDictionary dict) : base(dict) {}

		public long RequestCreatedAt {
			get;
			private set;
		}

		public long RequestUpdatedAt {
			get;
			private set;
		}

    public long PlayerUpdatedAt {
      get;
      private set;
    }

    
    /// <summary>
    /// The top-level created_at and updated_at belong to the request itself, whereas ID and
    /// PlayerUpdatedAt come from the nested "player" dictionary; every field is required and parsed
    /// from its ToString form, so a missing or non-numeric value throws.
    /// </summary>
    public override void Init(IDictionary dict) {
      RequestCreatedAt = long.Parse(dict["created_at"].ToString());
      RequestUpdatedAt = long.Parse(dict["updated_at"].ToString());

      IDictionary playerDict = (IDictionary)dict["player"];

      ID = uint.Parse(playerDict["id"].ToString());
      PlayerUpdatedAt = long.Parse(playerDict["updated_at"].ToString());
    }
    

		public override string ToString ()
		{
      return string.Format ("[FriendRequestDaoEntry: ID={0}, RequestCreatedAt={1}, RequestUpdatedAt={2}, PlayerUpdatedAt={3}]", ID, RequestCreatedAt, RequestUpdatedAt, PlayerUpdatedAt);
		}
	}
}
