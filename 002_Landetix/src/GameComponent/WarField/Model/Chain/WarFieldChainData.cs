/*
 * Wraps a persisted chain entry in lookups for restoring the player's characters and skills when a
 * level is resumed. The constructor copies the saved count, remaining rounds, character rows and
 * skill capacities. Character lookups by unit and slot go through a nested map built lazily on
 * first use from the Characters list.
 */
using System.Collections.Generic;
using Landetix.Dao.PlayerData;

namespace Landetix.GameComponent.WarField.Model.Chain
{
	public class WarFieldChainData
	{
		/// <summary>
		/// Keyed by unit ID, then slot ID; filled by CharacterDataMap.
		/// </summary>
		private Dictionary<byte, Dictionary<byte, WarFieldChainCharacterData>> characterDataMap;
		/// <summary>
		/// Stays null when the saved entry has no skill list, which GetSkillRemainingCapacity
		/// reports differently from a missing skill.
		/// </summary>
		private Dictionary<uint, uint> skillRemainingCapacityBySkillID;



		public uint ChainCount { get; private set; }
		public uint RemainingRound { get; private set; }

		public List<WarFieldChainCharacterData> Characters { get; private set; }
		private Dictionary<byte, Dictionary<byte, WarFieldChainCharacterData>> CharacterDataMap
		{
			get
			{
				// Built on first access from Characters and reused on every later call.
				if (characterDataMap == null)
				{
					characterDataMap = new Dictionary<byte, Dictionary<byte, WarFieldChainCharacterData>>();
					Characters.ForEach(
							delegate(WarFieldChainCharacterData characterData)
							{
								if (characterDataMap.ContainsKey(characterData.UnitID) == false)
								{
									characterDataMap.Add(characterData.UnitID, new Dictionary<byte, WarFieldChainCharacterData>());
								}

								// When unit and slot repeat, the first row in the list wins.
								if (characterDataMap[characterData.UnitID].ContainsKey(characterData.SlotID) == false)
								{
									characterDataMap[characterData.UnitID].Add(characterData.SlotID, characterData);
								}
							}
					);
				}
				return characterDataMap;
			}
		}

		public WarFieldChainData(UserWarFieldChainDataEntry userWarFieldChainData)
		{
			ChainCount = userWarFieldChainData.ChainCount;
			RemainingRound = userWarFieldChainData.RemainingRound;

			Characters = new List<WarFieldChainCharacterData>();
			// A null saved list leaves Characters empty rather than null.
			if (userWarFieldChainData.Characters != null)
			{
				userWarFieldChainData.Characters.ForEach(
						delegate(UserWarFieldChainDataEntry.CharacterData character)
						{
							WarFieldChainCharacterData characterData = new WarFieldChainCharacterData()
							{
								UnitID = character.UnitID,
								SlotID = character.SlotID,
								Life = character.Life,
								SkillGauge = character.SkillGauge
							};
			
							Characters.Add(characterData);
						}
				);
			}

			skillRemainingCapacityBySkillID = null;
			if (userWarFieldChainData.Skills != null)
			{
				skillRemainingCapacityBySkillID = new Dictionary<uint, uint>();
				userWarFieldChainData.Skills.ForEach(
						delegate(UserWarFieldChainDataEntry.SkillData skill)
						{
							// A repeated skill ID throws, since Dictionary.Add rejects an existing
							// key.
							skillRemainingCapacityBySkillID.Add(skill.SkillID, skill.RemainingCapacity);
						}
				);
			}
		}

		public WarFieldChainCharacterData GetCharacterData(byte unitID, byte slotID)
		{
			Dictionary<byte, Dictionary<byte, WarFieldChainCharacterData>> dataMap = CharacterDataMap;
			// Null when either the unit or the slot was not saved.
			if (dataMap.ContainsKey(unitID) && dataMap[unitID].ContainsKey(slotID))
			{
				return dataMap[unitID][slotID];
			}

			return null;
		}

		/// <summary>
		/// Three results: null when no skill data was saved at all, the stored capacity when the
		/// skill is listed, and 0 when skill data exists but lacks this skill.
		/// </summary>
		public uint? GetSkillRemainingCapacity(uint skillID)
		{
			if (skillRemainingCapacityBySkillID == null)
			{
				return null;
			}

			if (skillRemainingCapacityBySkillID.ContainsKey(skillID))
			{
				return skillRemainingCapacityBySkillID[skillID];
			}

			return 0;
		}
	}
}
