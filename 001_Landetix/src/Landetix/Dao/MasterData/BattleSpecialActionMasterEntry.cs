/*
 * Reads one special action row: an unsigned invoke timing, a name, a prefab name, a message, and a
 * flag that says whether the message is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class BattleSpecialActionMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public BattleSpecialActionMasterEntry() {}

		public BattleSpecialActionMasterEntry(IDictionary dict) : base(dict) {}

		public uint InvokeTiming { get; private set; }

		public string Message { get; private set; }

		public string Name { get; private set; }

		public string PrefabName { get; private set; }

		/// <summary>
		/// show_message goes through Convert.ToBoolean, so a number counts as true when nonzero,
		/// and text must read true or false.
		/// </summary>
		public bool ShowMessage { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			InvokeTiming = Convert.ToUInt32(dict["invoke_timing"]);
			Message = Convert.ToString(dict["message"]);
			Name = Convert.ToString(dict["name"]);
			PrefabName = Convert.ToString(dict["prefab_name"]);
			ShowMessage = Convert.ToBoolean(dict["show_message"]);
		}
	}
}
