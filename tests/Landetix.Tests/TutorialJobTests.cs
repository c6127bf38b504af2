using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.Inventory;
using Landetix.Model.Tutorial;
using Landetix.Model.UserSetting;
using Landetix.PushStrategy;
using TeldaRel;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;
using static Landetix.Dao.MasterData.TutorialProcess;

namespace Landetix.Tests
{
    // A new player's first minutes with the shipped master rows: the title sends them to the opening movie, whose
    // first battle builds from the shipped characters; once that battle's tutorial is done the title sends them
    // to the city.
    [Collection("Engine loop")]
    public class TutorialJobTests
    {
        // A new player on the game server stand-in, with its player data and every shipped master in the heap as the
        // login's jobs put them there; the heap is given back as it was.
        internal static ModelJobTests.Heap NewPlayer()
        {
            ModelJobTests.NewPlayerOnServer();
            string[] names = TransactionSetting.PlayerClassFullNames.Concat(TransactionSetting.GetMasterClassFullNames()).ToArray();
            var before = names.ToDictionary(n => n, n => HeapManager.Get(n));
            IJob player = HeapManager.CreateLoadPlayerDataJob(TransactionSetting.PlayerClassFullNames, "LoadPlayerDao", e => Assert.Fail(e.ToString()));
            IJob masters = HeapManager.CreateGetAndMergeMastersJob(TransactionSetting.GetMasterClassFullNames(), "GetMasterDao");
            JobManager.Run(player);
            JobManager.Run(masters);
            ModelJobTests.Until(() => player.IsDone && masters.IsDone, 20000);
            Assert.True(player.IsSuccess && masters.IsSuccess);
            var loaded = names.Select(n => HeapManager.Get(n)).OfType<TeldaRel.Transaction.Dao>().ToArray();
            foreach (var held in before)
                if (held.Value == null) HeapManager.Remove(held.Key); else HeapManager.Add(held.Key, held.Value);
            return new ModelJobTests.Heap(loaded);
        }

        [Fact]
        public void AFreshPlayerGoesFromTheTitleToTheOpeningMovieAndAfterTheFirstBattleToTheCity()
        {
            // The balances the login takes from the server, which each tutorial step's progress log reads.
            var balances = new UserVirtualCurrency(new ArrayList(new[] { 100, 101, 103, 105 }.Select(id => ModelJobTests.Row("id", id, "total", 0)).ToArray()));
            try
            {
                using (NewPlayer())
                using (new ModelJobTests.Heap(balances))
                {
                    var director = Singleton<TutorialDirector>.Instance;
                    Assert.Equal(Scenes.OpeningMovie, director.GetNextSceneForTitleScene());

                    // The opening movie prepares the first battle's tutorial; the battle sends its triggers and waits
                    // for each pass to call back.
                    director.PrepareFirstTime(TutorialID.FirstBattle);
                    foreach (var trigger in new[] { TutorialFlowTrigger.OnStartBattleSkill, TutorialFlowTrigger.OnEndBattleSkill, TutorialFlowTrigger.FinishTutorialBattle })
                    {
                        bool passed = false;
                        BattleTutorialUtil.TryProgress(trigger, () => passed = true);
                        for (int frame = 0; frame < 20 && !passed; frame++) PlayerLoop.Step();
                        Assert.True(passed);
                    }
                    for (int frame = 0; frame < 20; frame++) PlayerLoop.Step();

                    Assert.True(director.IsCleared(TutorialID.FirstBattle));
                    Assert.Equal(Scenes.City, director.GetNextSceneForTitleScene());
                }
            }
            finally
            {
                InventoryModel.Initialize();
                PlayerLoop.Reset();
            }
        }

        [Fact]
        public void TheFirstBattleBuildsFromTheShippedCharactersAndIsFoughtToItsResult()
        {
            using (NewPlayer())
            {
                FirstBattleModel firstBattle = new FirstBattleBuilder().BuildDefault();
                BattleInitParam param = BattleInitParam.BuildForFirstTutorialBattle("TutorialJobTests.BattleInitParam", firstBattle.UserTutorialCharaParam, firstBattle.EnemyTutorialCharaParam);

                Assert.Equal(new[] { 80000001, 80000002, 80000003 }, param.PlayerA.GetUnit().GetCharas().Select(c => c.GetCharaId()));
                Assert.Equal(new[] { 80000004, 80000005, 80000006 }, param.PlayerB.GetUnit().GetCharas().Select(c => c.GetCharaId()));
                // The leader starts with its skill gauge nearly full (0.99), so its first command can be the skill.
                Assert.Equal(99, param.PlayerA.GetUnit().GetCharas()[0].GetCurrentSkillGauge());

                // Fought by the auto battle, the first battle is won; against the enemies at their top level it is lost.
                var battle = new SummarizedAutoBattle(param);
                battle.Execute();
                Assert.Equal((uint)Side.A.GetIndex(), battle.Result.GetWonSide());
                var strongerEnemies = firstBattle.EnemyTutorialCharaParam.Select(c => new TutorialCharaParam(c.characterID, 30, 0)).ToList();
                battle = new SummarizedAutoBattle(BattleInitParam.BuildForFirstTutorialBattle("TutorialJobTests.BattleInitParam", firstBattle.UserTutorialCharaParam, strongerEnemies));
                battle.Execute();
                Assert.Equal((uint)Side.B.GetIndex(), battle.Result.GetWonSide());
                Assert.All(battle.Result.AttackingUnitCharacters, c => Assert.Equal(0u, c.CurrentLife));
            }
            PlayerLoop.Reset();
        }

        [Fact]
        public void ANewPlayersStaminaNotificationIsScheduledWhenTheGameGoesToTheBackground()
        {
            var java = new List<string>();
            using (NewPlayer())
            {
                // Stamina spent just now, so its full recovery lies ahead; the settings are those a new player is given.
                var user = new UserModel();
                user.ReduceStamina(15);
                UserSetting.GetOrCreateUserSettingDaoEntry();
                Singleton<LocalNotificationManager>.Instance.AddOrReplaceStrategy(new StaminaLocalNotificationStrategy(user));
                Application.RegisterLogCallback((text, trace, type) => { if (text.StartsWith("[Java]")) java.Add(text); });
                try
                {
                    PlayerLoop.Pause(true);
                }
                finally
                {
                    Application.RegisterLogCallback(null);
                }
            }
            PlayerLoop.Reset();

            Assert.Contains(java, call => call.StartsWith("[Java] com.bridafen.localnotificationmanager.LNManager.ScheduleLocalNotification(")
                && call.Contains("Your stamina is full again.") && call.EndsWith(", 4)"));
        }
    }
}
