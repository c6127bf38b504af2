/*
 * Assembles quests from master data and per-user progress, and decides whether each is cleared.
 * QuestModelBuilder fetches the three data stores from HeapManager and pairs each quest master
 * entry with its user progress, creating and inserting that progress when it is missing. It builds
 * the conditions through QuestConditionModelBuilder. QuestModel then checks those conditions and
 * writes a clear back into the user progress.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

using Landetix.Dao.PlayerData;
using static Landetix.Library.DeviceInformation;

namespace Landetix.Model.Quest
{
	public class QuestModel
	{
		public QuestModel (QuestMasterEntry master, UserQuestDataEntry userQuestData, List<AbstractQuestConditionModel> conditions, Platform platform)
		{
			this.master = master;
			this.userQuestData = userQuestData;
			this.conditions = conditions;
			this.platform = platform;
		}
		
		/// <summary>
		/// A stored clear short-circuits the checks. Otherwise conditions are tested in list order,
		/// and the first failing one returns false; when all pass, the clear is written to the user
		/// data, so later calls return true without rechecking.
		/// </summary>
		public bool IsCleared()
		{
			if( userQuestData.IsCleared )
			{
				Debug.Log("already cleared");
				return userQuestData.IsCleared;
			}
			foreach( AbstractQuestConditionModel condition in conditions )
			{
				if( !condition.IsCleared() )
				{
					return false;
				}
			}
			userQuestData.IsCleared = true;
			return userQuestData.IsCleared;
		}
		
		public string GetPlatformQuestKey()
		{
			// Only AndroidOwnStore returns the Android key; every other platform, including those
			// with no case here, returns the iOS key.
			switch ( platform )
			{
				case Platform.AndroidOwnStore:
					return master.APIKeyAndroid;
				case Platform.Android:
					return master.APIKeyIOS;
				case Platform.AndroidOwnStoreDebug:
					return master.APIKeyIOS;
				case Platform.AndroidDebug:
					return master.APIKeyIOS;
				default:
					return master.APIKeyIOS;
			}
		}
		
		private QuestMasterEntry master;
		private List<AbstractQuestConditionModel> conditions;
		private UserQuestDataEntry userQuestData;
		private Platform platform;
	}
	
	/// <summary>
	/// Builder class of QuestModel
	/// </summary>
	public class QuestModelBuilder
	{
		QuestMaster questMasterDao;
		QuestConditionMaster questConditionMasterDao;
		UserQuestData userQuestDataDao;
		
		private QuestConditionModelBuilder questConditionModelBuilder;
		private Platform platform;

		public QuestModelBuilder (QuestConditionModelBuilder questConditionModelBuilder, Platform platform)
		{
			this.questConditionModelBuilder = questConditionModelBuilder;
			// Each store is looked up by its type's full name string and cast to that type.
			this.userQuestDataDao = (UserQuestData)HeapManager.Get (typeof( UserQuestData ).ToString ());
			this.questMasterDao = (QuestMaster)HeapManager.Get (typeof( QuestMaster ).ToString ());
			this.questConditionMasterDao = (QuestConditionMaster)HeapManager.Get (typeof( QuestConditionMaster ).ToString ());
			this.platform = platform;
		}
		
		public List<QuestModel> BuildAll ()
		{
			// Only quests the master marks valid are built; a quest without conditions throws and
			// stops the whole build.
			List<QuestMasterEntry> allQuests = this.questMasterDao.FindAllValidQuests ();
			List<QuestModel> all = new List<QuestModel> ();
			foreach (QuestMasterEntry questMasterEntry in allQuests) {
				all.Add (BuildByQuestMasterEntry (questMasterEntry));
			}
			return all;
		}
		
		public QuestModel BuildByQuestID (uint questID)
		{
			// The master is keyed by the ID's decimal string.
			QuestMasterEntry questMasterEntry = this.questMasterDao.GetEntry (questID.ToString ()) as QuestMasterEntry;
			if (questMasterEntry == null) {
				throw new KeyNotFoundException ("questID: " + questID + " has no entry on QuestMaster");
			}
			return BuildByQuestMasterEntry (questMasterEntry);
		}
		
		private QuestModel BuildByQuestMasterEntry (QuestMasterEntry questMasterEntry)
		{
			// Missing progress is created and inserted, so building a quest also registers it for
			// the user, and the next build finds the same entry.
			UserQuestDataEntry userQuestData = this.userQuestDataDao.FindByQuestID (questMasterEntry.ID);
			if (userQuestData == null) {
				userQuestData = new UserQuestDataEntry (questMasterEntry.ID);
				this.userQuestDataDao.InsertEntry (userQuestData);
			}
			
			List<QuestConditionMasterEntry> questConditionMasterEntries = this.questConditionMasterDao.FindByQuestID (questMasterEntry.ID);
			// Without this check an empty condition list would make QuestModel.IsCleared return
			// true at once and store the clear.
			if (questConditionMasterEntries.Count == 0) {
				throw new KeyNotFoundException ("questID: " + questMasterEntry.ID + " has no conditions");
			}
			
			List<AbstractQuestConditionModel> questConditions = new List<AbstractQuestConditionModel> ();
			
			// Conditions keep the order the store returns, which is the order IsCleared tests
			// them.
			foreach (QuestConditionMasterEntry conditionMasterEntry in questConditionMasterEntries) {
				questConditions.Add (this.questConditionModelBuilder.BuildByQuestConditionMasterEntry (conditionMasterEntry));
			}
			
			return new QuestModel (questMasterEntry, userQuestData, questConditions, this.platform);
		}
	}
}
