using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class URLMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public URLMasterEntry() {}

		public URLMasterEntry(IDictionary dict) : base(dict) {}

		public string Faq { get; private set; }

		public int Help { get; private set; }

		public string HowToPlay { get; private set; }

		public int Lobi { get; private set; }

		public int OfficialSite { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Faq = Convert.ToString(dict["faq"]);
			Help = Convert.ToInt32(dict["help"]);
			HowToPlay = Convert.ToString(dict["how_to_play"]);
			Lobi = Convert.ToInt32(dict["lobi"]);
			OfficialSite = Convert.ToInt32(dict["official_site"]);
		}
	}
}
