using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.Model.CutScene
{
	/// <summary>
	/// Builds cut scenes from the shot master: one group of actions a play order, one action a
	/// part, the part's later shots in that play order chained on as its next actions.
	/// </summary>
	public class CutSceneBuilder<TShotMaster, TCutScene>
		where TShotMaster : ICutSceneShotMaster
		where TCutScene : ICutScene
	{
		public ICutScene BuildCutSceneByCutSceneID(uint cutSceneID)
		{
			return BuildCutSceneMultiByCutSceneIDs(new List<uint> { cutSceneID })[0];
		}

		public List<ICutScene> BuildCutSceneMultiByCutSceneIDs(List<uint> cutSceneIDs)
		{
			var shotMaster = (ICutSceneShotMaster)HeapManager.Get(typeof(TShotMaster).ToString());
			var partMaster = (CutScenePartMaster)HeapManager.Get(typeof(CutScenePartMaster).ToString());
			var actionMaster = (CutSceneActionMaster)HeapManager.Get(typeof(CutSceneActionMaster).ToString());
			var byCutScene = shotMaster.FindMasterListByCutSceneIDs(cutSceneIDs).ByCutSceneIDAndPlayOrderAndPartID;

			var cutScenes = new List<ICutScene>();
			foreach (uint cutSceneID in cutSceneIDs)
			{
				var groups = new List<List<ICutSceneAction>>();
				Dictionary<uint, Dictionary<uint, List<ICutSceneShotMasterEntry>>> byPlayOrder;
				if (byCutScene.TryGetValue(cutSceneID, out byPlayOrder))
				{
					var playOrders = new List<uint>(byPlayOrder.Keys);
					playOrders.Sort();
					foreach (uint playOrder in playOrders)
					{
						var group = new List<ICutSceneAction>();
						foreach (var shots in byPlayOrder[playOrder].Values)
						{
							CutSceneAction next = null;
							for (int i = shots.Count - 1; i >= 0; i--)
							{
								var part = partMaster.GetFirstMatchedEntry(each => each.ID == shots[i].PartID);
								var action = actionMaster.GetFirstMatchedEntry(each => each.ID == shots[i].ActionID);
								next = new CutSceneAction(shots[i], part, action == null ? null : action.Action, next);
							}
							group.Add(next);
						}
						groups.Add(group);
					}
				}
				cutScenes.Add((TCutScene)Activator.CreateInstance(typeof(TCutScene), cutSceneID, groups));
			}
			return cutScenes;
		}

		/// <summary>
		/// A shot as it plays: its part is its component, the shot's setting for that part
		/// overrides the part's own.
		/// </summary>
		private class CutSceneAction : ICutSceneAction
		{
			private readonly ICutSceneShotMasterEntry shot;

			private readonly List<ICutSceneAction> nextActions = new List<ICutSceneAction>();

			public CutSceneAction(ICutSceneShotMasterEntry shot, CutScenePartMasterEntry part, string action, ICutSceneAction next)
			{
				this.shot = shot;
				Action = action;
				ComponentType = part.ComponentType;
				ComponentController = part.ComponentController;
				PartSetting = part.Setting;
				Dictionary<string, object> setting;
				Setting = shot.Setting.TryGetValue(shot.PartID, out setting) ? setting : null;
				if (next != null)
				{
					nextActions.Add(next);
				}
			}

			public uint ID { get { return ((DaoEntry)shot).ID; } }

			public uint PlayOrder { get { return shot.PlayOrder; } }

			public uint ActionID { get { return shot.ActionID; } }

			public string Action { get; private set; }

			public uint ComponentID { get { return shot.PartID; } }

			public uint ComponentType { get; private set; }

			public string ComponentController { get; private set; }

			public Dictionary<string, object> Setting { get; private set; }

			public Dictionary<string, object> PartSetting { get; private set; }

			public bool HasNextActions { get { return nextActions.Count > 0; } }

			public IEnumerator GetNextActionIterator()
			{
				return nextActions.GetEnumerator();
			}
		}
	}
}
