/*
 * Turns deck data and enemy unit lists into unit objects on the stage, for the user, enemy and
 * friend sides. Every unit is a copy of unitPrefab under the stage, named Unit_side_unitID, with
 * its characters moved under it before its component is added. Enemy and friend units share
 * CreateNonUsers, which differs only in the character factory method and the Initialize call it is
 * given. EventsOf narrows the war field events to each unit's own.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model.Character;
using Landetix.Model.City;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;

namespace Landetix.GameComponent.WarField.Model.Unit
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
		public List<User> CreateUsers(GameObject stageGameObject, uint side, uint unitMax, List<UserDeckCharacterDataEntry> userDeckCharacters, List<UserCharacterDataEntry> userCharacters, Dictionary<uint, CityModel.PowerUpParams> cityPowerUpParamMap, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings)
		{
			// The sorted map orders units by ascending unit ID, so the unitMax cut below keeps the
			// lowest IDs.
			SortedDictionary<byte, List<Character.User>> charactersByUnitID = new SortedDictionary<byte, List<Character.User>>();
			// City power-ups and boost settings are applied by the character factory, not by the
			// unit.
			new CharacterFactory().CreateUsers(userDeckCharacters, userCharacters, cityPowerUpParamMap, parameterBoostSettings).ForEach(character =>
			{
				if (!charactersByUnitID.ContainsKey(character.UnitID))
				{
					charactersByUnitID.Add(character.UnitID, new List<Character.User>());
				}
				charactersByUnitID[character.UnitID].Add(character);
			});
			List<User> units = new List<User>();
			foreach (KeyValuePair<byte, List<Character.User>> pair in charactersByUnitID)
			{
				// With unit IDs 1, 2 and 3 and a unitMax of 2, only units 1 and 2 are built; a
				// unitMax of 0 returns an empty list.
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

		public List<Enemy> CreateEnemies(GameObject stageGameObject, List<EnemyUnit> enemyUnits, List<WarFieldEventMasterEntry> warFieldEventMasters, List<ILootModel> reservedLoots)
		{
			// The method group CreateEnemies serves as createCharacters, and the lambda gives each
			// unit only its own events.
			return CreateNonUsers<Enemy, Character.Enemy>(stageGameObject, enemyUnits, reservedLoots, new CharacterFactory().CreateEnemies,
				(unit, enemyUnit, characters) => unit.Initialize(enemyUnit, EventsOf(enemyUnit, warFieldEventMasters), characters));
		}

		public List<Friend> CreateFriends(GameObject stageGameObject, List<EnemyUnit> enemyUnits, List<WarFieldEventMasterEntry> warFieldEventMasters, List<ILootModel> reservedLoots)
		{
			return CreateNonUsers<Friend, Character.Friend>(stageGameObject, enemyUnits, reservedLoots, new CharacterFactory().CreateFriends,
				(unit, enemyUnit, characters) => unit.Initialize(enemyUnit, EventsOf(enemyUnit, warFieldEventMasters), characters));
		}

		/// <summary>
		/// Builds one unit per entry of enemyUnits, in order. For each entry it creates the
		/// characters, builds the unit object around them, and only then calls initialize with
		/// both.
		/// </summary>
		private List<TUnit> CreateNonUsers<TUnit, TCharacter>(GameObject stageGameObject, List<EnemyUnit> enemyUnits, List<ILootModel> reservedLoots, System.Func<List<EnemyCharacter>, List<ILootModel>, List<TCharacter>> createCharacters, System.Action<TUnit, EnemyUnit, List<TCharacter>> initialize) where TUnit : NonUserBase where TCharacter : CharacterBase
		{
			return enemyUnits.ConvertAll(enemyUnit =>
			{
				// The same reservedLoots list is handed to the character factory for every unit.
				List<TCharacter> characters = createCharacters(enemyUnit.Characters, reservedLoots);
				TUnit unit = CreateUnit<TUnit>(stageGameObject, enemyUnit.Side, enemyUnit.UnitID, characters.ConvertAll(character => (CharacterBase)character));
				initialize(unit, enemyUnit, characters);
				return unit;
			});
		}

		/// <summary>
		/// A unit reads only the events written for it.
		/// </summary>
		private static List<WarFieldEventMasterEntry> EventsOf(EnemyUnit enemyUnit, List<WarFieldEventMasterEntry> warFieldEventMasters)
		{
			// A null event list stays null for every unit rather than becoming an empty list.
			if (warFieldEventMasters == null)
			{
				return null;
			}
			// Matching uses the enemy unit's ID, not its UnitID: events with WarFieldEnemyUnitID 7
			// go only to the unit whose ID is 7.
			return warFieldEventMasters.FindAll(eventMaster => eventMaster.WarFieldEnemyUnitID == enemyUnit.ID);
		}

		private TUnit CreateUnit<TUnit>(GameObject stageGameObject, uint side, byte unitID, List<CharacterBase> characters) where TUnit : UnitBase
		{
			GameObject unitGameObject = Object.Instantiate(unitPrefab) as GameObject;
			unitGameObject.name = string.Format("Unit_{0}_{1}", side, unitID);
			unitGameObject.transform.parent = stageGameObject.transform;
			// The characters become children of the unit object before AddComponent, so they are
			// in place by the time initialize runs.
			characters.ForEach(character => character.transform.parent = unitGameObject.transform);
			return unitGameObject.AddComponent<TUnit>();
		}
	}
}
