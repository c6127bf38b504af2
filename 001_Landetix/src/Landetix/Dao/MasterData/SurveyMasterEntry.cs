/*
 * Reads one survey row into a message and a URL, both kept as strings just as given.
 * Convert.ToString makes a null column an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class SurveyMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public SurveyMasterEntry() {}

		public SurveyMasterEntry(IDictionary dict) : base(dict) {}

		public string Message { get; private set; }

		public string URL { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Message = Convert.ToString(dict["message"]);
			// The URL is only stored; nothing here parses it or checks its form.
			URL = Convert.ToString(dict["url"]);
		}
	}
}
