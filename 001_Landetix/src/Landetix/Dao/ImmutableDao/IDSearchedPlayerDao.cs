/*
 * Defines a read-only collection of players found by ID search, each entry pairing the player's ID
 * and update time with profile data built from a nested UserData value.
 */
using System.Collections;

namespace Landetix.Dao.ImmutableDao {
	public class IDSearchedPlayerDao : TeldaRel.Transaction.ImmutableDaoBase<IDSearchedPlayerDaoEntry> {
		public IDSearchedPlayerDao(IList list) : base(list) {}
		public IDSearchedPlayerDao(IDictionary dict) : base(dict) {}
	}

	public class IDSearchedPlayerDaoEntry : TeldaRel.Transaction.DaoEntry {

		public IDSearchedPlayerDaoEntry() {}
		public IDSearchedPlayerDaoEntry(IDictionary dict) : base(dict) {}

		public long UpdatedAt {
			get;
			private set;
		}

		public Model.Friend.SearchedPlayerInfomation SearchedPlayerInfo {
			get;
			private set;
		}

		#region implemented abstract members of DaoEntry

		/// <summary>
		/// A null updated_at leaves UpdatedAt at 0; if player_data lacks UserData or holds null
		/// there, a dummy profile is used, and the IsDummy check afterwards logs a second warning
		/// whenever either branch yields a dummy, including one returned by CreateByDict.
		/// </summary>
		public override void Init (IDictionary dict)
		{
			ID = uint.Parse(dict["player_id"].ToString());

			if (dict["updated_at"] != null) {
				UpdatedAt = long.Parse(dict["updated_at"].ToString());
			}

			IDictionary playerData = (IDictionary)dict["player_data"];
			
			if (!playerData.Contains("UserData") || playerData["UserData"] == null) {
				Debug.LogWarning("Searched Player does not have UserData.");
				SearchedPlayerInfo = Model.Friend.SearchedPlayerInfomation.CreateDummy();
			} else {
				object UserData = playerData["UserData"];
				SearchedPlayerInfo = Model.Friend.SearchedPlayerInfomation.CreateByDict(UserData);
			}

			if (SearchedPlayerInfo.IsDummy) {
				Debug.LogWarning("Found invalid UserData while searching user by PlayerID. PlayerID:" + ID + ", UpdatedAt:" + UpdatedAt);
			}
		}

		public override string ToString ()
		{
			return string.Format ("[IDSearchedPlayerDaoEntry: ID={0}, UpdatedAt={1}, SearchedPlayerInfo={2}]" , ID, UpdatedAt, SearchedPlayerInfo);
		}
		#endregion
	}
}
