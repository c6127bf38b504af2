/*
 * Creates BattleChara instances either from existing CharacterData or from a character id. The id
 * path looks up the master entry, builds the base character and fills a new CharacterData with
 * stats for the given level. GetCharaMaster is shared with the BattleChara constructor.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;
using UnityEngine;

namespace Landetix.Model.Battle
{
	public static class BattleCharaBuilder
	{
		public static BattleChara BuildByCharacterData(CharacterData characterData)
		{
			return new BattleChara(characterData);
		}

		public static BattleChara BuildByCharacterID(uint characterID, uint level, float skillGauge, uint characterDataID)
		{
			var characterMaster = GetCharaMaster(characterID);

			var character = new Character.CharacterBuilder().BuildByCharacterMaster(characterMaster);

			uint enhancementLevel = 100001;
			// The skillGauge argument is a fraction of the max gauge: a max of 100 and 0.5 give a
			// starting gauge of 50.
			int gauge = (int)(character.BattleSkillGaugeMax * skillGauge);

			// Current, last and max life all start at the level's life value, and no loot is
			// reserved.
			var characterData = new CharacterData(0, character.CharacterID, character.Name, character.AttributeID, character.Rarity,
				level, character.EnhancementLevelMax, -1, -1, character.BelongingTo, character.JobID,
				character.GetLifeOfLevel(level), character.GetLifeOfLevel(level), character.GetLifeOfLevel(level),
				character.GetAtkOfLevel(level), character.GetDefenseOfLevel(level), character.GetWisdomOfLevel(level), enhancementLevel,
				gauge, character.BattleSkillGaugeMax, new List<CharacterReservedLoot>(),
				character.TraitModel, character.ResistanceModel, 0, character.CharacterTypeID, -1, null);
			return new BattleChara(characterData);
		}

		public static CharacterMasterEntry GetCharaMaster(uint characterID)
		{
			// The master table is looked up in HeapManager by its type name; if it has not been
			// loaded, this throws.
			var characterMaster = (CharacterMaster)HeapManager.Get(typeof(CharacterMaster).ToString());
			if (characterMaster == null)
			{
				throw new Exception("characterMaster is not found in Heap");
			}

			var charaIds = new List<uint>();
			charaIds.Add(characterID);

			// Looks up a single id and returns the first match; throws when nothing is found.
			var characterMasterEntry = characterMaster.FindByIDs(charaIds);
			if (characterMasterEntry == null || characterMasterEntry.Count == 0)
			{
				throw new Exception("charaId[" + characterID + "] characterMasterEntry is not found");
			}
			return characterMasterEntry[0];
		}
	}
}
