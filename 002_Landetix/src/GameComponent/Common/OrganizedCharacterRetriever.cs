/*
 * Builds display models for the deck slots that match a caller's predicate. It reads the matching
 * deck entries from the player data held by HeapManager and gathers their user character IDs into
 * a set. It then loads only those user characters and indexes them by ID. For each deck entry in
 * the original order, it looks up the character master and builds a UserCharacterModel, which it
 * pairs with the entry's deck, unit and slot IDs. The retriever keeps no state between calls.
 */
namespace Landetix.GameComponent.Common
{
	using System;
	using TeldaRel.Transaction;
	using Landetix.Dao.MasterData;
	using Landetix.Dao.PlayerData;
	using Landetix.Model.Character;
	using Landetix.Model.Character.CharacterType;
	using Landetix.Model.Character.Trait;
	using System.Collections.Generic;
	
	/// <summary>
	/// 編成されたキャラクターを表示するのに必要な情報
	/// </summary>
	public class OrganizedCharacter
	{
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public OrganizedCharacter(byte deckID, byte unitID, byte slotID, UserCharacterModel userCharacterModel)
		{
			DeckID = deckID;
			UnitID = unitID;
			SlotID = slotID;
			UserCharacterModel = userCharacterModel;
		}
		
		/// <summary>
		/// デッキID.
		/// </summary>
		public byte DeckID {get; private set;}
		
		/// <summary>
		/// ユニットID.
		/// </summary>
		public byte UnitID {get; private set;}
		
		/// <summary>
		/// スロットID.
		/// </summary>
		public byte SlotID {get; private set;}
		
		/// <summary>
		/// ユーザーキャラクターモデル.
		/// </summary>
		public UserCharacterModel UserCharacterModel {get; private set;}
	}

	/// <summary>
	/// 与えられたデッキのキャラクター情報を取得する
	/// </summary>
	public class OrganizedCharacterRetriever
	{
		public OrganizedCharacterRetriever()
		{
		}

		/// <summary>
		/// The result follows the order of the deck entries. An entry whose user character is not
		/// found is skipped without notice, but a user character whose master entry is missing
		/// throws. If no deck entry matches, the result is an empty list.
		/// </summary>
		public List<OrganizedCharacter> RetrieveCharacters(Predicate<UserDeckCharacterDataEntry> predicate)
		{
			UserDeckCharacterData userDeckCharacterData =
				HeapManager.Get(typeof(UserDeckCharacterData).ToString()) as UserDeckCharacterData;
			List<UserDeckCharacterDataEntry> deckCharacterList = userDeckCharacterData
				.GetAllMatchedEntry<UserDeckCharacterDataEntry>(predicate);

			// 一時的にキャラクターIDの集合
			HashSet<uint> userCharacterIDSet = new HashSet<uint>();
			// The set removes duplicate IDs. If the same character sits in two decks it is stored
			// once, and the next query still checks each user character against it in a single
			// pass.
			foreach (UserDeckCharacterDataEntry entry in deckCharacterList)
			{
				userCharacterIDSet.Add(entry.UserCharacterID);
			}

			UserCharacterData userCharacterData =
				HeapManager.Get(typeof(UserCharacterData).ToString()) as UserCharacterData;
			List<UserCharacterDataEntry> userCharacterEntryList = userCharacterData
				.GetAllMatchedEntry<UserCharacterDataEntry>(each => userCharacterIDSet.Contains(each.ID));

			// 一時的にキャラクターの辞書
			Dictionary<uint, UserCharacterDataEntry> characterID_UserCharacterEntryMap =
				new Dictionary<uint, UserCharacterDataEntry>();
			foreach (UserCharacterDataEntry entry in userCharacterEntryList)
			{
				// Dictionary.Add throws ArgumentException if two user character entries share one
				// ID, so this step relies on IDs being unique.
				characterID_UserCharacterEntryMap.Add(entry.ID, entry);
			}

			CharacterMaster characterData =
				HeapManager.Get(typeof(CharacterMaster).ToString()) as CharacterMaster;

			// 返却用
			List<OrganizedCharacter> organizedCharacterList = new List<OrganizedCharacter>();

			// 以下、モデル作り
			CharacterBuilder characterBuilder = new CharacterBuilder();

			// The strategy and the builders are created once and shared by every model built in
			// the loop below.
			InheritedTraitSlotStrategyBuilder inheritedTraitSlotStrategyBuilder =
				new InheritedTraitSlotStrategyBuilder();
			IInheritedTraitSlotStrategy inheritedTraitSlotStrategy =
				inheritedTraitSlotStrategyBuilder.Build();

			CharacterTypeBuilder characterTypeBuilder = new CharacterTypeBuilder();

			foreach (UserDeckCharacterDataEntry entry in deckCharacterList)
			{
				if (!characterID_UserCharacterEntryMap.ContainsKey(entry.UserCharacterID))
				{
					continue;
				}

				UserCharacterDataEntry userCharacterEntry =
					characterID_UserCharacterEntryMap[entry.UserCharacterID];
				// The master is keyed by the string form of the character ID, not by the user
				// character ID.
				CharacterMasterEntry characterMasterEntry =
					characterData.GetEntry(userCharacterEntry.CharacterID.ToString()) as CharacterMasterEntry;
				if (characterMasterEntry == null)
				{
					throw new Exception("CharacterID:" + userCharacterEntry.CharacterID + " in " +
						"UserCharacterDataEntry:" + userCharacterEntry.ID + " does not exists.");
				}

				CharacterModel characterModel
				= characterBuilder.BuildByCharacterMaster(characterMasterEntry);

				// The builder methods are passed as delegates, not as results, so
				// UserCharacterModel decides when to call them.
				UserCharacterModel userCharacterModel = new UserCharacterModel(userCharacterEntry,
				                                                               characterModel,
				                                                               inheritedTraitSlotStrategy,
				                                                               TraitModelBuilder.BuildByTraitIDs,
				                                                               characterTypeBuilder.BuildByID,
				                                                               characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs,
				                                                               LeveledResistanceBuilder.BuildByResistanceAndLeveledCharacter);

				// Each slot gets its own UserCharacterModel. The same user character placed in two
				// slots yields two separate OrganizedCharacter objects.
				organizedCharacterList.Add(new OrganizedCharacter(entry.DeckID,
				                                                  entry.UnitID,
				                                                  entry.SlotID,
				                                                  userCharacterModel));
			}

			return organizedCharacterList;
  	   	}
	}
}
