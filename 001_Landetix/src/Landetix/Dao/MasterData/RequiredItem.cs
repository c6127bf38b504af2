using System;
using System.Collections;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// An item that an evolution or a limit break consumes: its type, its ID and how many.
	/// </summary>
	public class RequiredItem
	{
		public RequiredItem(IDictionary dict)
		{
			Type = Convert.ToUInt32(dict["type"]);
			ID = Convert.ToUInt32(dict["id"]);
			Num = Convert.ToUInt32(dict["num"]);
		}

		public uint Type { get; private set; }

		public uint ID { get; private set; }

		public uint Num { get; private set; }
	}
}
