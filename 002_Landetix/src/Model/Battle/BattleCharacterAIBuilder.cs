/*
 * Builds a character's battle AI from master data. It loads every action entry for one AI ID,
 * orders them by ActionOrder and converts each through BattleAIActionBuilder. It then fills
 * skill-name placeholders in special-action messages from neighbouring skill actions.
 * BuildByBattleAIID pairs that list with a substitute normal attack action.
 */
using System;
using Landetix.Dao.MasterData;
using System.Collections.Generic;
using TeldaRel.Transaction;

namespace Landetix.Model.Battle
{
	public class BattleCharacterAIBuilder
	{
		private BattleAIActionBuilder aiActionBuilder;

		public BattleCharacterAIBuilder()
		{
			this.aiActionBuilder = new BattleAIActionBuilder();
		}
		
		/// WARNING alert スキルを置き換える行動は含まれない.
		public BattleCharacterAI BuildByBattleAIID (uint battleAIID)
		{
			List<BattleAIActionModel> aiActionModelList = BuildAIActionModelList(battleAIID);
			// スキルで置き換えられた場合に実行する通常攻撃.
			BattleAIActionModel substituteNormalAttackModel = aiActionBuilder.BuildSubstituteNormalAttackAction();
			BattleCharacterAI battleCharacaterAI = new BattleCharacterAI (aiActionModelList, substituteNormalAttackModel);
			return battleCharacaterAI;
		}
		
		public List<BattleAIActionModel> BuildAIActionModelList(uint battleAIID)
		{
			// The master must already be loaded into HeapManager under its type name. Otherwise
			// building throws an exception rather than returning an empty AI.
			BattleAIActionMaster aiActionMasterDao = (BattleAIActionMaster)HeapManager.Get (typeof(BattleAIActionMaster).ToString ());
			if (aiActionMasterDao == null) {
				throw new System.Exception ("Could not find AIActionMaster.");
			}
			List<BattleAIActionMasterEntry> aiActionMasterEntries = 
				aiActionMasterDao.GetAllMatchedEntry<BattleAIActionMasterEntry> (
				delegate(BattleAIActionMasterEntry entry) {
					return entry.BattleAIID == battleAIID;
				}
			);
			// Sorts by ascending ActionOrder. The placeholder lookup below depends on this order,
			// since "previous" and "next" mean neighbours in this list.
			aiActionMasterEntries.Sort (delegate(BattleAIActionMasterEntry a, BattleAIActionMasterEntry b) {
				return (int)a.ActionOrder - (int)b.ActionOrder;
			});
			
			List<BattleAIActionModel> aiActionModels = new List<BattleAIActionModel>();
			foreach (BattleAIActionMasterEntry aiActionMasterEntry in aiActionMasterEntries) {
				aiActionModels.Add (aiActionBuilder.BuildByAIActionMaster (aiActionMasterEntry));
			}
			
			ReplaceSpecialActionMessagePlaceHolder (aiActionModels);
			
			return aiActionModels;
		}
		
		public const string 	PrevSkillPlaceHolder 	= "$PrevSkill$";
		public const string		NextSkillPlaceHolder	= "$NextSkill$";
		
		/// <summary>
		/// Only SpecialAction entries are edited. One message may hold both placeholders, and each
		/// is replaced on its own.
		/// </summary>
		private void ReplaceSpecialActionMessagePlaceHolder (List<BattleAIActionModel> aiActionModels)
		{
			if (aiActionModels == null || aiActionModels.Count == 0) {
				return;
			}
			
			for (int currentIndex = 0; currentIndex < aiActionModels.Count; currentIndex++) {
				BattleAIActionModel aiActionModel = aiActionModels [currentIndex];
				if (aiActionModel.AIActionType != BattleAIActionType.SpecialAction) {
					continue;
				}
				
				if (aiActionModel.SpecialAction.Message.Contains (PrevSkillPlaceHolder)) {
					ReplacePrevSkillPlaceHolder (aiActionModels, currentIndex, PrevSkillPlaceHolder);
				}
				
				if (aiActionModel.SpecialAction.Message.Contains (NextSkillPlaceHolder)) {
					ReplaceNextSkillPlaceHolder (aiActionModels, currentIndex, NextSkillPlaceHolder);
				}
			}
		}
		
		private void ReplacePrevSkillPlaceHolder (List<BattleAIActionModel> aiActionModels, int currentIndex, string placeHolder)
		{
			BattleAIActionModel currentModel = aiActionModels [currentIndex];
			// currentIndex is a by-value parameter, so reusing it as the loop variable leaves the
			// caller's loop alone. Searches backward for the nearest ActiveSkill that has a skill
			// set; for example, [ActiveSkill "Fire", NormalAttack, SpecialAction] gives "Fire".
			for (currentIndex = currentIndex - 1; currentIndex >= 0; currentIndex -- ) {
				BattleAIActionModel tempModel = aiActionModels [currentIndex];
				if (tempModel.AIActionType == BattleAIActionType.ActiveSkill &&
					tempModel.ActiveSkill != null) {
					string invokableSkillName = tempModel.ActiveSkill.NormalSkillParam.Name;
					currentModel.SpecialAction.ReplaceMessage (placeHolder, invokableSkillName);
					return;
				}
			}
			
			// No earlier skill was found, so the localized text for the "skill" key is used
			// instead.
			string defaultMsg = TeldaRel.Localize.Text.Get("skill");
			currentModel.SpecialAction.ReplaceMessage (placeHolder, defaultMsg);
		}
		
		private void ReplaceNextSkillPlaceHolder (List<BattleAIActionModel> aiActionModels, int currentIndex, string placeHolder)
		{
			BattleAIActionModel currentModel = aiActionModels [currentIndex];
			// Same search run forward: the nearest later ActiveSkill supplies the name, else the
			// localized default below.
			for (currentIndex = currentIndex + 1; currentIndex < aiActionModels.Count; currentIndex ++ ) {
				BattleAIActionModel tempModel = aiActionModels [currentIndex];
				if (tempModel.AIActionType == BattleAIActionType.ActiveSkill &&
					tempModel.ActiveSkill != null) {
					string invokableSkillName = tempModel.ActiveSkill.NormalSkillParam.Name;
					currentModel.SpecialAction.ReplaceMessage (placeHolder, invokableSkillName);
					return;
				}
			}
			
			string defaultMsg = TeldaRel.Localize.Text.Get("skill");
			currentModel.SpecialAction.ReplaceMessage (placeHolder, defaultMsg);
		}
	}
}
