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
	/// <summary>
	/// Builds plain deck models from stored slot records and owned characters, without event
	/// bonuses.
	/// </summary>
	public class UserDeckModelBuilder
	{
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
			// The map is built once and reused for every deck in the list.
			IDictionary<string, UserCharacterDataEntry> userCharacterDataEntryMap = this.BuildUserCharacterDataEntryMap();
			Dictionary<byte, UserDeckModel> dictionary = new Dictionary<byte, UserDeckModel>();
			foreach (byte current in ids)
			{
				dictionary[current] = this.BuildByID(current, userCharacterDataEntryMap);
			}
			return dictionary;
		}

		public UserDeckModel BuildByID(byte deckID, IDictionary<string, UserCharacterDataEntry> userCharacterDataEntryMap = null)
		{
			UserDeckCharacterData userDeckCharacterData = (UserDeckCharacterData)HeapManager.Get(typeof(UserDeckCharacterData).ToString());
			// Single-deck callers may pass null, and the map is then built here.
			if (userCharacterDataEntryMap == null)
			{
				userCharacterDataEntryMap = this.BuildUserCharacterDataEntryMap();
			}
			List<UserDeckUnitModel> list = new List<UserDeckUnitModel>();
			// Two units of five slots are fixed here and must agree with the 5 and 2 passed to the
			// constructors below.
			for (byte b = 1; b <= 2; b += 1)
			{
				// One effect model per unit, shared by all characters in that unit.
				CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel = new CharacterTypeEffectApplicationModel();
				List<IOrganizedUserCharacter> list2 = new List<IOrganizedUserCharacter>();
				List<UserDeckCharacterDataEntry> list3 = new List<UserDeckCharacterDataEntry>();
				for (byte b2 = 1; b2 <= 5; b2 += 1)
				{
					// GetOrInit returns an entry for every slot, so both lists stay five long and
					// index-aligned.
					UserDeckCharacterDataEntry orInit = userDeckCharacterData.GetOrInit(deckID, b, b2);
					string identifierForUserCharacter = this.GetIdentifierForUserCharacter(orInit.UserCharacterID);
					if (userCharacterDataEntryMap.ContainsKey(identifierForUserCharacter))
					{
						UserCharacterModel userCharacterModel = new UserCharacterBuilder().BuildByUserCharacterData(userCharacterDataEntryMap[identifierForUserCharacter]);
						IOrganizedUserCharacter item = new OrganizedUserCharacterModel(userCharacterModel, characterTypeEffectApplicationModel);
						list2.Add(item);
						list3.Add(orInit);
					}
					else
					{
						// ID 0 is an empty slot; null keeps the slot's position.
						if (orInit.UserCharacterID == 0u)
						{
							list2.Add(null);
							list3.Add(orInit);
						}
						else
						{
							// A nonzero ID with no owned character means a corrupt deck record.
							// The message lists all owned characters, then the whole build is
							// aborted.
							UserCharacterData instance = UserCharacterData.GetInstance<UserCharacterData>();
							IList<UserCharacterDataEntry> list4 = instance.Entries<UserCharacterDataEntry>();
							StringBuilder stringBuilder = new StringBuilder();
							foreach (UserCharacterDataEntry current in list4)
							{
								stringBuilder.Append(string.Format("chara instance id: {0}, chara id: {1}\n", current.ID, current.CharacterID));
							}
							throw new Exception("UserDeckCharacterData is broken! Not found user character: " + identifierForUserCharacter + "\n" + stringBuilder.ToString());
						}
					}
				}
				UserDeckUnitModel item2 = new UserDeckUnitModel(characterTypeEffectApplicationModel, b, 5, list2, list3);
				list.Add(item2);
			}
			UserDeckData dao = DaoFacade.GetDao<UserDeckData>();
			UserDeckDataEntry userDeckDataEntry = dao.FindOrInit(deckID);
			return new UserDeckModel(userDeckDataEntry, deckID, 2, list);
		}

		private IDictionary<string, UserCharacterDataEntry> BuildUserCharacterDataEntryMap()
		{
			UserCharacterData userCharacterData = (UserCharacterData)HeapManager.Get(typeof(UserCharacterData).ToString());
			List<UserCharacterDataEntry> list = userCharacterData.Entries<UserCharacterDataEntry>();
			IDictionary<string, UserCharacterDataEntry> userCharacterDataEntryMap = new Dictionary<string, UserCharacterDataEntry>();
			list.ForEach(delegate (UserCharacterDataEntry userCharacterDataEntry)
			{
				// Repeated instance IDs keep the last entry.
				userCharacterDataEntryMap[this.GetIdentifier(userCharacterDataEntry)] = userCharacterDataEntry;
			});
			return userCharacterDataEntryMap;
		}
	}
}
