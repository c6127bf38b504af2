/*
 * Groups one rank match unit's characters by slot ID and totals their life for the unit. The
 * totals are summed from each character's EffectiveLife and CurrentLife on every read, so they
 * follow changes in the characters' session state. The side is set to A at construction.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Battle;

namespace Landetix.Model.RankMatch
{
	public class RmcUserUnitModel : IRmcUnitModel
	{
		public RmcUserUnitModel(byte unitID, Dictionary<byte, IRmcCharacterModel> characters, CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel)
		{
			UnitID = unitID;
			Characters = characters;
			// Set only here and there is no setter, so this class is always on side A.
			side = Side.A;
			CharacterTypeEffectApplicationModel = characterTypeEffectApplicationModel;
		}

		public byte UnitID { get; private set; }
		public Dictionary<byte, IRmcCharacterModel> Characters { get; private set; }

		/// <summary>
		/// Slot 1 holds the main character; a missing or null entry there throws instead of
		/// returning null.
		/// </summary>
		public IRmcCharacterModel MainCharacter
		{
			get 
			{
				const byte MainCharacterSlotID = 1;
				if (!Characters.ContainsKey(MainCharacterSlotID))
				{
					throw new Exception(string.Format("UserUnit does not contain a character in MainCharacterSlotID:{0}.", MainCharacterSlotID));
				}
				if (Characters[MainCharacterSlotID] == null)
				{
					throw new Exception(string.Format("RmcUserCharacterModel in MainCharacterSlotID:{0} is null.", MainCharacterSlotID));
				}
				return Characters[MainCharacterSlotID]; 
			}
		}
		
		/// <summary>
		/// Sum of each character's EffectiveLife, recomputed on each read; 0 for an empty unit.
		/// </summary>
		public uint TotalMaxLife
		{
			get 
			{
				uint effectiveMaxLife = 0;
				foreach (IRmcCharacterModel characterModel in Characters.Values)
				{
					effectiveMaxLife += characterModel.EffectiveLife;
				}
				return effectiveMaxLife; 
			}
		}
		
		public uint TotalCurrentLife
		{
			get 
			{
				uint effectiveCurrentLife = 0;
				foreach (IRmcCharacterModel characterModel in Characters.Values)
				{
					effectiveCurrentLife += characterModel.CurrentLife;
				}
				return effectiveCurrentLife; 
			}
		}

		/// <summary>
		/// Compares only the totals, so one character above its max can offset another below it.
		/// </summary>
		public bool IsLifeMax
		{
			get { return TotalCurrentLife >= TotalMaxLife; }
		}
		
		public Side Side
		{
			get { return side; }
		}
		
		public CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel { get; private set; }

		/// <summary>
		/// Reads MainCharacter, so it throws the same exception when slot 1 is empty or null.
		/// </summary>
		public override string ToString()
		{
			return string.Format("[RmcUserUnitModel: UnitID={0}, Characters={1}, MainCharacter={2}, TotalMaxLife={3}, TotalCurrentLife={4}]", UnitID, Characters, MainCharacter, TotalMaxLife, TotalCurrentLife);
		}

		Side side;
		
	}
}
