/*
 * Finds cut scene shots and indexes them. The master queries match entries by shot ID or by cut
 * scene ID, sort them in place and return them through the ICutSceneShotMasterEntry interface.
 * CutSceneShotMasterList takes such a sorted list and indexes it three levels deep, by cut scene,
 * then play order, then part. Each innermost list keeps the order it was given.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// The shots of the cut scenes, found by cut scene and ordered by play order, then ID.
	/// </summary>
	public abstract class CutSceneShotMasterBase<TEntry> : TeldaRel.Transaction.ImmutableDaoBase<TEntry>, ICutSceneShotMaster
		where TEntry : CutSceneShotMasterEntryBase
	{
		protected CutSceneShotMasterBase(IList list) : base(list) {}
		protected CutSceneShotMasterBase(IDictionary dict) : base(dict) {}

		public List<ICutSceneShotMasterEntry> FindAllByIDs(List<uint> ids)
		{
			// IDs with no row are skipped, and a duplicate in ids still yields its entry once.
			return Sorted(GetAllMatchedEntry(each => ids.Contains(each.ID)));
		}

		public List<ICutSceneShotMasterEntry> FindAllByCutSceneIDs(List<uint> cutSceneIds)
		{
			return Sorted(GetAllMatchedEntry(each => cutSceneIds.Contains(each.CutSceneID)));
		}

		public List<ICutSceneShotMasterEntry> FindByCutSceneID(uint cutSceneID)
		{
			return FindAllByCutSceneIDs(new List<uint> { cutSceneID });
		}

		public ICutSceneShotMasterList FindMasterListByCutSceneID(uint cutSceneID)
		{
			return new CutSceneShotMasterList(FindByCutSceneID(cutSceneID));
		}

		public ICutSceneShotMasterList FindMasterListByCutSceneIDs(List<uint> cutSceneIds)
		{
			return new CutSceneShotMasterList(FindAllByCutSceneIDs(cutSceneIds));
		}

		private static List<ICutSceneShotMasterEntry> Sorted(List<TEntry> entries)
		{
			// Entries from several cut scenes are sorted together, not per scene. For shots A
			// (scene 1, order 2) and B (scene 2, order 1), B comes first; separating the scenes is
			// left to CutSceneShotMasterList.
			entries.Sort((a, b) => a.PlayOrder != b.PlayOrder ? a.PlayOrder.CompareTo(b.PlayOrder) : a.ID.CompareTo(b.ID));
			// ConvertAll builds a new list of the interface type and keeps the sorted order.
			return entries.ConvertAll(each => (ICutSceneShotMasterEntry)each);
		}
	}

	/// <summary>
	/// Shots grouped by cut scene, play order and part, each group in the list's order.
	/// </summary>
	public class CutSceneShotMasterList : ICutSceneShotMasterList
	{
		public CutSceneShotMasterList(List<ICutSceneShotMasterEntry> list)
		{
			List = list;
			CutScenePartIDMap = new HashSet<uint>();
			ByCutSceneIDAndPlayOrderAndPartID = new Dictionary<uint, Dictionary<uint, Dictionary<uint, List<ICutSceneShotMasterEntry>>>>();
			foreach (var each in list)
			{
				// Despite the name, CutScenePartIDMap is a set: it holds each distinct PartID
				// across every cut scene in the list.
				CutScenePartIDMap.Add(each.PartID);
				Dictionary<uint, Dictionary<uint, List<ICutSceneShotMasterEntry>>> byPlayOrder;
				if (!ByCutSceneIDAndPlayOrderAndPartID.TryGetValue(each.CutSceneID, out byPlayOrder))
				{
					ByCutSceneIDAndPlayOrderAndPartID[each.CutSceneID] = byPlayOrder = new Dictionary<uint, Dictionary<uint, List<ICutSceneShotMasterEntry>>>();
				}
				Dictionary<uint, List<ICutSceneShotMasterEntry>> byPart;
				if (!byPlayOrder.TryGetValue(each.PlayOrder, out byPart))
				{
					byPlayOrder[each.PlayOrder] = byPart = new Dictionary<uint, List<ICutSceneShotMasterEntry>>();
				}
				// Each level is created the first time its key appears. Shots that share a cut
				// scene, play order and part all go into one list, in list order.
				if (!byPart.ContainsKey(each.PartID))
				{
					byPart[each.PartID] = new List<ICutSceneShotMasterEntry>();
				}
				byPart[each.PartID].Add(each);
			}
		}

		public List<ICutSceneShotMasterEntry> List { get; private set; }

		public HashSet<uint> CutScenePartIDMap { get; private set; }

		public Dictionary<uint, Dictionary<uint, Dictionary<uint, List<ICutSceneShotMasterEntry>>>> ByCutSceneIDAndPlayOrderAndPartID { get; private set; }
	}
}
