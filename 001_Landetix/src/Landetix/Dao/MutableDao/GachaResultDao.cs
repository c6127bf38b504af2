/*
 * A mutable collection of gacha draw results to which single entries can be added after
 * construction, each stored under its DictionaryKey.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;

namespace Landetix.Dao.MutableDao {
	public class GachaResultDao : TeldaRel.Transaction.MutableDaoBase<GachaResultDaoEntry> {

		public GachaResultDao(IList list) : base(list) {}
		public GachaResultDao(IDictionary dict) : base(dict) {}
    
    public void AddEntry(GachaResultDaoEntry entry) {
      	entryDict.Add(entry.DictionaryKey, entry);
    }
	}
}
