/*
 * Wraps a battle active skill master entry in a read-only model whose getters read straight from
 * that entry. The builder looks the entry up through the master DAO, keyed by the ID's decimal
 * string, and throws when no entry is found.
 */
namespace Landetix.Model.Character
{
	using System;
	using Landetix.Dao.MasterData;

	public class BattleActiveSkillModel
	{
		private BattleActiveSkillMasterEntry battleActiveSkillMaster;

		public BattleActiveSkillModel(BattleActiveSkillMasterEntry battleActiveSkillMaster)
		{
			this.battleActiveSkillMaster = battleActiveSkillMaster;
		}

		public uint ID
		{
			get
			{
				return this.battleActiveSkillMaster.ID;
			}
		}

		public string Name
		{
			get
			{
				return this.battleActiveSkillMaster.Name;
			}
		}

		public string NameWithoutAbnormalState
		{
			get
			{
				return this.battleActiveSkillMaster.NameWithoutAbnormalState;
			}
		}

		public String Description
		{
			get
			{
				return this.battleActiveSkillMaster.Description;
			}
		}

		public int IsSuperSkill
		{
			get
			{
				return this.battleActiveSkillMaster.IsSuperSkill;
			}
		}

		public override string ToString()
		{
			return String.Format("[BattleActiveSkillModel: ID={0}, Name={1}, Description={2}]", this.ID, this.Name, this.Description);
		}
	}

	public class BattleActiveSkillBuilder
	{
		public BattleActiveSkillModel BuildByMaster(BattleActiveSkillMasterEntry battleActiveSkillMaster)
		{
			return new BattleActiveSkillModel(battleActiveSkillMaster);
		}

		public BattleActiveSkillModel BuildByID(uint id)
		{
			var dao = DaoFacade.GetDao<BattleActiveSkillMaster> ();
			// The `as` cast yields null both when no entry exists and when the entry is another
			// type, so either case reaches the exception below.
			var battleActiveSkillMaster = dao.GetEntry (id.ToString()) as BattleActiveSkillMasterEntry;
			if (battleActiveSkillMaster == null) {
				throw new Exception (String.Format ("Master not found! id={0}", id));
			}

			return this.BuildByMaster (battleActiveSkillMaster);
		}
	}
}
