/*
 * Describes one gacha product parsed from a dictionary: type, label, name, price, sale period,
 * optional group key and optional list of item set names. Init scales opened_at and closed_at by
 * 1000, ToString divides them back before formatting them as local dates, and IsValidPeriod
 * compares the scaled values with DateUtil.UnixTime(). The currency is not part of the parsed data
 * and is set only through SetCurrencyID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.TransactionObject;

namespace Landetix.Dao.MutableDao {
	public class GachaProductDaoEntry : TeldaRel.Transaction.DaoEntry {

		public GachaProductDaoEntry() {
		}

		public GachaProductDaoEntry(IDictionary dict) : base(dict) {
		}
    
    /// <summary>
    /// Scale factor applied to opened_at and closed_at: a source value of 120 is stored as 120000.
    /// </summary>
    private const long oneSencond = 1000;
    
		#region properties
		/// <summary>
		/// Casts the uint ID to int; in the default unchecked context an ID above int.MaxValue
		/// comes out negative.
		/// </summary>
		public int ProductID {
      get {
        return (int)ID;
      }
		}

    public ProductType ProductType {
      get;
      private set;
    }

		public int SakashoProductLabel {
      get;
      private set;
		}

		public string Name {
			get;
      private set;
		}

    public CurrencyID CurrencyID {
			get;
      private set;
		}

		public uint Price {
			get;
      private set;
		}

		public string[] ItemSetName {
			get;
      private set;
		}

		public int GroupKey {
			get;
      private set;
		}

		public long OpenedAt {
			get;
      private set;
		}

		public long ClosedAt {
			get;
      private set;
    }


    #endregion properties

    public const string ProductTypeJsonKey = "product_type";
    private const string GroupKeyJsonKey = "group_key";
    private const string ItemSetNameForAPIJsonKey = "item_set_name_for_api";
    
		public override void Init(IDictionary dict) {	
      ID = uint.Parse(dict["id"].ToString());
      // An integer with no matching ProductType member is still cast without error.
      ProductType = (ProductType)int.Parse(dict[ProductTypeJsonKey].ToString());
      SakashoProductLabel = int.Parse(dict["label"].ToString());
      Name = dict["name"].ToString();
      Price = uint.Parse(dict["price"].ToString());
      OpenedAt = long.Parse(dict["opened_at"].ToString()) * oneSencond;
      ClosedAt = long.Parse(dict["closed_at"].ToString()) * oneSencond;
      
      // GroupKey stays 0 when the key is absent or null.
      if (dict.Contains(GroupKeyJsonKey) && dict[GroupKeyJsonKey] != null) {
        GroupKey = int.Parse(dict[GroupKeyJsonKey].ToString());
      }
      
      // Item set names are copied without duplicates, keeping first-seen order: ["a","b","a"]
      // becomes ["a","b"]; each element must be a string or the foreach cast throws, and
      // ItemSetName stays null when the key is absent or null.
      if (dict.Contains(ItemSetNameForAPIJsonKey) && dict[ItemSetNameForAPIJsonKey] != null) {
        List<string> itemSetNames = new List<string>();
        
        IList itemSetNameList = (IList)dict[ItemSetNameForAPIJsonKey];
        foreach (string name in itemSetNameList) {
          if (!itemSetNames.Contains(name)) {
            itemSetNames.Add(name);
          }
        }    
        
        ItemSetName = itemSetNames.ToArray(); 
      }
		}

    public void SetCurrencyID(CurrencyID currencyID) {
      CurrencyID = currencyID;
    }

    public override string ToString () {
      string description = "GachaProductDaoEntry : {" + 
                  "  ProductID : " + ProductID + 
                  "  ProductType : " + ProductType +
                  "  SakashoProductLabel : " + SakashoProductLabel +
                  "  Name : " + Name +
                  "  CurrencyID : " + CurrencyID +
                  "  Price : " + Price;
      
      if (ItemSetName != null) {
        for (int i = 0; i < ItemSetName.Length; i++) {
          description += "  ItemSetName[ " + i + " ] : " + ItemSetName[i];
        }
      }
      
      description += "  GroupKey : " + GroupKey;
      description += "  OpenedAt : " + DateUtil.UnixTimeToLocalDateTime(OpenedAt / oneSencond);
      description += "  ClosedAt : " + DateUtil.UnixTimeToLocalDateTime(ClosedAt / oneSencond);
      description += " }";
      
      return description;
    }

    /// <summary>
    /// ガチャの開催期間内かを返します。
    /// </summary>
    /// <value><c>true</c> if this instance is valid period; otherwise, <c>false</c>.</value>
    public bool IsValidPeriod {
      get {
        long unixTime = DateUtil.UnixTime();
        // The period is half-open: with OpenedAt 1000 and ClosedAt 5000, a time of 1000 is valid
        // and 5000 is not.
        bool isValidPeriod = (OpenedAt <= unixTime) && (unixTime < ClosedAt);
        return isValidPeriod;
      }
    }
	}
}
