using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Scene;
using Landetix.Model;
using Landetix.Model.Inventory;
using TeldaRel;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The player's changes kept: each saved to the game server stand-in as the game saves them
    // (HeapManager.UpdateDirtyDao) and read back by the login's load of the player data.
    [Collection("Engine loop")]
    public class KeptChangesJobTests
    {
        // A new player on the server stand-in, with the masters (the data file's) and the player's Daos
        // that the login's jobs put in the heap; the heap gets back what it held before at the end.
        internal sealed class NewPlayer : IDisposable
        {
            private readonly Dictionary<string, object> before = new Dictionary<string, object>();

            public NewPlayer(string master = null)
            {
                ModelJobTests.NewPlayerOnServer(master);
                string[] masters = TransactionSetting.GetMasterClassFullNames();
                foreach (string name in masters.Concat(TransactionSetting.PlayerClassFullNames)) before[name] = HeapManager.Get(name);
                ModelJobTests.Run(HeapManager.CreateGetMastersJob(masters, "GetMasterDao"));
                Login();
            }

            // What a fresh login does with the player data: every player Dao read again from the server.
            public void Login()
            {
                foreach (string name in TransactionSetting.PlayerClassFullNames) HeapManager.Remove(name);
                IJob load = HeapManager.CreateLoadPlayerDataJob(TransactionSetting.PlayerClassFullNames, "LoadPlayerDao", e => Assert.Fail(e.ToString()));
                JobManager.Run(load);
                for (int frame = 0; frame < 500 && !load.IsDone; frame++) PlayerLoop.Step();
                Assert.True(load.IsSuccess);
            }

            public void Save()
            {
                ITransactionRequest save = HeapManager.UpdateDirtyDao(false);
                for (int frame = 0; frame < 50 && !save.IsDone; frame++) PlayerLoop.Step();
                Assert.True(save.IsSuccess);
            }

            public void Dispose()
            {
                foreach (var held in before)
                    if (held.Value == null) HeapManager.Remove(held.Key); else HeapManager.Add(held.Key, held.Value);
            }
        }

        // The balances the login reads, which the inventories of the paid currencies hold.
        private static Landetix.Dao.MutableDao.UserVirtualCurrency Balances()
        {
            var rows = new ArrayList();
            for (int id = 100; id <= 110; id++) rows.Add(ModelJobTests.Row("id", id, "total", 0));
            return new Landetix.Dao.MutableDao.UserVirtualCurrency(rows);
        }

        // The war field scene's initializer, taking the steps of its ProcessRoutine that choose and resume the war field.
        private class ResumingWarFieldInitializer : WarFieldInitializer
        {
            public IWarField Build()
            {
                var session = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldSessionData>().GetFirstEntry<UserWarFieldSessionDataEntry>();
                if (session == null) return CreateWarField(GetWarFieldID().Value, null, null);
                Assert.True(IsSessionValid(session));
                IWarField warField = CreateWarField(GetWarFieldIDBySession(session).Value, session, session);
                warField.LoadSaveData(session);
                return warField;
            }
        }

        private static IWarField WarFieldScene()
        {
            var root = new GameObject("WarField");
            new GameObject("Stage").transform.parent = root.transform;
            return root.AddComponent<ResumingWarFieldInitializer>().Build();
        }

        // A new player's war field 230101 (one character in deck 1) as its scene starts it, played and saved by the given step,
        // then the one the scene resumes after the next login; the check is given both.
        private static void SavedAndResumed(Func<IWarField, IWaitObject> playAndSave, Action<IWarField, IWarField> check)
        {
            using (var player = new NewPlayer())
            using (new ModelJobTests.Heap(Balances()))
            {
                ModelFacade.Get<UserModel>().ResetData();
                InventoryModel.Initialize();
                ModelJobTests.OneCharacterInDeck(1);
                HeapManager.Add("WarField.CurrentWarFieldID", 230101u);
                try
                {
                    IWarField warField = WarFieldScene();
                    warField.Run();
                    IWaitObject save = playAndSave(warField);
                    for (int frame = 0; frame < 50 && !save.IsDone; frame++) PlayerLoop.Step();
                    Assert.True(save.IsSuccess);
                    player.Login();

                    check(warField, WarFieldScene());
                }
                finally
                {
                    HeapManager.Remove("WarField.CurrentWarFieldID");
                }
            }
        }

        [Fact]
        public void AWarFieldSessionSavedAndLoadedByTheNextLoginResumesTheSameField()
        {
            string saved = null;
            SavedAndResumed(warField =>
            {
                // The war field started and saved as its scene does after its first setup.
                IWaitObject save = warField.Save();
                saved = MiniJSON.Json.Serialize(warField.ToSaveData());
                return save;
            }, (warField, resumed) =>
            {
                Assert.Equal(warField.ID, resumed.ID);
                Assert.Equal(saved, MiniJSON.Json.Serialize(resumed.ToSaveData()));
            });
        }

        [Fact]
        public void AWarFieldSessionSavedInItsSecondBattleResumesWithTheSameBattleSeed()
        {
            SavedAndResumed(warField =>
            {
                // The units in battle, its first fight played (the main phase raises the count), then saved.
                warField.SetUnitsInBattle(warField.GetPlayerBySide(1).Deck.Units[0], warField.GetPlayerBySide(2).Deck.Units[0]);
                warField.CurrentBattle.IncrementBattleCount();
                return warField.Save();
            }, (warField, resumed) =>
            {
                Assert.Equal(1u, resumed.CurrentBattle.BattleCount);
                Assert.Equal(warField.CurrentBattle.RandomSeed, resumed.CurrentBattle.RandomSeed);
            });
        }

        // The NPC war field 230201 of the data file, built as its scene builds it.
        internal static Landetix.GameComponent.NPCWarField.Model.WarField NpcWarFieldScene()
        {
            var root = new GameObject("NPCWarField");
            return (Landetix.GameComponent.NPCWarField.Model.WarField)new Landetix.GameComponent.NPCWarField.Model.WarFieldFactory()
                .CreateWarField(root, new GameObject("Stage"), 230201, new UserModel(), new List<Landetix.Model.WarField.Loot.ILootModel>());
        }

        [Fact]
        public void AnNpcWarFieldSessionEnteredIntoBattleComesBackWithItsBattleStatusHelperAndField()
        {
            using (var player = new NewPlayer())
            using (new ModelJobTests.Heap(Balances()))
            {
                ModelFacade.Get<UserModel>().ResetData();
                InventoryModel.Initialize();
                ModelJobTests.OneCharacterInDeck(1);
                // The war field started and saved, then its battle entered as the ready-for-battle dialog enters it:
                // the deck and a helper set on the war field, the session updated by the enter-into-battle command.
                var warField = NpcWarFieldScene();
                warField.Run();
                warField.Save();
                warField.SetUnitsInBattle(warField.GetPlayerBySide(1).Deck.Units[0], warField.GetPlayerBySide(2).Deck.Units[0]);
                warField.SetCurrentBattleDeck(new Landetix.Model.Deck.UserDeckModelBuilder().BuildByID(1));
                warField.SetSelectedHelper(new Landetix.Model.Friend.FriendCharacterModelBuilder().BuildByOnlyUserHelperDataEntry(
                    new UserHelperDataEntry(ModelJobTests.Row("id", 2, "player_id", 2, "player_name", "B", "rank", 1, "character_id", 10200022))));
                var command = warField.gameObject.AddComponent<Landetix.GameComponent.NPCWarField.Command.EnterIntoBattleCommand>();
                typeof(Landetix.GameComponent.NPCWarField.Command.CommandBase).GetProperty("WarField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(command, warField);
                bool entered = false;
                var enter = (IEnumerator)command.GetType().GetMethod("SessionUpdater", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(command, new object[] { (Action<bool>)(success => entered = success) });
                while (enter.MoveNext()) { }
                Assert.True(entered);
                Dictionary<string, object> saved = warField.ToSaveData();
                for (int frame = 0; frame < 50 && HeapManager.IsDirtyDaoExists; frame++) PlayerLoop.Step();
                player.Login();

                // The war field's scene finds the session in battle with its helper, and builds the saved field again:
                // its units where they stood and the battle they were in.
                var session = new Landetix.Model.NPCWarField.UserNPCWarFieldSessionModelBuilder().Build();
                Assert.Equal(UserNPCWarFieldSessionDataEntry.BattleStatusType.BATTLE, session.BattleStatus);
                Assert.Equal(10200022u, Landetix.GameComponent.NPCWarField.Model.Friend.NPCFriendCharacter.GetFriendCharacterModelFromSession(session.SessionData).CharacterID);
                Assert.Equal("230201", session.SessionData.SaveData["ID"].ToString());
                var resumed = NpcWarFieldScene();
                resumed.LoadSaveData(session.SessionData);
                Dictionary<string, object> resumedField = resumed.ToSaveData();
                foreach (string part in new[] { "ID", "AreaMap", "CurrentBattle" })
                    Assert.Equal(MiniJSON.Json.Serialize(saved[part]), MiniJSON.Json.Serialize(resumedField[part]));
            }
        }

        [Fact]
        public void MoneySpentFromTheRowInPlaceIsKeptForTheNextLogin()
        {
            using (var player = new NewPlayer())
            using (new ModelJobTests.Heap(Balances()))
            {
                InventoryModel.Initialize();
                new UserModel();
                player.Save();
                player.Login();

                var user = new UserModel();
                user.Money = user.Money - 500;
                Assert.True(HeapManager.IsDirtyDaoExists);
                player.Save();
                Assert.False(HeapManager.IsDirtyDaoExists);
                player.Login();

                Assert.Equal(1500, new UserModel().Money);
            }
        }

        [Fact]
        public void AListColumnIsSavedAsItNowStands()
        {
            using (var player = new NewPlayer())
            using (new ModelJobTests.Heap(Balances()))
            {
                new UserModel().CharacterMaturedCharacterTypeIDs = new List<uint> { 7, 8 };
                player.Save();
                player.Login();

                Assert.Equal(new uint[] { 7, 8 }, new UserModel().CharacterMaturedCharacterTypeIDs);
            }
        }

        [Fact]
        public void ANewTrophyIsKeptBesideTheOneHeldBefore()
        {
            var trophies = new TrophyMaster(new ArrayList {
                ModelJobTests.Row("id", 101, "evaluation", 1, "event_id", 0, "event_scheme", 0, "image", 1, "month", 1, "trophy_type", 1, "year", 2020),
                ModelJobTests.Row("id", 102, "evaluation", 1, "event_id", 0, "event_scheme", 0, "image", 1, "month", 2, "trophy_type", 1, "year", 2020) });
            using (var player = new NewPlayer())
            using (new ModelJobTests.Heap(trophies))
            {
                new TrophyInventory().AddEntry(101, 1);
                player.Save();
                player.Login();
                new TrophyInventory().AddEntry(102, 1);
                player.Save();
                player.Login();

                var held = new TrophyInventory().Items.Select(item => ((IInventoryItemTrophy)item).TrophyItemData.ElementID).OrderBy(id => id);
                Assert.Equal(new uint[] { 101, 102 }, held);
            }
        }

        [Fact]
        public void EvolvingACharacterThatStandsInADeckKeepsTheDeck()
        {
            // The data file's masters and the evolution of its character 10200022 into 10200023.
            var data = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "sakasho-master.json")));
            var evolved = data["master"]["CharacterMaster"][0].DeepClone();
            evolved["id"] = 10200023;
            data["master"]["CharacterMaster"].AsArray().Add(evolved);
            data["master"]["EvolutionSetMaster"] = System.Text.Json.Nodes.JsonNode.Parse("[{\"id\": 1, \"from_character\": 10200022, \"to_character\": 10200023, \"required_items\": []}]");
            string master = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "landetix-evolution.json");
            System.IO.File.WriteAllText(master, data.ToJsonString());
            using (var player = new NewPlayer(master))
            using (new ModelJobTests.Heap(Balances()))
            {
                // The shared user model that evolution pays from takes the new player's row, as the game's reset gives it.
                ModelFacade.Get<UserModel>().ResetData();
                InventoryModel.Initialize();
                // Two of the character, the first at its level max (as evolution asks) and in the deck;
                // the evolved one takes an ID of its own, after both.
                var character = (InventoryItemCharacter)InventoryModel.GetInventory<CharacterInventory>().AddEntry(10200022, 2)[0];
                var model = new Landetix.Model.Character.UserCharacterBuilder().BuildByID(character.InstanceID);
                ((UserCharacterDataEntry)TeldaRel.Transaction.Dao.GetInstance<UserCharacterData>().GetEntry(character.InstanceID.ToString())).CharacterExp
                    = model.CharacterModel.GetRequiredExpOfLevel(model.CharacterMaxLevel);
                TeldaRel.Transaction.Dao.GetInstance<UserDeckCharacterData>().GetOrInit(1, 1, 1).UserCharacterID = character.InstanceID;
                player.Save();
                player.Login();

                InventoryModel.Initialize();
                var evolution = new Landetix.Model.Character.Evolution.EvolutionFacade();
                evolution.SetBaseCharacter(character.InstanceID);
                var result = evolution.Exec();
                player.Save();
                player.Login();

                // The deck as the deck screens build it: its leader is the evolved character.
                var leader = new Landetix.Model.Deck.SpecialFeatureUserDeckModelBuilder().BuildByEventIDAndDeckID(null, 1).DeckUnits[0].GetLeaderCharacter();
                Assert.Equal(result.AfterCharacterInstanceID, leader.InstanceID);
                Assert.Equal(10200023u, leader.CharacterID);
            }
        }

        [Fact]
        public void AFacilityBuiltOnANewPanelAndTheCastleUpgradedToLevelTwoAreKept()
        {
            using (var player = new NewPlayer())
            using (new ModelJobTests.Heap(Balances()))
            {
                // The new player's city as the tutorial sets it up (the castle, row 1), on the shared city model taking the new player's rows;
                // then a market built on the panel beside the castle, whose row the territory makes for it, and the castle upgraded.
                InventoryModel.Initialize();
                ModelFacade.Get<Landetix.Model.City.CityModel>().Reinitialize();
                new Landetix.Model.User.UserFacadeBuilder().BuildDefault().InitializeUserData();
                var city = new Landetix.Model.City.CityModel();
                city.CurrentTerritoryID = city.GetFirstTerritoryID();
                city.CreateUserFacilityPanelInfoInCurrent(1, 0);
                city.BuildFacility(1, 2);
                city.UpgradeFacility(Landetix.Model.City.CityModel.castlePanelID);
                city.FinishLevelUpFacility(Landetix.Model.City.CityModel.castlePanelID);
                player.Save();
                player.Login();

                city = new Landetix.Model.City.CityModel();
                Assert.Equal(2, city.GetMainCastleLevel());
                Assert.Equal(2, city.GetUserFacilityPanelInfo(0, 1).FacilityID);
            }
        }

        [Fact]
        public void TwoFeaturedContentsViewedAreBothKeptAsViewed()
        {
            var contents = new FeaturedGachaContentMaster(new ArrayList {
                ModelJobTests.Row("id", 1, "is_auto_play", true, "is_valid_period", true, "start_time", 0, "end_time", 2000000000),
                ModelJobTests.Row("id", 2, "is_auto_play", true, "is_valid_period", true, "start_time", 0, "end_time", 2000000000) });
            using (var player = new NewPlayer())
            using (new ModelJobTests.Heap(contents))
            {
                // As the featured content scene plays each content in turn and marks it viewed.
                var featured = new Landetix.Model.FeaturedContent.FeaturedContentModel();
                foreach (var content in featured.GetValidAutoPlayGachaContent()) featured.UpdateGachaContentViewHistory(content);
                player.Save();
                player.Login();

                Assert.Empty(new Landetix.Model.FeaturedContent.FeaturedContentModel().GetValidAutoPlayGachaContent());
            }
        }

        [Fact]
        public void ThePvpEventDataIsKeptForTheNextLoginBesideAnotherEventsNewRow()
        {
            // The models of the event data that the process holds, which a fresh start has not.
            object models = HeapManager.Remove("UserEventDataModel");
            try
            {
                using (var player = new NewPlayer())
                {
                    var pvp = new Landetix.Events.Common.UserEventDataModelCollection().FindByEventID(22001, true)
                        .GetUserEventSchemeData<Landetix.Events.Schemes.Pvp, Landetix.Events.Common.UserEventData.PvpUserEventSchemeDataModel>();
                    pvp.BattleState = Landetix.Events.Common.UserEventData.PvpUserEventSchemeDataModel.BattleStateType.Battle;
                    pvp.WinCount = 3;
                    // Another event's row made on the device (the rank match 22002) keeps its own ID beside it.
                    new Landetix.Events.Common.UserEventDataModelCollection().FindByEventID(22002, true);
                    player.Save();
                    player.Login();
                    HeapManager.Remove("UserEventDataModel");

                    // As the PvP event reads it when it is built.
                    var read = new Landetix.Events.Common.UserEventDataModelCollection().FindByEventID(22001, true)
                        .GetUserEventSchemeData<Landetix.Events.Schemes.Pvp, Landetix.Events.Common.UserEventData.PvpUserEventSchemeDataModel>();
                    Assert.Equal(Landetix.Events.Common.UserEventData.PvpUserEventSchemeDataModel.BattleStateType.Battle, read.BattleState);
                    Assert.Equal(3, read.WinCount);
                }
            }
            finally
            {
                HeapManager.Remove("UserEventDataModel");
                if (models != null) HeapManager.Add("UserEventDataModel", models);
            }
        }
    }
}
