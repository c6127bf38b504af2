/*
 * Builds regular deck models from stored player data, with no event bonuses. Each requested deck
 * is read as two units of five slots. Slots are matched against a map of owned characters keyed by
 * instance ID, and BuildByIds builds that map once and shares it across all decks. A slot with
 * character ID zero becomes an empty, null slot. A nonzero ID that is missing from the map stops
 * the build with an exception.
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
	public class UserDeckModelBuilder
	{
		/// <summary>
		/// Gives a "deck:unit:slot" key; for example, deck 2, unit 2, slot 5 gives "2:2:5".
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
		/// The owned-character key is just the ID's decimal text, so building the map and looking
		/// up a slot must both use this form.
		/// </summary>
		private string GetIdentifierForUserCharacter(uint id)
		{
			return string.Format("{0}", id);
		}

		private string GetIdentifier(UserCharacterDataEntry entry)
		{
			return this.GetIdentifierForUserCharacter(entry.ID);
		}

		public Dictionary<byte, UserDeckModel> BuildAll()
		{
			return this.BuildByIds(DeckConst.allDeckIds);
		}

		public Dictionary<byte, UserDeckModel> BuildNormal()
		{
			return this.BuildByIds(DeckConst.normalDeckIds);
		}

		public Dictionary<byte, UserDeckModel> BuildByIds(IList<byte> ids)
		{
			IDictionary<string, UserCharacterDataEntry> userCharacterDataEntryMap = this.BuildUserCharacterDataEntryMap();
			Dictionary<byte, UserDeckModel> decks = new Dictionary<byte, UserDeckModel>();
			foreach (byte deckID in ids)
			{
				// Every deck reuses the one map, and a repeated deck ID overwrites its earlier
				// entry.
				decks[deckID] = this.BuildByID(deckID, userCharacterDataEntryMap);
			}
			return decks;
		}

		public UserDeckModel BuildByID(byte deckID, IDictionary<string, UserCharacterDataEntry> userCharacterDataEntryMap = null)
		{
			UserDeckCharacterData userDeckCharacterData = (UserDeckCharacterData)HeapManager.Get(typeof(UserDeckCharacterData).ToString());
			// Passing the map in avoids rebuilding it for each deck; if it is left out, it is
			// built here.
			if (userCharacterDataEntryMap == null)
			{
				userCharacterDataEntryMap = this.BuildUserCharacterDataEntryMap();
			}
			List<UserDeckUnitModel> deckUnits = new List<UserDeckUnitModel>();
			// The shape is fixed at two units of five slots, matching the 2 and 5 handed to the
			// models.
			for (byte unitID = 1; unitID <= 2; unitID += 1)
			{
				// Every character in this unit shares this one effect model.
				CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel = new CharacterTypeEffectApplicationModel();
				List<IOrganizedUserCharacter> userCharacters = new List<IOrganizedUserCharacter>();
				List<UserDeckCharacterDataEntry> userDeckCharacterDataEntries = new List<UserDeckCharacterDataEntry>();
				for (byte slotID = 1; slotID <= 5; slotID += 1)
				{
					UserDeckCharacterDataEntry userDeckCharacterDataEntry = userDeckCharacterData.GetOrInit(deckID, unitID, slotID);
					string identifierForUserCharacter = this.GetIdentifierForUserCharacter(userDeckCharacterDataEntry.UserCharacterID);
					if (userCharacterDataEntryMap.ContainsKey(identifierForUserCharacter))
					{
						UserCharacterModel userCharacterModel = new UserCharacterBuilder().BuildByUserCharacterData(userCharacterDataEntryMap[identifierForUserCharacter]);
						userCharacters.Add(new OrganizedUserCharacterModel(userCharacterModel, characterTypeEffectApplicationModel));
						userDeckCharacterDataEntries.Add(userDeckCharacterDataEntry);
					}
					else
					{
						// ID zero means an empty slot. It keeps a null at this slot's index so
						// that characters and entries stay lined up by slot.
						if (userDeckCharacterDataEntry.UserCharacterID == 0u)
						{
							userCharacters.Add(null);
							userDeckCharacterDataEntries.Add(userDeckCharacterDataEntry);
						}
						else
						{
							// The exception message names the missing ID, then lists each owned
							// character as an instance ID and a character ID.
							UserCharacterData instance = UserCharacterData.GetInstance<UserCharacterData>();
							IList<UserCharacterDataEntry> ownedCharacters = instance.Entries<UserCharacterDataEntry>();
							StringBuilder stringBuilder = new StringBuilder();
							foreach (UserCharacterDataEntry ownedCharacter in ownedCharacters)
							{
								stringBuilder.Append(string.Format("chara instance id: {0}, chara id: {1}\n", ownedCharacter.ID, ownedCharacter.CharacterID));
							}
							throw new Exception("UserDeckCharacterData is broken! Not found user character: " + identifierForUserCharacter + "\n" + stringBuilder.ToString());
						}
					}
				}
				deckUnits.Add(new UserDeckUnitModel(characterTypeEffectApplicationModel, unitID, 5, userCharacters, userDeckCharacterDataEntries));
			}
			UserDeckData dao = DaoFacade.GetDao<UserDeckData>();
			UserDeckDataEntry userDeckDataEntry = dao.FindOrInit(deckID);
			return new UserDeckModel(userDeckDataEntry, deckID, 2, deckUnits);
		}

		private IDictionary<string, UserCharacterDataEntry> BuildUserCharacterDataEntryMap()
		{
			UserCharacterData userCharacterData = (UserCharacterData)HeapManager.Get(typeof(UserCharacterData).ToString());
			List<UserCharacterDataEntry> userCharacterDataEntries = userCharacterData.Entries<UserCharacterDataEntry>();
			// Later entries with a duplicate instance ID overwrite earlier ones.
			IDictionary<string, UserCharacterDataEntry> userCharacterDataEntryMap = new Dictionary<string, UserCharacterDataEntry>();
			userCharacterDataEntries.ForEach(delegate (UserCharacterDataEntry userCharacterDataEntry)
			{
				userCharacterDataEntryMap[this.GetIdentifier(userCharacterDataEntry)] = userCharacterDataEntry;
			});
			return userCharacterDataEntryMap;
		}
	}
}
