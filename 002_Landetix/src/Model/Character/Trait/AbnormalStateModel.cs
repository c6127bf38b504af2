/*
 * Wraps one abnormal-state master entry, exposing its ID, name, description, recover rate table
 * and validity directly from the entry. The battle special action is built from the entry's action
 * ID on first access and cached. If building returns null, an error is logged and null is
 * returned. The field then stays null, so the build is tried again on the next access.
 */
using System;


using Landetix.Model.Battle;

using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.Trait
{
	public class AbnormalStateModel
	{
		#region fields
		private AbnormalStateMasterEntry master;
		private BattleSpecialActionModel battleSpecialActionModel;
		#endregion

		public AbnormalStateModel(AbnormalStateMasterEntry master)
		{
			this.master = master;
		}

		public bool IsValid
		{
			get
			{
				return master.IsValid();
			}
		}

		public uint ID
		{
			get
			{
				return master.ID;
			}
		}

		public string Name
		{
			get
			{
				return master.Name;
			}
		}

		public string Description
		{
			get
			{
				return master.Description;
			}
		}

		public uint[] GetRecoverRateTable
		{
			get
			{
				return master.RecoverRateTable;
			}
		}

		public BattleSpecialActionModel BattleSpecialActionModel
		{ 
			get
			{
				if(battleSpecialActionModel == null)
				{
					battleSpecialActionModel = new BattleSpecialActionBuilder().BuildByID(master.BattleSpecialActionID);
					if(battleSpecialActionModel == null)
					{
						global::Debug.LogError(String.Format("failed to build BattleSpecialActionModel by id[{0}]", master.BattleSpecialActionID));
					}
				}
				return battleSpecialActionModel;
			}
		}
	}
}
