/*
 * Records the end of a building's construction as one log entry of twelve integer values. Each
 * public property keeps its value in a private field and, in the same setter, writes it into the
 * base class's LogEntry under a snake_case key, so the entry matches the properties whichever way
 * they are set. The full constructor fills every value through those setters. The empty,
 * dictionary and hashtable constructors leave the filling to the caller or to the base class.
 * LogFields, LogId and SakashoLogLabel supply the key list, the id string and the label that
 * belong with the entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	public class ConstructionEndLog : ComboLogBase
	{
		private int sessionId;
		private int buildingId;
		private int buildingType;
		private int buildingLevel;
		private int hasMaterial1;
		private int hasMoney1;
		private int needTime;
		private int elapsedTime;
		private int useGem;
		private int isLevelUp;
		private int isCancelled;
		private int afBuildingLv;
		
		/// <summary>
		/// Assigns through the properties rather than the fields, so each argument also reaches
		/// LogEntry. Writing a private field directly would leave its key missing from the entry.
		/// </summary>
		public ConstructionEndLog(int sessionId, int buildingId, int buildingType, int buildingLevel, int hasMaterial1, int hasMoney1, int needTime, int elapsedTime, int useGem, int isLevelUp, int isCancelled, int afBuildingLv)
		{
			this.SessionId = sessionId;
			this.BuildingId = buildingId;
			this.BuildingType = buildingType;
			this.BuildingLevel = buildingLevel;
			this.HasMaterial1 = hasMaterial1;
			this.HasMoney1 = hasMoney1;
			this.NeedTime = needTime;
			this.ElapsedTime = elapsedTime;
			this.UseGem = useGem;
			this.IsLevelUp = isLevelUp;
			this.IsCancelled = isCancelled;
			this.AfBuildingLv = afBuildingLv;
		}

		/// <summary>
		/// Writes nothing to LogEntry. Any value the caller wants must be set afterwards through
		/// the properties.
		/// </summary>
		public ConstructionEndLog() : base()
		{
		}

		/// <summary>
		/// Passes the dictionary to the base class's InitializeByDict. Nothing in this class reads
		/// the dictionary's keys itself.
		/// </summary>
		public ConstructionEndLog(Dictionary<string, object> logDict)
		{
			this.InitializeByDict (logDict);
		}

		public ConstructionEndLog(System.Collections.Hashtable logHash)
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
				return "CONSTRUCTION_END";
			}
		}

		/// <summary>
		/// Every setter below uses the same two steps: store the field, then copy it into LogEntry
		/// under a key that logFields also lists. For example, setting SessionId to 7 leaves
		/// LogEntry["session_id"] holding 7. A new property needs both steps and a matching name in
		/// logFields.
		/// </summary>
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
		/// The field is named buildingLevel, but the key is "building_lv", the same key the sibling
		/// construction logs use.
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

		public int HasMoney1 
		{
			set
			{
				this.hasMoney1 = value;
				this.LogEntry ["has_money1"] = this.hasMoney1;
			}

			get
			{
				return this.hasMoney1;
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

		public int ElapsedTime 
		{
			set
			{
				this.elapsedTime = value;
				this.LogEntry ["elapsed_time"] = this.elapsedTime;
			}
			
			get
			{
				return this.elapsedTime;
			}
		}

		public int UseGem 
		{
			set
			{
				this.useGem = value;
				this.LogEntry ["use_gem"] = this.useGem;
			}

			get
			{
				return this.useGem;
			}
		}

		public int IsLevelUp 
		{
			set
			{
				this.isLevelUp = value;
				this.LogEntry ["is_level_up"] = this.isLevelUp;
			}

			get
			{
				return this.isLevelUp;
			}
		}
		public int IsCancelled 
		{
			set
			{
				this.isCancelled = value;
				this.LogEntry ["is_cancelled"] = this.isCancelled;
			}

			get
			{
				return this.isCancelled;
			}
		}
		/// <summary>
		/// Writes the "af_" key. BuildingLevel writes "building_lv", so both levels can be set and
		/// stored side by side.
		/// </summary>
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

		/// <summary>
		/// Each instance builds its own list, and the getter returns that list itself rather than a
		/// copy, so a change made through LogFields stays on this instance. Its order follows the
		/// constructor's parameter order.
		/// </summary>
		private List<string> logFields = new List<string>{"session_id", "building_id", "building_type", "building_lv", "has_material1", "has_money1", "need_time", "elapsed_time", "use_gem", "is_level_up", "is_cancelled", "af_building_lv"};
		public override List<string> LogFields 
		{
			get
			{
				return this.logFields;
			}
		}

		private string logId = "010402";
		public override string LogId
		{
			get
			{
				return this.logId;
			}
		}
	}
}
