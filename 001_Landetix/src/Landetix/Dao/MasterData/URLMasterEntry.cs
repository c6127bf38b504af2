/*
 * Reads one row of link strings into read-only properties, each named for the page it refers to.
 */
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

		public string Help { get; private set; }

		public string HowToPlay { get; private set; }

		public string Lobi { get; private set; }

		public string OfficialSite { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Each column goes through Convert.ToString, so a null column gives an empty string.
			// Nothing is parsed or checked as a URL.
			Faq = Convert.ToString(dict["faq"]);
			Help = Convert.ToString(dict["help"]);
			HowToPlay = Convert.ToString(dict["how_to_play"]);
			Lobi = Convert.ToString(dict["lobi"]);
			OfficialSite = Convert.ToString(dict["official_site"]);
		}
	}
}
