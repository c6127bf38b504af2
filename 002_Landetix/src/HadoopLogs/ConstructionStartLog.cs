/*
 * Records the start of a building's construction as nine integer values. Each property setter
 * saves the value in a field and writes it into LogEntry under the key listed in logFields. The
 * full constructor sets every value through those setters, so a log built that way needs no
 * further calls before it is used. The empty, dictionary and hashtable constructors work the same
 * way as in the other construction logs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	public class ConstructionStartLog : ComboLogBase
	{
		private int sessionId;
		private int buildingId;
		private int buildingType;
		private int buildingLevel;
		private int hasMaterial1;
		private int useMoney;
		private int useMaterial1;
		private int afMoney;
		private int needTime;
		
		/// <summary>
		/// NeedTime is assigned before AfMoney, the reverse of their order in the parameters and in
		/// logFields. Each setter writes only its own key, so this order does not change what is
		/// stored.
		/// </summary>
		public ConstructionStartLog(int sessionId, int buildingId, int buildingType, int buildingLevel, int hasMaterial1, int useMoney, int useMaterial, int afterMoney, int needTime )
		{
			this.SessionId = sessionId;
			this.BuildingId = buildingId;
			this.BuildingType = buildingType;
			this.BuildingLevel = buildingLevel;
			this.HasMaterial1 = hasMaterial1;
			this.UseMoney = useMoney;
			this.UseMaterial1 = useMaterial;
			this.NeedTime = needTime;
			this.AfMoney = afterMoney;
		}

		public ConstructionStartLog() : base()
		{
		}

		public ConstructionStartLog(Dictionary<string, object> logDict)
		{
			this.InitializeByDict (logDict);
		}

		public ConstructionStartLog(System.Collections.Hashtable logHash)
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
				return "CONSTRUCTION_START";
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
		/// Writes "building_lv", the same key the end and level-up logs use.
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

		public int HasMaterial1 
		{
			set
			{
				this.hasMaterial1 = value;
				this.LogEntry ["has_material1"] = this.hasMaterial1;
			}

			get
			{
				return this.hasMaterial1;
			}
		}

		public int UseMoney 
		{
			set
			{
				this.useMoney = value;
				this.LogEntry ["use_money"] = this.useMoney;
			}

			get
			{
				return this.useMoney;
			}
		}

		public int UseMaterial1 
		{
			set
			{
				this.useMaterial1 = value;
				this.LogEntry ["use_material1"] = this.useMaterial1;
			}

			get
			{
				return this.useMaterial1;
			}
		}

		public int AfMoney 
		{
			set
			{
				this.afMoney = value;
				this.LogEntry ["af_money"] = this.afMoney;
			}

			get
			{
				return this.afMoney;
			}
		}

		public int NeedTime 
		{
			set
			{
				this.needTime = value;
				this.LogEntry ["need_time"] = this.needTime;
			}
			
			get
			{
				return this.needTime;
			}
		}

		/// <summary>
		/// Lists nine keys, one per setter. Adding a property without adding its key here leaves
		/// the two lists out of step.
		/// </summary>
		private List<string> logFields = new List<string>{"session_id", "building_id", "building_type", "building_lv", "has_material1", "use_money", "use_material1", "af_money", "need_time"};
		public override List<string> LogFields 
		{
			get
			{
				return this.logFields;
			}
		}

		private string logId = "010401";
		public override string LogId
		{
			get
			{
				return this.logId;
			}
		}
	}
}
