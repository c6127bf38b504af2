/*
 * Key-value settings table. Its typed getters find the row for a key and parse that row's string
 * value as a number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcMiscData : RmcBoumaruDataBase<RmcMiscDataEntry>
	{
		public RmcMiscData(IList list) : base(list) {}
		public RmcMiscData(IDictionary dict) : base(dict) {}

		public float GetParamFloat(string key)
		{
			// Parsing uses the invariant culture, so "1.5" reads as 1.5 whatever the device
			// locale. The int, long and uint getters below use the current culture.
			return float.Parse(GetParam(key), System.Globalization.CultureInfo.InvariantCulture);
		}

		public int GetParamInt(string key)
		{
			return int.Parse(GetParam(key));
		}

		public long GetParamLong(string key)
		{
			return long.Parse(GetParam(key));
		}

		public uint GetParamUint(string key)
		{
			// A negative text such as "-1" throws OverflowException here. A non-numeric value
			// throws FormatException in every getter.
			return uint.Parse(GetParam(key));
			}

			/// <summary>
			/// The value stored under the key; an unknown key throws.
			/// </summary>
			private string GetParam(string key)
			{
				RmcMiscDataEntry entry = GetFirstMatchedEntry<RmcMiscDataEntry>(e => e.Key == key);
				if (entry == null)
				{
					throw new KeyNotFoundException("RmcMiscData has no param " + key);
				}
				return entry.Value;
		}

	}
}
