/*
 * Turns deck data and enemy unit lists into unit objects on the stage. Each unit is a copy of
 * unitPrefab under the stage, named Unit_side_unitID, with its characters moved under it. A unit
 * component of the requested type is added to the copy. The caller then initializes that component
 * with the unit's characters.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.NPCWarField.Model.Character;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.NPCWarField.Model.Unit
{
	/// <summary>
	/// Builds the units of each side on the stage, one copy of the unit prefab each, with their
	/// characters under it.
	/// </summary>
	public class UnitFactory
	{
		private GameObject unitPrefab;

		public UnitFactory(GameObject unitPrefab)
		{
			this.unitPrefab = unitPrefab;
		}

		/// <summary>
		/// The deck's characters grouped by unit ID; only the first unitMax units come along.
		/// </summary>
		public List<User> CreateUsers(GameObject stageGameObject, uint side, uint unitMax, List<UserDeckCharacterDataEntry> userDeckCharacters, List<UserCharacterDataEntry> userCharacters)
		{
			// The sorted map orders units by ascending unit ID, so the unitMax cut below keeps the
			// lowest IDs.
			SortedDictionary<byte, List<Character.User>> charactersByUnitID = new SortedDictionary<byte, List<Character.User>>();
			new CharacterFactory().CreateUsers(userDeckCharacters, userCharacters).ForEach(character =>
			{
				// Characters that share a unit ID land in one list. For example, IDs 2, 1, 2 give
				// unit 1 one character and unit 2 two characters.
				if (!charactersByUnitID.ContainsKey(character.UnitID))
				{
					charactersByUnitID.Add(character.UnitID, new List<Character.User>());
				}
				charactersByUnitID[character.UnitID].Add(character);
			});
			List<User> units = new List<User>();
			foreach (KeyValuePair<byte, List<Character.User>> pair in charactersByUnitID)
			{
				// With unit IDs 1, 2 and 3 and a unitMax of 2, units 1 and 2 are built and unit
				// 3's characters get no unit from this method; a unitMax of 0 returns an empty
				// list.
				if (units.Count >= unitMax)
				{
					break;
				}
				User unit = CreateUnit<User>(stageGameObject, side, pair.Key, pair.Value.ConvertAll(character => (CharacterBase)character));
				unit.Initialize(pair.Key, pair.Value);
				units.Add(unit);
			}
			return units;
		}

		public List<Enemy> CreateEnemies(GameObject stageGameObject, List<EnemyUnit> enemyUnits, List<WarFieldEventMasterEntry> warFieldEventMasters)
		{
			// Enemy units are not capped: one unit is built per entry, in list order.
			return enemyUnits.ConvertAll(enemyUnit =>
			{
				List<Character.Enemy> characters = new CharacterFactory().CreateEnemies(enemyUnit.Characters);
				Enemy unit = CreateUnit<Enemy>(stageGameObject, enemyUnit.Side, enemyUnit.UnitID, characters.ConvertAll(character => (CharacterBase)character));
				unit.Initialize(enemyUnit, warFieldEventMasters, characters);
				return unit;
			});
		}

		private TUnit CreateUnit<TUnit>(GameObject stageGameObject, uint side, byte unitID, List<CharacterBase> characters) where TUnit : UnitBase
		{
			GameObject unitGameObject = Object.Instantiate(unitPrefab) as GameObject;
			unitGameObject.name = string.Format("Unit_{0}_{1}", side, unitID);
			unitGameObject.transform.parent = stageGameObject.transform;
			// Characters are moved under the unit object before the component is added. Initialize
			// only runs after CreateUnit returns.
			characters.ForEach(character => character.transform.parent = unitGameObject.transform);
			return unitGameObject.AddComponent<TUnit>();
		}
	}
}
