using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// A part of the cut scenes: the component type that plays it, the controller prefab it is
	/// made from, and its own setting.
	/// </summary>
	public class CutScenePartMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CutScenePartMasterEntry() {}

		public CutScenePartMasterEntry(IDictionary dict) : base(dict) {}

		public uint ComponentType { get; private set; }

		public string ComponentController { get; private set; }

		public Dictionary<string, object> Setting { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ComponentType = Convert.ToUInt32(dict["component_type"]);
			ComponentController = (string)dict["component_controller"];
			Setting = new Dictionary<string, object>();
			foreach (DictionaryEntry each in (dict.Contains("setting") ? dict["setting"] as IDictionary : null) ?? new Hashtable())
			{
				Setting[each.Key.ToString()] = each.Value;
			}
		}
	}
}
