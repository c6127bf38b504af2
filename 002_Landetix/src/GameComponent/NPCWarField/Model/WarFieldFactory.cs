/*
 * Builds an NPC war field under a root GameObject from master data and player data looked up by
 * field id. CreateWarField reads the field, NPC-field and event master entries and picks the
 * player's deck. It then creates one user player (id 1) and one enemy player (id 2) with a shared
 * PlayerFactory, and creates the areas and routes on the stage. Finally it adds CharacterTalk and
 * WarField components to the root and initializes both with the same players list.
 */
using System;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.NPCWarField.Model.Character;
using Landetix.GameComponent.NPCWarField.Model.Player;
using Landetix.GameComponent.WarField;
using Landetix.Model;
using Landetix.Model.NPCWarField;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Model
{
	public class WarFieldFactory
	{
		public WarFieldFactory()
		{
		}

		public IWarField CreateWarField(GameObject rootGameObject, GameObject stageGameObject, uint id, UserModel userModel, List<Landetix.Model.WarField.Loot.ILootModel> reservedLoots)
		{
			// 指定したワーフィールドのマスターデータ取得
			WarFieldMaster warFieldMaster = (WarFieldMaster)HeapManager.Get (typeof(WarFieldMaster).ToString ());
			// Each master table is fetched from HeapManager under its type's full name, and the
			// field entry is looked up by the id as a string. The NPC entry is found with
			// FindByWarFieldID on the numeric id instead.
			WarFieldMasterEntry warFieldMasterEntry = (WarFieldMasterEntry)warFieldMaster.GetEntry (id.ToString ());

			NPCWarFieldMaster npcWarFieldMaster = (NPCWarFieldMaster)HeapManager.Get (typeof(NPCWarFieldMaster).ToString ());
			NPCWarFieldMasterEntry npcWarFieldMasterEntry = npcWarFieldMaster.FindByWarFieldID (id);

			// NPCWarFieldモデル組み立て（Builderでビルド）
			UserNPCWarFieldBuilder userNPCWarFieldBuilder = new UserNPCWarFieldBuilder();
			UserNPCWarFieldModel userNPCWarFieldModel = userNPCWarFieldBuilder.BuildByScenarioID (warFieldMasterEntry.ScenarioID, id);

			// フィールドイベントデータ取得
			WarFieldEventMaster warFieldEventMaster = (WarFieldEventMaster)HeapManager.Get (typeof(WarFieldEventMaster).ToString ());
			List<WarFieldEventMasterEntry> warFieldEventMasterEntryList = warFieldEventMaster.FindByWarFieldID (id);

			// 選択デッキを利用
			// セッションから取得
			UserNPCWarFieldSessionModel userNPCWarFieldSessionModel = new UserNPCWarFieldSessionModelBuilder ().Build ();
			// An active session's BattleDeckID takes priority over the user's current deck, and a
			// result of 0 falls back to deck 1.
			byte userSideDeckID = userNPCWarFieldSessionModel.HasSession ? userNPCWarFieldSessionModel.BattleDeckID : userModel.CurrentDeckID;
			if (userSideDeckID == 0)
			{
				userSideDeckID = 1;
			}

			// デッキ情報
			UserDeckCharacterData userDeckCharacterData = (UserDeckCharacterData)HeapManager.Get (typeof(UserDeckCharacterData).ToString ());
			// Keeps only the chosen deck's rows that hold a character; rows whose UserCharacterID
			// is 0 are dropped.
			List<UserDeckCharacterDataEntry> deckData = userDeckCharacterData.GetAllMatchedEntry (delegate(UserDeckCharacterDataEntry each) {
				return each.DeckID == userSideDeckID && each.UserCharacterID != 0;
			});

			UserCharacterData userCharacterData = (UserCharacterData)HeapManager.Get (typeof(UserCharacterData).ToString ());
			List<UserCharacterDataEntry> userCharacterDataEntryList = userCharacterData.Entries<UserCharacterDataEntry> ();
 

			// ユーザー群
			GameObject playerPrefab = (GameObject)Resources.Load("Prefabs/NPCWarField/Unit");
			List<IPlayer> players = new List<IPlayer> ();

			PlayerFactory playerFactory = new PlayerFactory (playerPrefab);

			// NPCWarField（ひとりぼっち）は暫定対応
			uint playerId = 1;
			// Each side gets its own child of the root named Player_{id}, so the user is placed
			// under Player_1 and the enemy under Player_2.
			GameObject playerRootBase = new GameObject(String.Format("Player_{0}", playerId));
			playerRootBase.transform.parent = rootGameObject.transform;
			IPlayer player = playerFactory.CreateUser(
				playerRootBase, stageGameObject, playerId,
				warFieldMasterEntry.UserUnitMax,
				deckData, userCharacterDataEntryList,
				warFieldMasterEntry.WinCondition, warFieldMasterEntry.WinConditionText,
				reservedLoots, warFieldEventMasterEntryList);
			// The players list holds the user first and the enemy second, and CharacterTalk and
			// WarField both receive this same list.
			players.Add(player);

			uint enemyId = 2;
			GameObject enemyRootBase = new GameObject(String.Format("Player_{0}", enemyId));
			enemyRootBase.transform.parent = rootGameObject.transform;
			IPlayer enemy = playerFactory.CreateEnemy(
				enemyRootBase, stageGameObject,
				warFieldMasterEntry.ScenarioID, warFieldMasterEntry.ID, enemyId,
				warFieldEventMasterEntryList);
			players.Add(enemy);

			// エリア群
			GameObject areaPrefab = (GameObject)Resources.Load("Prefabs/WarField/Area");
			GameObject routePrefab = (GameObject)Resources.Load("Prefabs/WarField/Route");
			List<IArea> areas = new List<IArea> ();

			AreaFactory areaFactory = new AreaFactory (areaPrefab, routePrefab);
			List<Area> areaList = areaFactory.CreateAreas (stageGameObject, id);

			// Copies the Area list into a List<IArea>, because a List<Area> cannot be passed where
			// a List<IArea> is expected.
			areaList.ForEach (delegate(Area area) {
				areas.Add (area);
			});

			// セリフ系追加
			CharacterTalk characterTalk = rootGameObject.AddComponent<CharacterTalk>();
			characterTalk.Initialize(players);

			// WarFieldコントローラー追加
			WarField warField = rootGameObject.AddComponent<WarField> ();
			warField.Initialize (players, areas, reservedLoots, userModel, userNPCWarFieldModel, warFieldMasterEntry, npcWarFieldMasterEntry, warFieldEventMasterEntryList);
			warField.InitializePlayerCharacterTypeEffects ();
			warField.PostInitialize ();

			return warField;
		}
	}
}
