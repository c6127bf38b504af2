using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// An action of the cut scenes: the name of the animation a part plays.
	/// </summary>
	public class CutSceneActionMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CutSceneActionMasterEntry() {}

		public CutSceneActionMasterEntry(IDictionary dict) : base(dict) {}

		public string Action { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Action = (string)dict["action"];
		}
	}
}
