/*
 * Single-method contract: implementers fill themselves from a non-generic JSON dictionary, given a
 * data key.
 */
using System.Collections.Generic;
using System.Collections;

namespace Landetix.Dao.ImmutableDao
{
	public interface RmcBoumaruDataInterface
	{
		void Deserialize( IDictionary jsonDict, string dataKey );
	}
}
