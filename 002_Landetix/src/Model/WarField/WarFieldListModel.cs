/*
 * Wraps a list of war field models and answers questions about the whole set. It reports whether
 * all fields, half of them, or all of them above an evaluation are cleared, and whether any field
 * is new. It also finds the last unlocked field and checks whether a given field is the only
 * uncleared one. ClearAllWarField marks every field cleared through each model's own
 * ClearWarField.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using System;
using System.Linq;
using Landetix.Model.Scenario;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.WarField {
	public class WarFieldListModel {
		private List<WarFieldModel> warFieldModels;

		public WarFieldListModel(List<WarFieldModel> warFieldModels) {
			this.warFieldModels = warFieldModels;
		}

		public List<WarFieldModel> WarFieldModels {
			get { return warFieldModels ;}
			private set { warFieldModels = value ;}
		}

		/// <summary>
		/// An empty list counts as all cleared, unlike IsClearedAllAboveEvaluation, which returns
		/// false for it.
		/// </summary>
		public bool IsClearedAll()
		{
			foreach (var warFieldModel in warFieldModels)
			{
				if (!warFieldModel.IsCleared)
				{
					return false;
				}
			}
			return true;
		}

		public bool IsClearedHalf()
		{
			// Integer division rounds the threshold down: with 5 fields, 5 / 2 = 2 cleared fields
			// are enough. An empty list gives 0 >= 0, which is true.
			return warFieldModels.Where(arg => arg.IsCleared).Count() >= warFieldModels.Count / 2;
		}

		public bool IsClearedAllAboveEvaluation(uint evaluation) {
			if (warFieldModels.Count == 0)
			{
				return false;
			}
			
			foreach (var warFieldModel in warFieldModels)
			{
				if (warFieldModel.IsClearedAboveEvaluation(evaluation) == false)
				{
					return false;
				}
			}

			return true;
		}

		public bool HasNewWarField()
		{
			foreach (var warFieldModel in warFieldModels)
			{
				if (warFieldModel.IsNew)
				{
					return true;
				}
			}

			return false;
		}

		public void ClearAllWarField()
		{
			foreach(var warFieldModel in warFieldModels)
			{
				warFieldModel.ClearWarField();
			}
		}
		
		/// <summary>
		/// Returns the last field in list order that is not locked, whether or not it is cleared.
		/// Returns null if every field is locked or the list is empty.
		/// </summary>
		public WarFieldModel GetUnclearedNewWarField()
		{
			WarFieldModel unclearedNewWarFieldModel = null;
			foreach(WarFieldModel warFieldModle in WarFieldModels){
				if(warFieldModle.IsLocked){
					continue;
				}else{
					unclearedNewWarFieldModel = warFieldModle;
				}
			}
			return unclearedNewWarFieldModel;
		}

		public bool IsLastUnclearedWarField (WarFieldModel warFieldModel)
		{
			List<WarFieldModel> unclearedList = GetUnclearedWarFields();

			Debug.Log ("未クリア戦場の数:" + unclearedList.Count);
			if (unclearedList.Count != 1) {
				return false;
			}

			Debug.Log("unclearedList[0].ID" + unclearedList[0].ID);
			Debug.Log("warFieldModel.ID" + warFieldModel.ID);

			// Matches by ID, so a separately built model for the same field also counts as the
			// last uncleared one.
			return unclearedList [0].ID == warFieldModel.ID;
		}

		private List<WarFieldModel> GetUnclearedWarFields(){
			List<WarFieldModel> unclearedWarFields = new List<WarFieldModel> ();
			Debug.Log ("WarFieldModelの数" + WarFieldModels.Count);
			WarFieldModels.ForEach(delegate(WarFieldModel warField) {
				if(!warField.IsCleared){
					unclearedWarFields.Add(warField);
				}
			});
			return unclearedWarFields;
		}
		
	}
}
