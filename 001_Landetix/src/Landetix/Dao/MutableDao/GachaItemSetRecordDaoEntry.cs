/*
 * One gacha item set record: an ID, a character ID read from the value field, a weight and an item
 * set name.
 */
using System.Collections;


namespace Landetix.Dao.MutableDao {
	public class GachaItemSetRecordDaoEntry :  TeldaRel.Transaction.DaoEntry {

		public GachaItemSetRecordDaoEntry() {
		}

		public GachaItemSetRecordDaoEntry(IDictionary dict) : base(dict) {
		}

		#region properties
		public uint CharacterID {
      get;
      private set;
		}

		public uint Weight {
      get;
      private set;
    }

    public string ItemSetName {
    	get;
    	set;
    }

    #endregion properties

		/// <summary>
		/// All four keys are required; ItemSetName, unlike the other properties, also has a public
		/// setter, so callers can change it after Init.
		/// </summary>
		public override void Init(IDictionary dict) {	
      ID = uint.Parse(dict["id"].ToString());
      CharacterID = uint.Parse(dict["value"].ToString());
      Weight = uint.Parse(dict["weight"].ToString());
      ItemSetName = dict["item_set_name"].ToString();
		}

    public override string ToString () {
      return "GachaItemSetDaoEntry : {" + 
        "  ID : " + ID + 
          "  CharacterID : " + CharacterID +
          "  Weight : " + Weight +
          "  ItemSetName : " + ItemSetName;
    }
	}
}
