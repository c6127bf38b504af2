/*
 * Defines a read-only collection of friend entries, each built from a record that holds a nested
 * "friend" dictionary and a nested "player" dictionary.
 */
using System.Collections;

namespace Landetix.Dao.ImmutableDao {
	public class FriendDao : TeldaRel.Transaction.ImmutableDaoBase<FriendDaoEntry> {

		public FriendDao(IList list) : base(list) {}
		public FriendDao(IDictionary dict) : base(dict) {}
	}

	public class FriendDaoEntry : TeldaRel.Transaction.DaoEntry {
		public FriendDaoEntry() {}

		public FriendDaoEntry(IDictionary dict) : base(dict) {}

		public uint LoginUserPlayerID {
			get;
			private set;
		}

		public long CreatedAt {
			get;
			private set;
		}

		public long UpdatedAt {
			get;
			private set;
		}


    public long PlayerUpdatedAt {
      get;
      private set;
    }

    
    /// <summary>
    /// ID is the target player, while LoginUserPlayerID is the record's own player_id; each value
    /// goes through ToString before parsing, so numbers and numeric strings both work, and a
    /// missing sub-dictionary or field makes this throw.
    /// </summary>
    public override void Init(IDictionary dict) {
      IDictionary friendDict = (IDictionary)dict["friend"];
      ID = uint.Parse(friendDict["target_player_id"].ToString());
      LoginUserPlayerID = uint.Parse(friendDict["player_id"].ToString()); 
      CreatedAt = long.Parse(friendDict["created_at"].ToString());
      UpdatedAt = long.Parse(friendDict["updated_at"].ToString());

      IDictionary playerDict = (IDictionary)dict["player"];
      PlayerUpdatedAt = long.Parse(playerDict["updated_at"].ToString());
    }
    

		public override string ToString ()
		{
      return string.Format ("[FriendDaoEntry: LoginUserPlayerID={0}, CreatedAt={1}, UpdatedAt={2}, PlayerUpdatedAt={3}]", LoginUserPlayerID, CreatedAt, UpdatedAt, PlayerUpdatedAt);
    }
  }
}
