/*
 * Records a facility storage event using four integer values: session, building id, building type
 * and level. Every setter writes its field and its LogEntry key together, and the full constructor
 * uses those setters. Apart from its label and id, the class matches FacilityReconstructionLog
 * member for member.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	public class FacilityStorageLog : ComboLogBase
	{
		private int sessionId;
		private int buildingId;
		private int buildingType;
		private int buildingLevel;
		
		/// <summary>
		/// Sets all four values through the properties, so LogEntry holds every key that logFields
		/// lists once this returns.
		/// </summary>
		public FacilityStorageLog(int sessionId, int buildingId, int buildingType, int buildingLevel)
		{
			this.SessionId = sessionId;
			this.BuildingId = buildingId;
			this.BuildingType = buildingType;
			this.BuildingLevel = buildingLevel;
		}

		public FacilityStorageLog() : base()
		{
		}

		public FacilityStorageLog(Dictionary<string, object> logDict)
		{
			this.InitializeByDict (logDict);
		}

		public FacilityStorageLog(System.Collections.Hashtable logHash)
		{
			this.InitializeByHash (logHash);
		}

		public override bool NeedCheck
		{
			get
			{
				return true;
			}
		}

		public override string SakashoLogLabel
		{
			get
			{
				return "FACILITY_STORAGE";
			}
		}

		public int SessionId 
		{
			set
			{
				this.sessionId = value;
				this.LogEntry ["session_id"] = this.sessionId;
			}

			get
			{
				return this.sessionId;
			}
		}

		public int BuildingId 
		{
			set
			{
				this.buildingId = value;
				this.LogEntry ["building_id"] = this.buildingId;
			}
			
			get
			{
				return this.buildingId;
			}
		}

		public int BuildingType 
		{
			set
			{
				this.buildingType = value;
				this.LogEntry ["building_type"] = this.buildingType;
			}

			get
			{
				return this.buildingType;
			}
		}

		/// <summary>
		/// Like the other facility and construction logs, this setter stores the level under
		/// "building_lv".
		/// </summary>
		public int BuildingLevel 
		{
			set
			{
				this.buildingLevel = value;
				this.LogEntry ["building_lv"] = this.buildingLevel;
			}

			get
			{
				return this.buildingLevel;
			}
		}

		/// <summary>
		/// One key per setter, in constructor order. The getter returns the list itself, not a
		/// copy.
		/// </summary>
		private List<string> logFields = new List<string>{"session_id", "building_id", "building_type", "building_lv"};
		public override List<string> LogFields 
		{
			get
			{
				return this.logFields;
			}
		}

		private string logId = "010405";
		public override string LogId
		{
			get
			{
				return this.logId;
			}
		}
	}
}
