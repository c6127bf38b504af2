using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MutableDao
{
	public class UserPresentBox : TeldaRel.Transaction.MutableDaoBase<UserPresentBoxEntry>
	{
		public UserPresentBox(IList list) : base(list) {}
		public UserPresentBox(IDictionary dict) : base(dict) {}

		public void Merge()
		{
			throw new NotImplementedException();
		}

		public void ToList()
		{
			throw new NotImplementedException();
		}

	}
}
