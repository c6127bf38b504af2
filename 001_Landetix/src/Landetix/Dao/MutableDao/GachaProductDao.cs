/*
 * A mutable collection of gacha products that callers can extend after construction by adding
 * entries under each entry's DictionaryKey.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MutableDao {
	public class GachaProductDao : TeldaRel.Transaction.MutableDaoBase<GachaProductDaoEntry> {

		public GachaProductDao(IList list) : base(list) {}
		public GachaProductDao(IDictionary dict) : base(dict) {}
    
    public void AddEntries(List<GachaProductDaoEntry> entryList) {
      foreach (GachaProductDaoEntry entry in entryList) {
        entryDict.Add(entry.DictionaryKey, entry);
      }
    }
	}
}
