/*
 * Builds event-aware deck models from stored player data. Each deck is read as two units of five
 * slots, and each slot holding a character is turned into a character model that carries the
 * bonuses for the given event IDs. The public entry points differ only in which deck IDs they
 * cover and whether they take one event ID or a list, and all of them end in
 * BuildByEventIdsAndDeckID. The owned-character lookup map is built once per multi-deck call and
 * shared by all its decks. A slot's stored character ID must either be found in that map or be
 * zero.
 */
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.DeckUnit;
using System;
using System.Collections.Generic;
using System.Text;

namespace Landetix.Model.Deck
{
	public class SpecialFeatureUserDeckModelBuilder
	{
		/// <summary>
		/// Produces a "deck:unit:slot" key; for example, deck 3, unit 1, slot 2 gives "3:1:2".
		/// </summary>
		private string GetIdentifierForUserDeckCharacter(uint deckID, byte unitID, byte slotID)
		{
			return string.Format("{0}:{1}:{2}", new object[]
			{
				deckID,
				unitID,
				slotID
			});
		}

		private string GetIdentifier(UserDeckCharacterDataEntry entry)
		{
			return this.GetIdentifierForUserDeckCharacter(entry.DeckID, entry.UnitID, entry.SlotID);
		}

		/// <summary>
		/// Owned characters are keyed by the decimal text of their instance ID, so 1024 becomes
		/// "1024". Building the map and looking up a slot must both use this same form.
		/// </summary>
		private string GetIdentifierForUserCharacter(uint instanceID)
		{
			return string.Format("{0}", instanceID);
		}

		private string GetIdentifier(UserCharacterDataEntry entry)
		{
			return this.GetIdentifierForUserCharacter(entry.ID);
		}

		public Dictionary<byte, SpecialFeatureUserDeckModel> BuildAllByEventID(int? eventID)
		{
			// A missing event ID becomes a null list rather than an empty one, and that null is
			// passed unchanged down to the character builder.
			IList<int> eventIds = eventID.HasValue ? new List<int>
			{
				eventID.Value
			} : null;
			return this.BuildAllByEventIds(eventIds);
		}

		public Dictionary<byte, SpecialFeatureUserDeckModel> BuildAllByEventIds(IList<int> eventIds)
		{
			return this.BuildByDeckIdsAndEventIds(DeckConst.allDeckIds, eventIds);
		}

		public Dictionary<byte, SpecialFeatureUserDeckModel> BuildNormalByEventID(int? eventID)
		{
			IList<int> eventIds = eventID.HasValue ? new List<int>
			{
				eventID.Value
			} : null;
			return this.BuildByDeckIdsAndEventIds(DeckConst.normalDeckIds, eventIds);
		}

		public Dictionary<byte, SpecialFeatureUserDeckModel> BuildNormalByEventIds(IList<int> eventIds)
		{
			return this.BuildByDeckIdsAndEventIds(DeckConst.normalDeckIds, eventIds);
		}

		public Dictionary<byte, SpecialFeatureUserDeckModel> BuildByDeckIdsAndEventIds(IList<byte> deckIds, IList<int> eventIds)
		{
			// The map is built once here and handed to every deck, so no deck re-reads the
			// owned-character store.
			IDictionary<string, UserCharacterDataEntry> userCharacterDataEntryMap = this.BuildUserCharacterDataEntryMap();
			Dictionary<byte, SpecialFeatureUserDeckModel> decks = new Dictionary<byte, SpecialFeatureUserDeckModel>();
			foreach (byte deckID in deckIds)
			{
				// If a deck ID is listed twice, it is rebuilt and overwrites the earlier result.
				decks[deckID] = this.BuildByEventIdsAndDeckID(eventIds, deckID, userCharacterDataEntryMap);
			}
			return decks;
		}

		public SpecialFeatureUserDeckModel BuildByEventIDAndDeckID(int? eventID, byte deckID, IDictionary<string, UserCharacterDataEntry> userCharacterDataEntryMap = null)
		{
			IList<int> eventIds = eventID.HasValue ? new List<int>
			{
				eventID.Value
			} : null;
			return this.BuildByEventIdsAndDeckID(eventIds, deckID, userCharacterDataEntryMap);
		}

		public SpecialFeatureUserDeckModel BuildByEventIdsAndDeckID(IList<int> eventIds, byte deckID, IDictionary<string, UserCharacterDataEntry> userCharacterDataEntryMap = null)
		{
			UserDeckCharacterData userDeckCharacterData = (UserDeckCharacterData)HeapManager.Get(typeof(UserDeckCharacterData).ToString());
			// A single-deck caller may leave the map out, and it is then built from the current
			// owned characters.
			if (userCharacterDataEntryMap == null)
			{
				userCharacterDataEntryMap = this.BuildUserCharacterDataEntryMap();
			}
			SpecialFeatureUserCharacterBuilder specialFeatureUserCharacterBuilder = new SpecialFeatureUserCharacterBuilder();
			List<SpecialFeatureUserDeckUnitModel> deckUnits = new List<SpecialFeatureUserDeckUnitModel>();
			// Decks have a fixed shape here: units 1 and 2, each with slots 1 to 5. This matches
			// the counts 2 and 5 passed to the models below.
			for (byte unitID = 1; unitID <= 2; unitID += 1)
			{
				// Each unit gets one effect model, shared by all five of its characters.
				CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel = new CharacterTypeEffectApplicationModel();
				List<IOrganizedSpecialFeatureUserCharacter> userCharacters = new List<IOrganizedSpecialFeatureUserCharacter>();
				List<UserDeckCharacterDataEntry> userDeckCharacterDataEntries = new List<UserDeckCharacterDataEntry>();
				for (byte slotID = 1; slotID <= 5; slotID += 1)
				{
					UserDeckCharacterDataEntry userDeckCharacterDataEntry = userDeckCharacterData.GetOrInit(deckID, unitID, slotID);
					string identifierForUserCharacter = this.GetIdentifierForUserCharacter(userDeckCharacterDataEntry.UserCharacterID);
					// The character list and entry list stay parallel: each slot that does not
					// throw adds one character (or null) and its entry at the same index.
					if (userCharacterDataEntryMap.ContainsKey(identifierForUserCharacter))
					{
						UserCharacterModel userCharacterModel = new UserCharacterBuilder().BuildByUserCharacterData(userCharacterDataEntryMap[identifierForUserCharacter]);
						ISpecialFeatureUserCharacter specialFeatureUserCharacter = specialFeatureUserCharacterBuilder.BuildByEventIdsAndUserCharacter(eventIds, userCharacterModel);
						userCharacters.Add(new OrganizedSpecialFeatureUserCharacterModel(specialFeatureUserCharacter, characterTypeEffectApplicationModel));
						userDeckCharacterDataEntries.Add(userDeckCharacterDataEntry);
					}
					else
					{
						// Zero marks an empty slot and is stored as a null character. Any other ID
						// that is not in the owned-character map aborts the whole build.
						if (userDeckCharacterDataEntry.UserCharacterID == 0u)
						{
							userCharacters.Add(null);
							userDeckCharacterDataEntries.Add(userDeckCharacterDataEntry);
						}
						else
						{
							this.ThrowNotFoundExceptionOfUserCharacter(userDeckCharacterDataEntry.UserCharacterID);
						}
					}
				}
				deckUnits.Add(new SpecialFeatureUserDeckUnitModel(characterTypeEffectApplicationModel, unitID, 5, userCharacters, userDeckCharacterDataEntries));
			}
			UserDeckData dao = DaoFacade.GetDao<UserDeckData>();
			UserDeckDataEntry userDeckDataEntry = dao.FindOrInit(deckID);
			return new SpecialFeatureUserDeckModel(userDeckDataEntry, deckID, 2, deckUnits);
		}

		/// <summary>
		/// This method never returns normally. It always throws, and the message lists each owned
		/// entry as an instance ID and a character ID.
		/// </summary>
		private void ThrowNotFoundExceptionOfUserCharacter(uint instanceID)
		{
			UserCharacterData instance = UserCharacterData.GetInstance<UserCharacterData>();
			IList<UserCharacterDataEntry> ownedCharacters = instance.Entries<UserCharacterDataEntry>();
			StringBuilder stringBuilder = new StringBuilder();
			foreach (UserCharacterDataEntry ownedCharacter in ownedCharacters)
			{
				stringBuilder.Append(string.Format("chara instance id: {0}, chara id: {1}\n", ownedCharacter.ID, ownedCharacter.CharacterID));
			}
			throw new Exception("UserDeckCharacterData is broken! Not found user character: " + instanceID + "\n" + stringBuilder.ToString());
		}

		/// <summary>
		/// If two entries share an instance ID, the later one in the list replaces the earlier one
		/// under that key.
		/// </summary>
		private IDictionary<string, UserCharacterDataEntry> BuildUserCharacterDataEntryMap()
		{
			UserCharacterData userCharacterData = (UserCharacterData)HeapManager.Get(typeof(UserCharacterData).ToString());
			List<UserCharacterDataEntry> userCharacterDataEntries = userCharacterData.Entries<UserCharacterDataEntry>();
			IDictionary<string, UserCharacterDataEntry> userCharacterDataEntryMap = new Dictionary<string, UserCharacterDataEntry>();
			userCharacterDataEntries.ForEach(delegate (UserCharacterDataEntry userCharacterDataEntry)
			{
				userCharacterDataEntryMap[this.GetIdentifier(userCharacterDataEntry)] = userCharacterDataEntry;
			});
			return userCharacterDataEntryMap;
		}
	}
}
