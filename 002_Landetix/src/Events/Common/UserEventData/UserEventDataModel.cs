/*
 * Wraps one stored user event record, exposing its ID and event ID and creating one data model per
 * scheme, keyed by the scheme type's simple name. Before a model is built, the record's Data
 * dictionary gets an empty sub-dictionary under that name. The model is then cached, so later
 * calls for the same scheme return the same instance.
 */
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Landetix.Events.Common.UserEventData
{
	public class UserEventDataModel : IUserEventDataModel
	{
		private UserEventDataEntry userEventData;
		private Dictionary<string, IUserEventSchemeDataModel> userEventSchemeDataModelMap;
		public uint ID
		{
			get
			{
				return (uint)this.userEventData.ID;
			}
		}
		public int EventID
		{
			get
			{
				return this.userEventData.EventID;
			}
		}
		public UserEventDataModel(UserEventDataEntry userEventData)
		{
			this.userEventData = userEventData;
			this.userEventSchemeDataModelMap = new Dictionary<string, IUserEventSchemeDataModel>();
		}
		public TSchemeData GetUserEventSchemeData<TScheme, TSchemeData>() where TScheme : IEventScheme where TSchemeData : class, IUserEventSchemeDataModel, new()
		{
			string name = ((MemberInfo)typeof(TScheme)).Name;
			if (this.userEventSchemeDataModelMap.ContainsKey(name))
			{
				// If a different TSchemeData type was cached under this scheme name, the `as` cast
				// returns null instead of building a new model.
				return this.userEventSchemeDataModelMap[name] as TSchemeData;
			}
			if (this.userEventData.Data == null)
			{
				this.userEventData.Data = new Dictionary<string, object>();
			}
			if (!this.userEventData.Data.ContainsKey(name))
			{
				Dictionary<string, object> data = this.userEventData.Data;
				data.Add(name, new Dictionary<string, object>());
				this.userEventData.Data = data;
			}
			TSchemeData tSchemeData = Activator.CreateInstance<TSchemeData>();
			// Initialize receives the whole record, not just the sub-dictionary for this scheme.
			tSchemeData.Initialize(this.userEventData);
			this.userEventSchemeDataModelMap.Add(name, tSchemeData);
			return tSchemeData;
		}
	}
}
