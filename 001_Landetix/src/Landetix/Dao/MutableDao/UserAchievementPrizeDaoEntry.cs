/*
 * Holds the prize of one achievement: its key, whether it was received, and its items, with each
 * item dictionary built into an AchievementItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class UserAchievementPrizeDaoEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserAchievementPrizeDaoEntry() {}

		public UserAchievementPrizeDaoEntry(IDictionary dict) : base(dict) {}

		/// <summary> The achievement's key, which the prize is kept under. </summary>
		public string Key { get; private set; }

		public override string DictionaryKey
		{
			get { return Key; }
		}

		/// <summary>
		/// IsReceived can be set from within the assembly, so code there can mark the prize
		/// received.
		/// </summary>
		public bool IsReceived { get; internal set; }

		public List<AchievementItem> Items { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Key = Convert.ToString(dict["key"]);
			IsReceived = Convert.ToBoolean(dict["is_received"]);
			Items = new List<AchievementItem>();
			// An items column that is not a list gives an empty Items list, never null.
			foreach (IDictionary item in (dict["items"] as IList) ?? new object[0])
			{
				Items.Add(new AchievementItem(item));
			}
		}
	}
}
