using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.ChallengeWarField.Controller;
using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
using Landetix.GameComponent.WarField.Command;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Controller.SkillEffect;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.WarField.Scene;
using Landetix.Model;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.Inventory;
using Landetix.Model.Scenario;
using Landetix.Model.SceneParameter;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using Landetix.Model.WarFieldResult;
using Landetix.Model.WorldMap;
using Landetix.SceneRoot;
using Landetix.TransactionObject;
using TeldaRel;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The war field's way in and out with the shipped data: the world scenario's choice, the war field it starts, its result.
    [Collection("Engine loop")]
    public class WarFieldFlowJobTests
    {
        // Loads every master (the shipped master data), the player's data and balances from the server stand-in as the
        // login does, and puts back what the heap held before at the end; the models and inventories are read again from it.
        private sealed class Login : IDisposable
        {
            private readonly Dictionary<string, object> before = new Dictionary<string, object>();
            private static readonly Dictionary<Type, object> models =
                (Dictionary<Type, object>)typeof(ModelFacade).GetField("models", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            private readonly Dictionary<Type, object> modelsBefore = new Dictionary<Type, object>(models);

            public Login()
            {
                string[] masters = TransactionSetting.GetMasterClassFullNames(), players = TransactionSetting.PlayerClassFullNames;
                foreach (string name in masters) before[name] = HeapManager.Get(name);
                foreach (string name in players) before[name] = HeapManager.Get(name);
                before[typeof(UserVirtualCurrency).ToString()] = HeapManager.Get(typeof(UserVirtualCurrency).ToString());
                InventoryModel.Initialize();
                models.Clear();
                foreach (IJob job in new IJob[] { HeapManager.CreateGetAndMergeMastersJob(masters, "GetMasterDao"),
                    HeapManager.CreateLoadPlayerDataJob(players, "LoadPlayerDao", e => Assert.Fail(e.ToString())),
                    new TransactionJob(new SakashoGetRemainingForCurrencyIds(new[] { 100, 101, 103, 105 }), "GetVirtualCurrencyBalance", null, null) })
                {
                    JobManager.Run(job);
                    ModelJobTests.Until(() => job.IsDone);
                    Assert.True(job.IsSuccess);
                }
            }

            public void Dispose()
            {
                // The game server's queue is left empty: a last save waits for what the run still sends.
                ITransactionRequest last = HeapManager.UpdateDirtyDao(false);
                ModelJobTests.Until(() => last.IsDone);
                PlayerLoop.Step();
                foreach (var held in before)
                    if (held.Value == null) HeapManager.Remove(held.Key); else HeapManager.Add(held.Key, held.Value);
                InventoryModel.Initialize();
                models.Clear();
                foreach (var model in modelsBefore) models.Add(model.Key, model.Value);
            }
        }

        // The war field scene's initializer, choosing its war field as its ProcessRoutine does: the kept session's,
        // else the one the heap names.
        private class ChosenWarFieldInitializer : WarFieldInitializer
        {
            public IWarField Build()
            {
                var session = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldSessionData>().GetFirstEntry<UserWarFieldSessionDataEntry>();
                return CreateWarField((session == null ? GetWarFieldID() : GetWarFieldIDBySession(session)).Value, session, null);
            }
        }

        // The chained war field scene's initializer: the war field the chain names, whether it saves it and where it leaves to.
        private class ChainInitializer : ChainedWarFieldInitializer
        {
            public IWarField Build(out bool saves, out Landetix.GameComponent.Common.Scenes? leavesFor)
            {
                IWarField warField = CreateWarField(GetWarFieldID().Value, null, null);
                saves = ShouldSaveAfterInitializeController();
                string prefab;
                leavesFor = GetTransitionSceneAfterInitializeController(out prefab);
                return warField;
            }
        }

        private static void SetFields(object target, params object[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
                target.GetType().GetField((string)pairs[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, pairs[i + 1]);
        }

        // The world scenario's choice of a war field of a scenario (2301 unless named) with the deck the deck selection holds.
        private static void Choose(int index, byte deckID, uint scenarioID = 2301)
        {
            UserModel user = ModelFacade.Get<UserModel>();
            user.CurrentDeckID = deckID;
            WarFieldModel warField = new WarFieldListModelBuilder().BuildByScenarioID(scenarioID).WarFieldModels[index];
            ScenarioModel scenario = new ScenarioModelBuilder().BuildByScenarioID(scenarioID, warField.WarFieldEntranceResource);
            UserDeckModel deck = new UserDeckModelBuilder().BuildNormal()[deckID];
            var gateKeeper = new WarFieldGateKeeperModel(user, deck, warField, scenario, null, new CharacterFacade(), 0, InventoryModel.WarFieldTicket());
            Assert.Equal(new[] { WarFieldGateKeeperModel.Status.Success }, gateKeeper.CheckIfEnterable(true));
        }

        private static IWarField Start()
        {
            IWarField warField = Scene().AddComponent<ChosenWarFieldInitializer>().Build();
            warField.Run();
            return warField;
        }

        private static GameObject Scene()
        {
            var root = new GameObject("WarField");
            new GameObject("Stage").transform.parent = root.transform;
            return root;
        }

        // Takes the enemy's home (the war field's second area) with the user's unit, and waits for the win to be saved.
        private static void TakeTheEnemysHome(IWarField warField)
        {
            for (int i = 0; i < 10 && !warField.IsMainOfUnitAction; i++) PlayerLoop.Step();
            Assert.True(warField.GetAreaByID(warField.ID * 10 + 2).Select());
            ModelJobTests.Until(() => warField.WinnerPlayer != null && !HeapManager.IsDirtyDaoExists);
            Assert.Same(warField.GetPlayerBySide(1), warField.WinnerPlayer);
        }

        [Fact]
        public void AWarFieldChosenOnTheWorldMapIsWonWithTheChosenDeckGivesItsRewardsAndTheNextChoiceStartsANewField()
        {
            ModelJobTests.NewPlayerOnServer();
            using (new Login())
            {
                // Deck 1, the user's current one, is empty; deck 2, the one chosen, holds one character.
                ModelJobTests.OneCharacterInDeck(2);
                UserModel user = ModelFacade.Get<UserModel>();
                Choose(0, 2);
                Assert.Equal(230101u, user.LastWarFieldID);
                IWarField warField = Start();
                IUnit unit = Assert.Single(warField.GetPlayerBySide(1).Deck.Units);
                Assert.Equal(10200022u, Assert.Single(unit.Characters).CharacterID);

                // The user's unit takes the enemy's home: the war field is won, and its session saved unfinished.
                TakeTheEnemysHome(warField);
                var sessions = (UserWarFieldSessionData)HeapManager.Get(typeof(UserWarFieldSessionData).ToString());
                UserWarFieldSessionDataEntry session = sessions.GetFirstEntry<UserWarFieldSessionDataEntry>();
                Assert.Equal(UserWarFieldSessionDataEntry.ResultType.Win, session.Result);
                Assert.Equal(UserWarFieldSessionDataEntry.FinishStatusType.UnFinished, session.FinishStatus);

                // The result screen gives the war field's money and honor once (the honor raising a new player to rank 2),
                // then finalizes the session: it is removed, and with it the chosen war field's key.
                long money = user.Money;
                WarFieldResultModel result = new WarFieldResultModelBuilder().BuildBySession(session);
                result.Win();
                long won = user.Money;
                result.Win();
                Assert.True(won > money);
                Assert.Equal(won, user.Money);
                Assert.Equal(2, user.Rank);
                var resultScreen = new GameObject("WarFieldResult");
                resultScreen.SetActive(false);
                var root = resultScreen.AddComponent<WarFieldResultRoot>();
                SetFields(root, "userWarFieldSessionDataEntry", session, "warFieldResultModel", result, "warFieldResultSceneParameter", new WarFieldResultSceneParameter(null));
                var leave = (IEnumerator)typeof(WarFieldResultRoot).GetMethod("GetGotoWorldMap", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(root, null);
                ModelJobTests.Until(() => !leave.MoveNext() || sessions.Entries<UserWarFieldSessionDataEntry>().Count == 0);
                Assert.Empty(sessions.Entries<UserWarFieldSessionDataEntry>());
                Assert.Null(HeapManager.Get("WarField.CurrentWarFieldID"));
                Assert.Equal(UserWarFieldSessionDataEntry.FinishStatusType.Finalized, session.FinishStatus);

                // The next choice, the war field the first one unlocked, starts a new war field.
                Choose(1, 2);
                IWarField next = Start();
                Assert.Equal(230102u, next.ID);
            }
        }

        [Fact]
        public void AResultScreenOpenedAgainOnASessionItWasFinalizingFinishesItAndLeaves()
        {
            ModelJobTests.NewPlayerOnServer();
            using (new Login())
            {
                ModelJobTests.OneCharacterInDeck(2);
                Choose(0, 2);
                TakeTheEnemysHome(Start());
                var sessions = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldSessionData>();
                UserWarFieldSessionDataEntry session = sessions.GetFirstEntry<UserWarFieldSessionDataEntry>();
                // The result was taken (the session left Finalizing), then the game stopped before it left.
                new WarFieldResultModelBuilder().BuildBySession(session).Win();
                Assert.Equal(UserWarFieldSessionDataEntry.FinishStatusType.Finalizing, session.FinishStatus);

                new GameObject("WarFieldResult").AddComponent<WarFieldResultRoot>();
                ModelJobTests.Until(() => Application.loadedLevelName == "City", 3000);
                Assert.Equal("City", Application.loadedLevelName);
                Assert.Empty(sessions.Entries<UserWarFieldSessionDataEntry>());
            }
        }

        [Fact]
        public void EachCapturableEnemyLeftUncapturedCountsItsOwnFailure()
        {
            ModelJobTests.NewPlayerOnServer();
            using (new Login())
            {
                // War field 7's one unit holds two capturable enemies; the result has no capture loot.
                var history = new UserEnemyCaptureHistoryData(new ArrayList());
                using (new ModelJobTests.Heap(history,
                    new WarFieldEnemyUnitMaster(new ArrayList { ModelJobTests.Row("id", 1, "war_field_id", 7, "enemy_map", ModelJobTests.Row("1", ModelJobTests.Row("id", 11, "lv", 1), "2", ModelJobTests.Row("id", 12, "lv", 1))) }),
                    new WarFieldEnemyMaster(new ArrayList { ModelJobTests.Row("id", 11, "character_id", 10200022, "capture_rate", 10), ModelJobTests.Row("id", 12, "character_id", 10200023, "capture_rate", 10) })))
                {
                    new LootModelList(new List<ILootModel>(), null, null, null).SendHadoopLog(1, 1, 7, "", false);
                    Assert.Equal(1u, history.FindByWarFieldEnemyID(11).CaptureFailCount);
                    Assert.Equal(1u, history.FindByWarFieldEnemyID(12).CaptureFailCount);
                }
            }
        }

        [Fact]
        public void WinningOneOfTheFirstScenariosTwoWarFieldsUnlocksTheEventAndReinforcementScenarios()
        {
            ModelJobTests.NewPlayerOnServer();
            using (new Login())
            {
                ModelJobTests.OneCharacterInDeck(1);
                var locks = new ScenarioTypeLockChecker();
                Assert.True(locks.CheckIfEventScenarioLocked());
                Assert.True(locks.CheckIfReinforcementScenarioLocked());

                // Scenario 1001's first war field is chosen, won and its result taken: half of the scenario is cleared.
                Choose(0, 1, 1001);
                IWarField warField = Start();
                Assert.Equal(100101u, warField.ID);
                TakeTheEnemysHome(warField);
                new WarFieldResultModelBuilder().BuildBySession(TeldaRel.Transaction.Dao.GetInstance<UserWarFieldSessionData>().GetFirstEntry<UserWarFieldSessionDataEntry>()).Win();
                Assert.False(locks.CheckIfEventScenarioLocked());
                Assert.False(locks.CheckIfReinforcementScenarioLocked());
            }
        }

        [Fact]
        public void TheReinforcementScenarioListsItsWarFieldForStaminaAndForATicket()
        {
            ModelJobTests.NewPlayerOnServer();
            using (new Login())
            {
                ModelJobTests.OneCharacterInDeck(1);
                InventoryModel.WarFieldTicket().Increase(1);
                // The reinforcement scenario's list for each of its two tabs, as its facade (LimitedScenarioSelectionFacade)
                // builds it: the scenarios of its type, those in their time window listed.
                foreach (var resource in new[] { WarFieldEntranceResource.Stamina, WarFieldEntranceResource.WarFieldTicket })
                {
                    var scenarios = new ScenarioListModelBuilder(new ScenarioModelBuilder()).BuildByScenarioTypeNameAndWarFieldEntranceResource(ScenarioTypeName.ReinforcementScenario, resource);
                    ScenarioModel scenario = Assert.Single(scenarios.ScenarioModels);
                    Assert.True(scenario.HasTimeLimitation() && scenario.IsInTimeLimitation(DateUtil.UnixTimeAsSecs()));
                    WarFieldModel warField = Assert.Single(scenario.WarFieldListModel.WarFieldModels);
                    Assert.Equal(230401u, warField.ID);
                    Assert.Equal(resource == WarFieldEntranceResource.WarFieldTicket ? 1u : 0u, warField.WarFieldTicketNum);

                    UserModel user = ModelFacade.Get<UserModel>();
                    var gateKeeper = new WarFieldGateKeeperModel(user, new UserDeckModelBuilder().BuildNormal()[user.CurrentDeckID], warField, scenario, null, new CharacterFacade(), 0, InventoryModel.WarFieldTicket());
                    Assert.Equal(new[] { WarFieldGateKeeperModel.Status.Success }, gateKeeper.CheckIfEnterable(true));
                }
            }
        }

        [Fact]
        public void AWarFieldsUnitFightsTheEnemyUnitOfItsFortAndTheWarFieldTakesTheResult()
        {
            ModelJobTests.NewPlayerOnServer();
            using (new Login())
            {
                // The chosen deck holds one character with 10000 exp.
                ModelJobTests.OneCharacterInDeck(2, "character_exp", 10000, "luck", 1);
                Choose(0, 2);
                IWarField warField = Start();
                IUnit user = warField.GetPlayerBySide(1).Deck.Units[0], enemy = warField.GetPlayerBySide(2).Deck.Units[0];
                Assert.Equal(2301013u, enemy.CurrentArea.ID);
                Fight(warField, user, enemy);
                Assert.False(enemy.IsAlive());
                Assert.True(user.IsAlive());
            }
        }

        // The user's unit attacks an enemy unit: the battle command fights it at once (the user skips battles) and the war field takes the result.
        private static void Fight(IWarField warField, IUnit user, IUnit enemy)
        {
            // The war field's controller with the two units' controllers, shown on the field (the scene's content).
            var controller = Scene().AddComponent<WarFieldController>();
            typeof(WarFieldController).GetProperty("WarField").SetValue(controller, warField);
            var shown = new Dictionary<IUnit, UnitController>();
            foreach (IUnit unit in new[] { user, enemy })
            {
                var appearance = new GameObject("Unit").AddComponent<UnitAppearanceController>();
                typeof(UnitAppearanceController).GetProperty("HasAppeared").SetValue(appearance, true);
                shown[unit] = appearance.gameObject.AddComponent<UnitController>();
                SetFields(shown[unit], "appearanceController", appearance);
            }
            SetFields(controller, "unitControllerMap", shown);
            warField.GetPlayerBySide(1).SkipBattleEnabled = true;
            warField.SetUnitsInBattle(user, enemy);
            warField.CurrentBattle.FirstAttackUnit = user;
            var command = new GameObject("BattleCommand").AddComponent<BattleCommand>();
            command.Initialize(controller, (ModelBase)warField);
            controller.StartCoroutine(command.Process());
            ModelJobTests.Until(() => !command.IsProcessing && warField.CurrentBattle == null);
        }

        [Fact]
        public void AWarFieldEnteredReservesItsEnemysLootAndTheWonBattleGivesIt()
        {
            ModelJobTests.NewPlayerOnServer();
            using (new Login())
            {
                ModelJobTests.OneCharacterInDeck(2, "character_exp", 10000, "luck", 1);
                Choose(0, 2);
                // Entering draws the lot: the fort's unit (enemy 2301, always dropping) holds loot 1, a limit break stone.
                var reserved = Assert.Single(TeldaRel.Transaction.Dao.GetInstance<UserLootData>().Entries<UserLootDataEntry>());
                Assert.Equal(2301011u, reserved.WarFieldEnemyUnitID);
                Assert.Equal(1u, reserved.LootID);

                // The fort's unit is beaten and drops it; the war field won, its result gives it.
                IWarField warField = Start();
                Fight(warField, warField.GetPlayerBySide(1).Deck.Units[0], warField.GetPlayerBySide(2).Deck.Units[0]);
                Assert.True(reserved.Dropped);
                TakeTheEnemysHome(warField);
                new WarFieldResultModelBuilder().BuildBySession(TeldaRel.Transaction.Dao.GetInstance<UserWarFieldSessionData>().GetFirstEntry<UserWarFieldSessionDataEntry>()).Win();
                Assert.Equal(1u, InventoryModel.Count(InventoryItemType.LimitBreakMaterial, 1));
            }
        }

        [Fact]
        public void AWarFieldSkillOpenAtTheUsersRankGivesAUnitAMoveMoreOnce()
        {
            ModelJobTests.NewPlayerOnServer();
            using (new Login())
            {
                ModelJobTests.OneCharacterInDeck(2);
                Choose(0, 2);
                IWarField warField = Start();
                for (int i = 0; i < 10 && !warField.IsMainOfUnitAction; i++) PlayerLoop.Step();
                // A new player, rank 1, holds the war field's two skills: the first open, the second (rank 2) locked, with no use.
                IPlayer user = warField.GetPlayerBySide(1);
                ISkill march = user.Skills[0], aid = user.Skills[1];
                Assert.True(aid.IsLocked);
                Assert.Null(user.PrepareSkill(aid, failed => { }));

                // The first is used on the user's unit: one move and one action more, and no use left.
                IUnit unit = user.Deck.Units[0];
                uint moves = unit.MaxMoveCount, actions = user.ActionCountPerTurn;
                var effect = user.PrepareSkill(march, failed => Assert.Fail("the open skill can't be used"));
                Assert.True(effect.SelectTargetUnit(unit) && user.SelectSkill(effect) && user.InvokeSkill());
                ModelJobTests.Until(() => user.CurrentSkillEffect == null);
                Assert.Equal(moves + 1, unit.MaxMoveCount);
                Assert.Equal(actions + 1, user.ActionCountPerTurn);
                Assert.Equal(0u, march.RemainingCapacity);
            }
        }

        [Fact]
        public void AMoveMoreSkillOnAUnitWithNoButtonGoesOnWithoutWaitingForItsSwitch()
        {
            ModelJobTests.NewPlayerOnServer();
            using (new Login())
            {
                ModelJobTests.OneCharacterInDeck(2);
                Choose(0, 2);
                IWarField warField = Start();
                for (int i = 0; i < 10 && !warField.IsMainOfUnitAction; i++) PlayerLoop.Step();
                IPlayer user = warField.GetPlayerBySide(1);
                IUnit unit = user.Deck.Units[0];
                // The skill goes to the unit when it is not the acting one (its action has ended).
                user.Deck.FinishEndingOfUnitAction().MoveNext();
                var effect = (AddUnitExtraMoveCountEffect)user.PrepareSkill(user.Skills[0], failed => { });
                Assert.True(effect.SelectTargetUnit(unit));

                // The war field's controller with the unit shown, and a UI root whose unit buttons are off (as in a chain): no button for the unit.
                var controller = Scene().AddComponent<WarFieldController>();
                typeof(WarFieldController).GetProperty("WarField").SetValue(controller, warField);
                typeof(WarFieldController).GetProperty("UIRootController").SetValue(controller, new GameObject("UI Root").AddComponent<UIRootController>());
                var shown = new GameObject("Unit").AddComponent<UnitController>();
                SetFields(shown, "statusIconGameObject", new GameObject("StatusIcon"));
                SetFields(controller, "unitControllerMap", new Dictionary<IUnit, UnitController> { { unit, shown } });
                controller.gameObject.AddComponent<AddUnitExtraMoveCountEffectController>().Initialize(controller, effect);
                // The effect's prefab (scene content) with its root particle.
                new GameObject("fx").AddComponent<ParticleSystem>().transform.parent = Resources.Load<GameObject>("Prefabs/WarField/Effects/fx_ui_plot_quick_move01").transform;

                IEnumerator before = effect.OnBeforeAddExtraMoveCountRoutineBuilder();
                int frames = 0;
                while (frames < 10 && before.MoveNext()) frames++;
                Assert.True(frames < 10);
            }
        }

        [Fact]
        public void AChallengeChainEnteredIsPlayedToItsEndAndFinishedWritesItsHighScore()
        {
            ModelJobTests.NewPlayerOnServer();
            using (new Login())
            {
                // The challenge deck holds one character.
                ModelJobTests.OneCharacterInDeck(DeckConst.ChallengeWarFieldDeckId);

                // Entering challenge war field 2301 as its confirmation does.
                var master = TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldMaster>().GetEntry<ChallengeWarFieldMasterEntry>(2301);
                var confirmation = new GameObject("Confirmation");
                confirmation.SetActive(false);
                var controller = confirmation.AddComponent<ChallengeWarFieldEnterConfirmationController>();
                SetFields(controller, "challengeWarFieldMaster", master, "themeModel", new ChallengeWarFieldThemeModel(master),
                    "helpItemSet", new HashSet<ChallengeWarFieldHelpItemMasterEntry>());
                typeof(ChallengeWarFieldEnterConfirmationController).GetMethod("InitWarField", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, null);
                var chain = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainData>().GetFirstEntry<UserWarFieldChainDataEntry>();
                Assert.Equal(230301u, chain.WarFieldID);

                // Its war field is played (saved, not left at once) and won: the chain has one level, so it ends.
                bool saves;
                Landetix.GameComponent.Common.Scenes? leavesFor;
                var scene = Scene();
                IWarField warField = scene.AddComponent<ChainInitializer>().Build(out saves, out leavesFor);
                Assert.True(saves);
                Assert.Null(leavesFor);
                warField.Run();
                TakeTheEnemysHome(warField);
                var session = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldSessionData>().GetFirstEntry<UserWarFieldSessionDataEntry>();
                Landetix.GameComponent.Common.Scenes? next = null;
                scene.GetComponent<WarFieldChain>().FinalizeWarField(warField, session, (finalize, target, prefab) => next = target);
                ModelJobTests.Until(() => next != null);
                Assert.Equal(Landetix.GameComponent.Common.Scenes.ChallengeWarField, next);
                Assert.Equal(UserWarFieldChainDataEntry.StatusType.FINISHED, chain.Status);
                Assert.Equal(UserWarFieldChainDataEntry.ResultType.WIN, chain.Result);

                // The finished chain's result writes its score as the high score and clears the chain.
                uint score = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainScoreData>().GetFirstEntry<UserWarFieldChainScoreDataEntry>().Score;
                Assert.True(score > 0);
                new GameObject("Result").AddComponent<WarFieldChainFinalizer>().Execute(true, true);
                var ranking = new ChallengeWarFieldSakashoRankingMapper(master);
                Assert.Equal(score, (uint)new UserChallengeWarFieldRankingScore(ranking.RankingKey, ranking.Mode, ranking.OpenedAt).GetDouble());
                Assert.Null(TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainData>().GetFirstEntry<UserWarFieldChainDataEntry>());
            }
        }
    }
}
