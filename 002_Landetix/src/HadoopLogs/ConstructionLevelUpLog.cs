/*
 * Records a building level-up as nine integer values, using the same field-plus-LogEntry setter
 * pattern as the other construction logs. The full constructor routes every argument through its
 * property so the entry is complete once construction returns. The other constructors leave the
 * entry empty or defer to the base class's InitializeByDict and InitializeByHash. The label, id
 * and field list describe this entry to the base class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	public class ConstructionLevelUpLog : ComboLogBase
	{
		private int sessionId;
		private int buildingId;
		private int buildingType;
		private int hasMaterial1;
		private int buildingLv;
		private int afBuildingLv;
		private int useMoney;
		private int useMaterial1;
		private int afMoney;
		
		/// <summary>
		/// The parameter names afterBuildingLv, useMaterial and afterMoney differ from the
		/// properties they feed: AfBuildingLv, UseMaterial1 and AfMoney. Match by position, not by
		/// name, when adding an argument.
		/// </summary>
		public ConstructionLevelUpLog(int sessionId, int buildingId, int buildingType, int hasMaterial1, int buildingLv, int afterBuildingLv, int useMoney, int useMaterial, int afterMoney)
		{
			this.SessionId = sessionId;
			this.BuildingId = buildingId;
			this.BuildingType = buildingType;
			this.HasMaterial1 = hasMaterial1;
			this.BuildingLv = buildingLv;
			this.AfBuildingLv = afterBuildingLv;
			this.UseMoney = useMoney;
			this.UseMaterial1 = useMaterial;
			this.AfMoney = afterMoney;
		}

		public ConstructionLevelUpLog() : base()
		{
		}

		public ConstructionLevelUpLog(Dictionary<string, object> logDict)
		{
			this.InitializeByDict (logDict);
		}

		public ConstructionLevelUpLog(System.Collections.Hashtable logHash)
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
				return "CONSTRUCTION_LEVEL_UP";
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

		/// <summary>
		/// This log names the property BuildingLv rather than BuildingLevel, but it writes the same
		/// "building_lv" key as the start and end logs.
		/// </summary>
		public int BuildingLv 
		{
			set
			{
				this.buildingLv = value;
				this.LogEntry ["building_lv"] = this.buildingLv;
			}

			get
			{
				return this.buildingLv;
			}
		}

		public int AfBuildingLv 
		{
			set
			{
				this.afBuildingLv = value;
				this.LogEntry ["af_building_lv"] = this.afBuildingLv;
			}

			get
			{
				return this.afBuildingLv;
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

		/// <summary>
		/// The key order follows the constructor's assignment order. The getter hands out this
		/// list, not a copy.
		/// </summary>
		private List<string> logFields = new List<string>{"session_id", "building_id", "building_type", "has_material1", "building_lv", "af_building_lv", "use_money", "use_material1", "af_money"};
		public override List<string> LogFields 
		{
			get
			{
				return this.logFields;
			}
		}

		private string logId = "010403";
		public override string LogId
		{
			get
			{
				return this.logId;
			}
		}
	}
}
