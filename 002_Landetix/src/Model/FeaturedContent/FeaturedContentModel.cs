/*
 * Picks which featured gacha content to show on its own, based on master data and the player's
 * view history. The constructor loads both data stores through Dao.GetInstance, and every later
 * query reads them. GetValidAutoPlayGachaContent and HasAutoPlayFeaturedContent return in-period
 * auto-play entries the player has not viewed. UpdateGachaContentViewHistory records an entry as
 * viewed, which drops it from those results.
 */
using System;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Character.Evolution;

namespace Landetix.Model.FeaturedContent
{
	public class FeaturedContentModel
	{
		private Landetix.Dao.MasterData.FeaturedGachaContentMaster featuredGachaContentMaster;

		private Landetix.Dao.PlayerData.UserFeaturedContentViewHistoryData userFeaturedContentViewHistoryData;

		/// <summary>
		/// Guards Initialize so the two stores are fetched only on its first call.
		/// </summary>
		private bool isInitialized;

		public bool HasAutoPlayFeaturedContent
		{
			get
			{
				// Runs the full filter and sort on every read, so the result follows the latest
				// view history.
				return this.GetValidAutoPlayGachaContent().Count > 0;
			}
		}

		public FeaturedContentModel()
		{
			this.Initialize();
		}

		private void Initialize()
		{
			if (this.isInitialized)
			{
				return;
			}
			this.featuredGachaContentMaster = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.MasterData.FeaturedGachaContentMaster>();
			this.userFeaturedContentViewHistoryData = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.PlayerData.UserFeaturedContentViewHistoryData>();
			this.isInitialized = true;
		}

		public List<Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry> GetValidAutoPlayGachaContent()
		{
			// Keeps only entries that are both inside their valid period and flagged auto-play; if
			// none match, that empty list is returned as is.
			List<Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry> validContents = this.featuredGachaContentMaster.GetAllMatchedEntry((Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry content) => content.IsValidPeriod && content.IsAutoPlay);
			if (validContents.Count == 0)
			{
				return validContents;
			}
			List<Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry> unviewedContents = new List<Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry>();
			foreach (Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry content in validContents)
			{
				// An entry counts as viewed only if its exact period was recorded, so the same ID
				// run again with new start or end times shows again.
				if (!this.IsGachaContentViewed(content))
				{
					unviewedContents.Add(content);
				}
			}
			// Ascending ID order, so IDs 7, 3, 5 come back as 3, 5, 7.
			unviewedContents.Sort((Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry entryA, Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry entryB) => entryA.ID.CompareTo(entryB.ID));
			return unviewedContents;
		}

		public List<Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry> GetGachaContentByID(List<uint> ids)
		{
			List<Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry> contents = new List<Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry>();
			foreach (uint id in ids)
			{
				uint contentID = id;
				// An ID with no entry, or whose entry is out of period, is skipped, so the result
				// can be shorter than ids; a repeated ID adds its entry twice.
				Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry firstMatchedEntry = this.featuredGachaContentMaster.GetFirstMatchedEntry((Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry content) => content.ID == contentID && content.IsValidPeriod);
				if (firstMatchedEntry != null)
				{
					contents.Add(firstMatchedEntry);
				}
			}
			contents.Sort((Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry entryA, Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry entryB) => entryA.ID.CompareTo(entryB.ID));
			return contents;
		}

		public uint GetEvolutionCharacterID(uint characterID)
		{
			EvolutionSetBuilder evolutionSetBuilder = new EvolutionSetBuilder();
			IList<Landetix.Model.Character.Evolution.EvolutionSetModel> evolutionSets = evolutionSetBuilder.BuildByFromCharacterID(characterID);
			// No evolution sets means no evolution, so the input ID is returned; otherwise only
			// the first set's target is used.
			if (evolutionSets.Count < 1)
			{
				return characterID;
			}
			return evolutionSets[0].ToCharacter;
		}

		public void UpdateGachaContentViewHistory(Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry entry)
		{
			// Makes the call idempotent: a second call with the same entry and period adds
			// nothing.
			if (this.IsGachaContentViewed(entry))
			{
				return;
			}
			Landetix.Dao.PlayerData.UserFeaturedContentViewHistoryDataEntry userFeaturedContentViewHistoryDataEntry = new Landetix.Dao.PlayerData.UserFeaturedContentViewHistoryDataEntry();
			userFeaturedContentViewHistoryDataEntry.ContentType = Landetix.Dao.PlayerData.FeaturedContentType.Gacha;
			userFeaturedContentViewHistoryDataEntry.ContentID = entry.ID;
			userFeaturedContentViewHistoryDataEntry.StartTime = entry.StartTime;
			userFeaturedContentViewHistoryDataEntry.EndTime = entry.EndTime;
			// NextID is read before InsertEntry so the new row gets its ID before it is stored.
			userFeaturedContentViewHistoryDataEntry.ID = this.userFeaturedContentViewHistoryData.NextID();
			this.userFeaturedContentViewHistoryData.InsertEntry(userFeaturedContentViewHistoryDataEntry);
			// Called after the insert, so the new history row is included in this dirty-data
			// update.
			HeapManager.UpdateDirtyDao(false, null, true);
		}

		private bool IsGachaContentViewed(Landetix.Dao.MasterData.FeaturedGachaContentMasterEntry entry)
		{
			// Matches on content type, ID, start time and end time together.
			return this.userFeaturedContentViewHistoryData.GetFirstMatchedEntry((Landetix.Dao.PlayerData.UserFeaturedContentViewHistoryDataEntry history) => history.ContentType == Landetix.Dao.PlayerData.FeaturedContentType.Gacha && history.ContentID == entry.ID && history.StartTime == entry.StartTime && history.EndTime == entry.EndTime) != null;
		}
	}
}
