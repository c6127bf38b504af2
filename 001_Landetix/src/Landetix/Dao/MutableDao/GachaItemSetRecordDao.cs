/*
 * A mutable collection of gacha item set records that can be extended after construction with a
 * batch of already-built entries, each stored under its DictionaryKey in list order.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MutableDao {
	public class GachaItemSetRecordDao : TeldaRel.Transaction.MutableDaoBase<GachaItemSetRecordDaoEntry> {

		public GachaItemSetRecordDao(IList list) : base(list) {}
		public GachaItemSetRecordDao(IDictionary dict) : base(dict) {}

    public void AddEntries(List<GachaItemSetRecordDaoEntry> entryList) {
      foreach (GachaItemSetRecordDaoEntry entry in entryList) {
        entryDict.Add(entry.DictionaryKey, entry);
      }
    }

	}
}
