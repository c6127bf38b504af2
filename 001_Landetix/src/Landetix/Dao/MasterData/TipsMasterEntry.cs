/*
 * Reads one tip row into read-only properties: a title, the tip text, the scene it targets and an
 * optional illustration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TipsMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public TipsMasterEntry() {}

		public TipsMasterEntry(IDictionary dict) : base(dict) {}

		public bool HasIllust { get; private set; }

		public string IllustName { get; private set; }

		public string Tips { get; private set; }

		public string Title { get; private set; }

		public string TargetSceneName { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			TargetSceneName = Convert.ToString(dict["target_scene_name"]);
			// HasIllust and IllustName are read separately. Nothing here checks that a name is
			// present when HasIllust is true, or absent when it is false.
			HasIllust = Convert.ToBoolean(dict["has_illust"]);
			IllustName = Convert.ToString(dict["illust_name"]);
			Tips = Convert.ToString(dict["tips"]);
			Title = Convert.ToString(dict["title"]);
		}
	}
}
