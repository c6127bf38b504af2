using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MutableDao
{
	public class UserPresentBox : TeldaRel.Transaction.MutableDaoBase<UserPresentBoxEntry>
	{
		public UserPresentBox(IList list) : base(list) {}
		public UserPresentBox(IDictionary dict) : base(dict) {}

		/// <summary> Takes in the entries (a later page of the box); one with a held key replaces it. </summary>
		public void Merge(List<UserPresentBoxEntry> entries)
		{
			AddEntries(entries.ConvertAll(e => (TeldaRel.Transaction.DaoEntry)e));
		}

		public List<UserPresentBoxEntry> ToList()
		{
			return Entries<UserPresentBoxEntry>();
		}

	}
}
