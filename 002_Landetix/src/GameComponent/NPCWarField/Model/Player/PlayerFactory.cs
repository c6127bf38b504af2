/*
 * Builds User and Enemy player components. Each call makes a DeckFactory from the shared unit
 * prefab, creates that side's deck, adds the player component to the given GameObject and
 * initializes it with the deck. The user path also passes win condition and reserved loot data.
 */
using UnityEngine;
using System.Collections.Generic;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

using Landetix.Model.WarField.Loot;

using Landetix.GameComponent.NPCWarField.Model.Deck;

namespace Landetix.GameComponent.NPCWarField.Model.Player
{
	public class PlayerFactory
	{
		/// <summary>
		/// Passed to every DeckFactory this factory creates.
		/// </summary>
		private GameObject unitPrefab;

		public PlayerFactory(GameObject unitPrefab)
		{
			this.unitPrefab = unitPrefab;
		}

		public User CreateUser(
			GameObject selfGameObject, GameObject stageGameObject, uint side,
			uint unitMax, List<UserDeckCharacterDataEntry> userDeckCharacters, List<UserCharacterDataEntry> userCharacters,
			uint winConditionType, string winConditionText, List<ILootModel> reservedLoots,
			List<WarFieldEventMasterEntry> warFieldEventMasters)
		{
			DeckFactory deckFactory = new DeckFactory(unitPrefab);

			Deck.User user = deckFactory.CreateUser(selfGameObject, stageGameObject, side, unitMax, userDeckCharacters, userCharacters);

			// Only entries whose Type is 701 reach the user player; the user deck is created first
			// and never receives the list.
			warFieldEventMasters = warFieldEventMasters.FindAll(delegate(WarFieldEventMasterEntry entry) { return entry.Type == 701; });

			User playerUser = selfGameObject.AddComponent<User>();
			playerUser.Initialize(side, user, winConditionType, winConditionText, reservedLoots, warFieldEventMasters);

			return playerUser;
		}

		public Enemy CreateEnemy(
			GameObject selfGameObject, GameObject stageGameObject, uint scenarioID, uint warFieldID, uint side,
			List<WarFieldEventMasterEntry> warFieldEventMasters)
		{
			DeckFactory deckFactory = new DeckFactory(unitPrefab);

			Deck.Enemy enemy = deckFactory.CreateEnemy(selfGameObject, stageGameObject, scenarioID, warFieldID, side, warFieldEventMasters);

			Enemy enemyPlayer = selfGameObject.AddComponent<Enemy>();
			// The enemy deck and the enemy player both receive the unfiltered event master list.
			enemyPlayer.Initialize(side, enemy, warFieldEventMasters);

			return enemyPlayer;
		}
	}
}
