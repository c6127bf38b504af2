/*
 * Records that a facility was rebuilt, using four integer values: session, building id, building
 * type and level. Each setter stores its field and writes the matching LogEntry key, and the
 * four-argument constructor sets them all through those setters. This class has the same shape as
 * FacilityStorageLog and differs only in label and id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	public class FacilityReconstructionLog : ComboLogBase
	{
		private int sessionId;
		private int buildingId;
		private int buildingType;
		private int buildingLevel;

		/// <summary>
		/// Routes every argument through its property so the four keys in logFields are all present
		/// in LogEntry on return.
		/// </summary>
		public FacilityReconstructionLog(int sessionId, int buildingId, int buildingType, int buildingLevel)
		{
			this.SessionId = sessionId;
			this.BuildingId = buildingId;
			this.BuildingType = buildingType;
			this.BuildingLevel = buildingLevel;
		}

		public FacilityReconstructionLog() : base()
		{
		}

		public FacilityReconstructionLog(Dictionary<string, object> logDict)
		{
			this.InitializeByDict (logDict);
		}

		public FacilityReconstructionLog(System.Collections.Hashtable logHash)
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
				return "FACILITY_RECONSTRUCTION";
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
		/// Writes "building_lv", the key the construction logs also use for a building's level.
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
		/// The getter returns this list itself, so changes made through LogFields stay on this
		/// instance.
		/// </summary>
		private List<string> logFields = new List<string>{"session_id", "building_id", "building_type", "building_lv"};
		public override List<string> LogFields 
		{
			get
			{
				return this.logFields;
			}
		}

		private string logId = "010406";
		public override string LogId
		{
			get
			{
				return this.logId;
			}
		}
	}
}
