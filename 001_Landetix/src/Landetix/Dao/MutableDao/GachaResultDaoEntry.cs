/*
 * One gacha draw result, holding a per-draw ID, the drawn character's ID and whether it is new;
 * entries come either from a dictionary or from explicit values.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MutableDao {
	public class GachaResultDaoEntry : TeldaRel.Transaction.DaoEntry {

		public GachaResultDaoEntry() {
		}

		public GachaResultDaoEntry(IDictionary dict) : base(dict) {
		}
    
    public GachaResultDaoEntry(uint id, uint characterID, bool isNew) {
      ID = id;
      CharacterID = characterID;
      IsNew = isNew;
    }

    #region properties
    public uint CharacterID {
      get;
      private set;
    }

    public bool IsNew {
      get;
      private set;
    }
    #endregion properties


    /// <summary>
    /// Init reads the character from item_value and always resets IsNew to false, so a caller that
    /// knows the draw is new calls SetIsNew afterwards to mark it.
    /// </summary>
    public override void Init(IDictionary dict) {
      // The ID comes from "uniqueID" (read in snake case), so repeated draws of the same
      // character stay separate entries.
      ID = uint.Parse (dict ["unique_id"].ToString ());
      CharacterID = uint.Parse(dict["item_value"].ToString());
      IsNew = false;
    }

    public void SetIsNew(bool isNew)
    {
    	IsNew = isNew;
    }

		public override string ToString ()
		{
      return string.Format ("[GachaResultDaoEntry: CharacterID={0}, IsNew={1}]", CharacterID, IsNew);
		}
	}
}
