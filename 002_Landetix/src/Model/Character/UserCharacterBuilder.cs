/*
 * Builds UserCharacterModel objects from player character data entries and caches each model
 * against the entry it came from. Because of this cache, building the same entry ID again through
 * one builder instance returns the same model object. BuildByID, BuildByIds, BuildAll and
 * BuildAllAllowedInDeck all go through BuildByUserCharacterData, which fills the cache. The cache
 * also decides which models this instance may remove: Remove drops only the cache entry, while
 * RemoveEvenUserData first deletes the entry from the player data store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{

	public class UserCharacterBuilder
	{

		/// <summary>
		/// Cache from each built model to its source entry. BuildByUserCharacterData searches its
		/// values by entry ID, and both remove methods reject a model that is not a key here.
		/// </summary>
		private IDictionary<UserCharacterModel, IUserCharacterDataEntry> userCharacterDataEntryMap;
		/// <summary>
		/// One instance is shared by every model this builder creates; its BuildByID and
		/// BuildMaturedEffectByCharacterTypeIDs are handed to each model as delegates.
		/// </summary>
		private CharacterType.CharacterTypeBuilder characterTypeBuilder;

		public UserCharacterBuilder()
		{
			userCharacterDataEntryMap = new Dictionary<UserCharacterModel, IUserCharacterDataEntry>();
			characterTypeBuilder = new CharacterType.CharacterTypeBuilder();
		}

		public UserCharacterModel BuildByID(uint id)
		{
			UserCharacterData userCharacterData = DaoFacade.GetDao<UserCharacterData>();
			// The store is keyed by the ID's decimal string, so ID 42 is looked up as "42".
			IUserCharacterDataEntry dataEntry = (IUserCharacterDataEntry)userCharacterData.GetEntry(id.ToString());
			return BuildByUserCharacterData(dataEntry);
		}

		/// <summary>
		/// One model for each ID, in the order of the IDs.
		/// </summary>
		public IList<UserCharacterModel> BuildByIds(IList<uint> ids)
		{
			List<UserCharacterModel> models = new List<UserCharacterModel>();
			foreach (uint id in ids) {
				// Each ID goes through BuildByID and so through the cache, so an ID already built
				// by this instance yields the existing model instead of a new one.
				models.Add(BuildByID(id));
			}
			return models;
		}

		public UserCharacterModel BuildByUserCharacterData(IUserCharacterDataEntry userCharacterDataEntry)
		{
			// Linear search that matches on entry ID rather than on the entry object. A different
			// entry object with the same ID therefore gets the model built earlier, and the cost
			// grows with the number of cached models.
			foreach (UserCharacterModel userCharacterModel in userCharacterDataEntryMap.Keys)
			{
				if (userCharacterDataEntryMap[userCharacterModel].ID == userCharacterDataEntry.ID) {
					return userCharacterModel;
				}
			}

			// Reached only on a cache miss: the base character comes from the entry's CharacterID,
			// and the builder methods are passed to the model as delegates rather than called
			// here.
			CharacterBuilder characterBuilder = new CharacterBuilder();
			CharacterModel characterModel = characterBuilder.BuildByCharacterID(userCharacterDataEntry.CharacterID);
			
			InheritedTraitSlotStrategyBuilder inheritedTraitSlotStrategyBuilder = new InheritedTraitSlotStrategyBuilder();
			IInheritedTraitSlotStrategy inheritedTraitSlotStrategy = inheritedTraitSlotStrategyBuilder.Build();
			
			UserCharacterModel charaModel = new UserCharacterModel(
				userCharacterDataEntry,
				characterModel,
				inheritedTraitSlotStrategy,
				TraitModelBuilder.BuildByTraitIDs,
				characterTypeBuilder.BuildByID,
				characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs,
				LeveledResistanceBuilder.BuildByResistanceAndLeveledCharacter);
			
			// Recording the entry makes later builds of the same ID hit the cache and lets Remove
			// accept this model.
			userCharacterDataEntryMap[charaModel] = userCharacterDataEntry;
			
			return charaModel;
		}

		public IList<UserCharacterModel> BuildAll(Predicate<UserCharacterModel> condition = null)
		{
			// Reads the character data through HeapManager, not DaoFacade as BuildByID does.
			UserCharacterData userCharacterData = (UserCharacterData)HeapManager.Get(typeof(UserCharacterData).ToString());
			
			List<UserCharacterModel> userCharacterModelList = new List<UserCharacterModel>();
			
			foreach (UserCharacterDataEntry dataEntry in userCharacterData.Entries<UserCharacterDataEntry>()) {
				
				// Every entry is built and cached before the condition is checked, so models
				// rejected by the filter still stay in the cache.
				UserCharacterModel userCharacterModel = BuildByUserCharacterData(dataEntry);
				if (condition != null && !condition(userCharacterModel)) {
					continue;
				}
				
				userCharacterModelList.Add(userCharacterModel);
			}
			
			return userCharacterModelList;
		}
		
		public IList<UserCharacterModel> BuildAllAllowedInDeck()
		{
			return BuildAll(delegate(UserCharacterModel chara) {
				return chara.AllowedToBeInDeck;
			});
		}

		#region remove
		public void RemoveEvenUserData(UserCharacterModel userCharacterModel)
		{
			// Only a model from this builder's cache can be removed, because the entry to delete
			// is found through the cache.
			if (!userCharacterDataEntryMap.ContainsKey(userCharacterModel)) {
				throw new Exception("The userCharacterModel was not build with this builder");
			}
			
			UserCharacterData userCharacterData = DaoFacade.GetDao<UserCharacterData>();
			
			// The cache holds the interface type, but deletion needs the concrete entry's
			// DictionaryKey, so any other implementation is rejected before anything is deleted.
			UserCharacterDataEntry userCharacterDataEntry = userCharacterDataEntryMap[userCharacterModel] as UserCharacterDataEntry;
			if (userCharacterDataEntry == null) {
				throw new Exception("The userCharacterDataEntry must be a instance of UserCharacterDataEntry");
			}
			
			userCharacterData.RemoveEntry(userCharacterDataEntry.DictionaryKey);
			
			// The store entry is deleted first, then the cache entry is dropped so this builder
			// stops returning the deleted model.
			Remove(userCharacterModel);
		}
		
		public void Remove(UserCharacterModel userCharacterModel)
		{
			if (!userCharacterDataEntryMap.ContainsKey(userCharacterModel)) {
				throw new Exception("The userCharacterModel was not build with this builder");
			}
			
			// Only the cache is touched and the player data stays; a later build of the same ID
			// creates a new model.
			userCharacterDataEntryMap.Remove(userCharacterModel);
		}
		#endregion

	}

}
