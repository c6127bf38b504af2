/*
 * Records a character evolution: the object before and after, its new rarity, the money spent, and
 * the item or items used. Two full constructors differ only in how the used items are given. One
 * takes a single uint id, and the other takes a list that JoinUintList from the base class turns
 * into a string. Both store their result under the single key "use_item_id", so an entry holds
 * either a number or a joined string there. The remaining constructors and the descriptive
 * overrides follow the same shape as the other logs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	public class EvolutionLog : ComboLogBase
	{
		private uint mainObjId;
		private uint afMainObjId;
		private uint afRarity;
		private uint useMoney;
		private uint useItemId;
		private uint useItemType;
		private string useItemIds;
		
		/// <summary>
		/// Single-item form. It sets UseItemType before UseItemId, while logFields lists
		/// use_item_id first. Each setter writes only its own key, so the order does not matter
		/// here.
		/// </summary>
		public EvolutionLog(uint mainObjId, uint afterMainObjId, uint afterRarity, uint useMoney, uint useItemType, uint useItemId )
		{
			this.MainObjId = mainObjId;
			this.AfMainObjId = afterMainObjId;
			this.AfRarity = afterRarity;
			this.UseMoney = useMoney;
			this.UseItemType = useItemType;
			this.UseItemId = useItemId;
		}

		/// <summary>
		/// List form. It leaves the useItemId field at 0, and the joined string takes the
		/// "use_item_id" slot in LogEntry instead.
		/// </summary>
		public EvolutionLog(uint mainObjId, uint afterMainObjId, uint afterRarity, uint useMoney, uint useItemType, IList<uint> useItemIds )
		{
			this.MainObjId = mainObjId;
			this.AfMainObjId = afterMainObjId;
			this.AfRarity = afterRarity;
			this.UseMoney = useMoney;
			this.UseItemType = useItemType;
			this.UseItemIds = JoinUintList (useItemIds);
		}

		public EvolutionLog() : base()
		{
		}

		public EvolutionLog(Dictionary<string, object> logDict)
		{
			this.InitializeByDict (logDict);
		}

		public EvolutionLog(System.Collections.Hashtable logHash)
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
				return "EVOLUTION";
			}
		}

		public uint MainObjId 
		{
			set
			{
				this.mainObjId = value;
				this.LogEntry ["main_obj_id"] = this.mainObjId;
			}

			get
			{
				return this.mainObjId;
			}
		}

		public uint AfMainObjId 
		{
			set
			{
				this.afMainObjId = value;
				this.LogEntry ["af_main_obj_id"] = this.afMainObjId;
			}

			get
			{
				return this.afMainObjId;
			}
		}

		public uint AfRarity 
		{
			set
			{
				this.afRarity = value;
				this.LogEntry ["af_rarity"] = this.afRarity;
			}

			get
			{
				return this.afRarity;
			}
		}

		public uint UseMoney 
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

		public uint UseItemType 
		{
			set
			{
				this.useItemType = value;
				this.LogEntry ["use_item_type"] = this.useItemType;
			}
			
			get
			{
				return this.useItemType;
			}
		}

		/// <summary>
		/// Shares its key with UseItemIds. Whichever of the two setters runs last decides what
		/// "use_item_id" holds, while both backing fields keep their own values.
		/// </summary>
		public uint UseItemId 
		{
			set
			{
				this.useItemId = value;
				this.LogEntry ["use_item_id"] = this.useItemId;
			}

			get
			{
				return this.useItemId;
			}
		}

		/// <summary>
		/// Writes "use_item_id", not a separate plural key, so logFields needs only one entry for
		/// the two item properties.
		/// </summary>
		public string UseItemIds 
		{
			set
			{
				this.useItemIds = value;
				this.LogEntry ["use_item_id"] = this.useItemIds;
			}

			get
			{
				return this.useItemIds;
			}
		}

		/// <summary>
		/// Six keys. "use_item_id" appears once and covers both the single-id and joined-list
		/// forms.
		/// </summary>
		private List<string> logFields = new List<string>{"main_obj_id", "af_main_obj_id", "af_rarity", "use_money", "use_item_id", "use_item_type"};
		public override List<string> LogFields 
		{
			get
			{
				return this.logFields;
			}
		}

		private string logId = "010603";
		public override string LogId
		{
			get
			{
				return this.logId;
			}
		}
	}
}
