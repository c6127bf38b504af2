/*
 * Turns a war field's event master rows into cut scene objects. The uint overload fetches that war
 * field's rows from the heap and passes them to the list overload. The list overload keeps only
 * rows with a nonzero CutSceneID, collects each distinct cut scene ID once, and hands the IDs to a
 * CutSceneBuilder that reads WarFieldCutSceneShotMaster shots.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.Trait;
using Landetix.Model.CutScene;
using TeldaRel.Transaction;
using UnityEngine;

namespace Landetix.Model.WarField
{
	public class CutScene : CutSceneBase
	{
		public CutScene(uint id, List<List<ICutSceneAction>> cutSceneActions) : base(id, cutSceneActions) { }
		
		public static List<ICutScene> CreateMulti(uint warFieldID)
		{
			WarFieldEventMaster warFieldEventMasterDao = (WarFieldEventMaster)HeapManager.Get(typeof(WarFieldEventMaster).ToString());
			List<WarFieldEventMasterEntry> warFieldEventMasters = warFieldEventMasterDao.FindByWarFieldID(warFieldID);
			
			return CreateMulti(warFieldEventMasters);
		}
		
		public static List<ICutScene> CreateMulti(List<WarFieldEventMasterEntry> warFieldEventMasters)
		{
			// Only the keys of this dictionary matter; every value is null, so it works as a set
			// and a CutSceneID shared by several events is listed once.
			Dictionary<uint, object> cutSceneIDMap = new Dictionary<uint, object>();
			Dictionary<uint, WarFieldEventMasterEntry> cutSceneEventMap = new Dictionary<uint, WarFieldEventMasterEntry>();
			
			warFieldEventMasters.ForEach(delegate(WarFieldEventMasterEntry each) {
				if (each.CutSceneID > 0)
				{
					Debug.Log(each.ToString());
					if (!cutSceneIDMap.ContainsKey(each.CutSceneID))
					{
						cutSceneIDMap.Add(each.CutSceneID, null);
					}
					
					// Add throws ArgumentException if two kept rows share an event ID.
					cutSceneEventMap.Add(each.ID, each);
				}
			});
			
			List<uint> cutSceneIDs = new List<uint>();
			foreach (KeyValuePair<uint, object> entry in cutSceneIDMap)
			{
				cutSceneIDs.Add(entry.Key);
			}
			
			CutSceneBuilder<WarFieldCutSceneShotMaster, CutScene> builder = new CutSceneBuilder<WarFieldCutSceneShotMaster, CutScene>();
			return builder.BuildCutSceneMultiByCutSceneIDs(cutSceneIDs);
		}
	}
}
