/*
 * Builds the deck component for the user, enemy or friend side. Each Create method has UnitFactory
 * make the units on the stage, adds the matching Deck component to selfGameObject and initializes
 * it with those units. Enemy and friend decks both get their units from CreateEnemyDeck, so both
 * take the same EnemyDeckFactory path. StandBy then marks the units that the unit set holds back.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model.Unit;
using Landetix.Model.City;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;

namespace Landetix.GameComponent.WarField.Model
{
	/// <summary>
	/// Builds each side's deck on the side's own object, with its units on the stage. The enemy and
	/// allied units come from the war field's master data, or from the unit set a chained battle
	/// drew.
	/// </summary>
	public class DeckFactory
	{
		private GameObject unitPrefab;

		public DeckFactory(GameObject unitPrefab)
		{
			this.unitPrefab = unitPrefab;
		}

		public Deck.User CreateUser(GameObject selfGameObject, GameObject stageGameObject, uint side, uint unitMax, List<UserDeckCharacterDataEntry> userDeckCharacters, List<UserCharacterDataEntry> userCharacters, Dictionary<uint, CityModel.PowerUpParams> cityPowerUpParamMap, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings)
		{
			// User units are capped at unitMax and carry the city power-ups and boost settings
			// into their characters.
			List<Unit.User> units = new UnitFactory(unitPrefab).CreateUsers(stageGameObject, side, unitMax, userDeckCharacters, userCharacters, cityPowerUpParamMap, parameterBoostSettings);
			Deck.User deck = selfGameObject.AddComponent<Deck.User>();
			deck.Initialize(units);
			return deck;
		}

		public Deck.Enemy CreateEnemy(GameObject selfGameObject, GameObject stageGameObject, uint warFieldID, uint side, List<WarFieldEventMasterEntry> warFieldEventMasters, List<ILootModel> reservedLoots, WarFieldEnemyUnitSet unitSet, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings)
		{
			// The enemy deck data is built first; its Units list then becomes unit objects, with
			// reservedLoots handed to the character factory.
			List<Unit.Enemy> units = new UnitFactory(unitPrefab).CreateEnemies(stageGameObject, CreateEnemyDeck(warFieldID, side, unitSet, parameterBoostSettings).Units, warFieldEventMasters, reservedLoots);
			Deck.Enemy deck = selfGameObject.AddComponent<Deck.Enemy>();
			deck.Initialize(StandBy(units.ConvertAll(unit => (Unit.NonUserBase)unit), unitSet));
			return deck;
		}

		public Deck.Friend CreateFriend(GameObject selfGameObject, GameObject stageGameObject, uint warFieldID, uint side, List<WarFieldEventMasterEntry> warFieldEventMasters, List<ILootModel> reservedLoots, WarFieldEnemyUnitSet unitSet, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings)
		{
			// Friend units are built from the same EnemyUnit data as enemies, only through
			// CreateFriends.
			List<Unit.Friend> units = new UnitFactory(unitPrefab).CreateFriends(stageGameObject, CreateEnemyDeck(warFieldID, side, unitSet, parameterBoostSettings).Units, warFieldEventMasters, reservedLoots);
			Deck.Friend deck = selfGameObject.AddComponent<Deck.Friend>();
			deck.Initialize(StandBy(units.ConvertAll(unit => (Unit.NonUserBase)unit), unitSet));
			return deck;
		}

		private static EnemyDeck CreateEnemyDeck(uint warFieldID, uint side, WarFieldEnemyUnitSet unitSet, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings)
		{
			EnemyDeckFactory enemyDeckFactory = new EnemyDeckFactory();
			// Without a unit set the war field's own deck is used; with one, the set chooses the
			// units.
			return unitSet == null
				? enemyDeckFactory.CreateDeck(warFieldID, side, parameterBoostSettings)
				: enemyDeckFactory.CreateDeckWithUnitSet(warFieldID, side, unitSet, parameterBoostSettings);
		}

		/// <summary>
		/// A unit the unit set gives a spawn round waits off the field until that round.
		/// </summary>
		private static List<Unit.NonUserBase> StandBy(List<Unit.NonUserBase> units, WarFieldEnemyUnitSet unitSet)
		{
			// With no unit set no unit is held back, and the list is returned as given.
			if (unitSet == null)
			{
				return units;
			}
			unitSet.Contents.ForEach(content =>
			{
				// Find takes the first unit with the content's UnitID. Content with no such unit,
				// or without SpawnRound, is ignored. Content for unit 2 with SpawnRound 3 gives
				// unit 2 a UnitSpawnStandby initialized with 3.
				Unit.NonUserBase unit = units.Find(each => each.UnitID == content.UnitID);
				if (unit != null && content.SpawnRound.HasValue)
				{
					unit.gameObject.AddComponent<UnitSpawnStandby>().Initialize(content.SpawnRound.Value);
				}
			});
			return units;
		}
	}
}
