using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Landetix.Dao.MutableDao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using Landetix.Model.WarField.Loot;
using TeldaRel;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The battle scene's content that the phases reach (a scene of the engine stand-in: each field a blank placeholder).
    public class BattlePhaseJobTestsRoot : MonoBehaviour
    {
        [SerializeField] private BattleGameInfo gameInfo;
        [SerializeField] private BattleEventHandler eventHandler;
        [SerializeField] private BattleCutScene cutScene;
        [SerializeField] private BattleHUD hud;
        [SerializeField] private BattleEffect effect;
    }

    // The next wave's progress marker on the HUD (a scene of the engine stand-in: its label a blank placeholder).
    public class BattleProgressMarkerTestsRoot : MonoBehaviour
    {
        [SerializeField] public BattleProgressNpc3Element marker;
    }

    // The battle's main jobs: the auto battle of a skipped battle, the NPC war field's skipped battle and its end when the last save fails, a battle's end of turn through its phases, a skill's sound banks loaded.
    [Collection("Engine loop")]
    public class BattlePhaseJobTests
    {
        private static ArrayList One(params object[] pairs)
        {
            return new ArrayList { ModelJobTests.Row(pairs) };
        }

        // A unit of one shipped character (10200022 unless named) at level 1, with the given life (and as much at most) and AI, its skill gauge empty.
        private static BattleInitParam.UnitData Unit(uint side, uint life, uint battleAIID, uint characterID = 10200022)
        {
            CharacterModel c = new CharacterBuilder().BuildByCharacterMaster(BattleCharaBuilder.GetCharaMaster(characterID));
            var chara = new CharacterData(1, c.CharacterID, c.Name, c.AttributeID, c.Rarity, 1, c.EnhancementLevelMax, -1, -1, c.BelongingTo, c.JobID,
                life, life, life, c.GetAtkOfLevel(1), c.GetDefenseOfLevel(1), c.GetWisdomOfLevel(1), battleAIID,
                0, c.BattleSkillGaugeMax, new List<CharacterReservedLoot>(), c.TraitModel, c.ResistanceModel, 0, c.CharacterTypeID, -1, null);
            return new BattleInitParam.UnitData(side, 1, new List<CharacterData> { chara }, 1, null, side == 2);
        }

        [Fact]
        public void TheAutoBattleOfASkippedBattleFightsWaveAfterWaveUntilOneSideIsBeatenAndKeepsTheResult()
        {
            using (TutorialJobTests.NewPlayer())
            {
                // As the NPC war field's battle: the user's unit against three enemy units, one after another, with the shipped enemy AI.
                var waves = new List<BattleInitParam.ThreeContinuousBattleUnit>();
                for (uint index = 1; index <= 3; index++) waves.Add(new BattleInitParam.ThreeContinuousBattleUnit(index, Unit(2, 20, 100001)));
                var autoBattle = new SummarizedAutoBattle(BattleInitParam.BuildForThreeContinuousBattle("NPCWarField.BattleInitParam", Unit(1, 2000, 0), waves, new BattleInitParam.BGParam(1, 1, 1), 7, null, null));
                autoBattle.Execute();

                // The user's character beats the three units one after another and is still alive.
                Assert.Equal((uint)Side.A.GetIndex(), autoBattle.Result.GetWonSide());
                Assert.Equal(3, autoBattle.Result.defendingUnitIndex);
                Assert.True(autoBattle.Result.AttackingUnitCharacters[0].CurrentLife > 0);
                Assert.Equal(0u, autoBattle.Result.DefendingUnitCharacters[0].CurrentLife);
            }
        }

        // The player's NPC war field 230201 (event 2301): the user's unit 1 of deck 1 holds character 10200022 with 10000 exp, and the user skips battles.
        // The session's battle has begun, with a helper of character 10200022. The balances are those the login takes from the server.
        private static ModelJobTests.Heap NpcWarField()
        {
            var session = new UserNPCWarFieldSessionData(One("id", 1, "war_field_id", 230201, "battle_deck_id", 1, "expired_at", long.MaxValue));
            var begun = session.Entries<UserNPCWarFieldSessionDataEntry>()[0];
            begun.BattleStatus = UserNPCWarFieldSessionDataEntry.BattleStatusType.BATTLE;
            begun.HelperInfoMap = new Dictionary<string, object> { { "OwnerPlayerID", 2 }, { "IsOwnerFriend", false }, { "OwnerName", "B" }, { "Rank", 1 }, { "LastPlayTime", 0 },
                { "CharacterID", 10200022 }, { "CharacterExp", 0 }, { "CharacterLuck", 1 }, { "CurrentLife", 100 }, { "CurrentSkillGauge", 0 } };
            return new ModelJobTests.Heap(session, new UserNPCWarFieldData(One("id", 1, "scenario_id", 2302, "war_field_id", 230201, "is_skip_battle", true)),
                new UserDeckCharacterData(One("id", 1, "deck_id", 1, "unit_id", 1, "slot_id", 1, "user_character_id", 1)), new UserCharacterData(One("id", 1, "character_id", 10200022, "character_exp", 10000, "luck", 1)),
                new UserVirtualCurrency(new ArrayList(new[] { 100, 101, 103, 105 }.Select(id => ModelJobTests.Row("id", id, "total", 0)).ToArray())));
        }

        [Fact]
        public void TheNpcWarFieldsSkippedBattleIsFoughtAtOnceAndTheWarFieldTakesItsResultBackWithItsRewards()
        {
            using (TutorialJobTests.NewPlayer())
            using (NpcWarField())
            {
                HeapManager.Remove("EventSchedule");
                ModelFacade.Get<UserModel>().ResetData();
                Landetix.Model.Inventory.InventoryModel.Initialize();
                int money = ModelFacade.Get<UserModel>().Money;
                // The war field as its scene builds it, kept over the scene's reload to stand for the one built again there.
                var root = new GameObject("NPCWarField");
                Object.DontDestroyOnLoad(root);
                var warField = (WarField)new WarFieldFactory().CreateWarField(root, new GameObject("Stage"), 230201, new UserModel(), new List<ILootModel>());
                // Its controller, given the war field and the UI root's parts that the battle hides, registers the war field's commands.
                var controller = root.AddComponent<WarFieldController>();
                var ui = new GameObject("UI Root").AddComponent<UIRootController>();
                foreach (var part in new[] { "unitStatusRoot", "areaTypeIconRoot" }) typeof(UIRootController).GetField(part, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ui, new GameObject(part));
                typeof(UIRootController).GetField("dimmerWidget", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ui, new GameObject("DimmerRoot").AddComponent<UIWidget>());
                typeof(WarFieldController).GetProperty("WarField").SetValue(controller, warField);
                typeof(WarFieldController).GetProperty("UIRootController").SetValue(controller, ui);
                typeof(WarFieldController).GetMethod("InitializeCommand", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, null);

                // The user's unit acts, goes on to the fort holding the enemy's three units and meets the first there (the area controllers set the start and end areas); the battle dialog's choice.
                IPlayer user = warField.GetPlayerBySide(1);
                foreach (var routine in new[] { user.ProcessBeginningOfTurn(), warField.GetPlayerBySide(2).ProcessBeginningOfTurn(), user.ProcessBeginningOfUnitAction() })
                    while (routine.MoveNext()) { }
                warField.StartArea = user.Deck.Units[0].CurrentArea;
                warField.EndArea = warField.NPCAreas.GetAreaByID(2302013);
                Assert.True(user.Deck.Units[0].ForceMoveTo(warField.EndArea));
                warField.SetUnitsInBattle(user.Deck.Units[0], warField.GetPlayerBySide(2).Deck.Units[0]);
                warField.SetCurrentBattleDeck(new Landetix.Model.Deck.UserDeckModelBuilder().BuildByID(1));
                warField.SetEnemyUnitIdMap(new Dictionary<int, uint> { { 0, 1 } });
                warField.ExecuteBattle(3);
                for (int i = 0; i < 50 && Application.loadedLevelName != "NpcWarField"; i++) PlayerLoop.Step();

                // The battle is fought at once: the user's side beats the fort's three units, and the war field's scene is loaded again.
                var result = (BattleResult)HeapManager.Get("NPCWarField.BattleResult");
                Assert.Equal(1u, result.GetWonSide());
                Assert.Equal(3, result.defendingUnitIndex);
                Assert.NotNull(HeapManager.Get("NPCWarField.ForReplay.BattleInitParam"));
                Assert.Equal("NpcWarField", Application.loadedLevelName);

                // The war field, back, finishes the battle with the result: the battle won, counted, the area cleared, the result taken.
                warField.FinishBattle(result);
                for (int i = 0; i < 30 && HeapManager.Get("NPCWarField.BattleResult") != null; i++) PlayerLoop.Step();
                Assert.Null(HeapManager.Get("NPCWarField.BattleResult"));
                Assert.Equal(1u, warField.CurrentBattle.WonSide);
                Assert.Equal(1u, warField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.TotalBattleCount);
                Assert.Equal(1u, warField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.TotalClearArea);
                var session = new Landetix.Model.NPCWarField.UserNPCWarFieldSessionModelBuilder().Build();
                Assert.Equal(UserNPCWarFieldSessionDataEntry.BattleStatusType.BattleResult, session.BattleStatus);

                // The fort's reward (100 money) and, the war field won, its rewards: an evolution stone the first time, 100 money each time.
                Assert.Equal(money + 200, ModelFacade.Get<UserModel>().Money);
                Assert.Equal(1u, Landetix.Model.Inventory.InventoryModel.Count(Landetix.Model.Inventory.InventoryItemType.EvolutionMaterial, 1));
                // The result screen's model: the area's reward, range 1's rewards, and range 2 (war field 230202) next.
                var win = new Landetix.GameComponent.NPCWarField.BattleResult.NPCBattleResultWinModelBuilder().BuildBySession(session.SessionData);
                var areaReward = Assert.Single(win.AreaClearRewardsModel);
                Assert.Equal((Landetix.Model.Inventory.InventoryItemType.Money, 100u), (areaReward.ItemType, areaReward.Amount));
                Assert.Equal(2, win.RangeClearRewardsModel.Count);
                Assert.Equal((uint)2, (uint)win.NextRoundInfo.Range);

                // The war field's flow ends with its object; the saves under way are waited for.
                Object.Destroy(root);
                ITransactionRequest saved = HeapManager.UpdateDirtyDao(false);
                for (int i = 0; i < 50 && !saved.IsDone; i++) PlayerLoop.Step();
                Assert.True(saved.IsSuccess);
                // A fresh login reads the rewards back.
                ModelJobTests.LoadPlayerDataAgain(20000);
                Assert.Equal(money + 200, new UserModel().Money);
                Assert.Equal(1u, Landetix.Model.Inventory.InventoryModel.Count(Landetix.Model.Inventory.InventoryItemType.EvolutionMaterial, 1));
                PlayerLoop.Reset();
                foreach (string key in new[] { "NPCWarField.BattleInitParam", "NPCWarField.ForReplay.BattleInitParam", "EventSchedule" }) HeapManager.Remove(key);
            }
        }

        // The war field's end when its last save gets no answer in time and is not tried again: the finalize command still ends.
        [Fact]
        public void TheNpcWarFieldsFinalizeCommandEndsWhenItsSaveFails()
        {
            using (TutorialJobTests.NewPlayer())
            using (NpcWarField())
            {
                HeapManager.Remove("EventSchedule");
                ModelFacade.Get<UserModel>().ResetData();
                var warField = KeptChangesJobTests.NpcWarFieldScene();
                var controller = warField.gameObject.AddComponent<WarFieldController>();
                warField.gameObject.AddComponent<BackgroundCharacterTalkController>();
                typeof(WarFieldController).GetProperty("WarField").SetValue(controller, warField);
                var command = warField.gameObject.AddComponent<Landetix.GameComponent.NPCWarField.Command.FinalizedCommand>();
                command.Initialize(controller, null);
                // The server's answers are held back (the SDK's object off) past a timeout of nothing.
                var sdk = Object.FindObjectOfType<SakashoManager>();
                sdk.enabled = false;
                TransactionSetting.Timeout = 0f;
                try
                {
                    controller.StartCoroutine(command.Process());
                    for (int i = 0; i < 60 && command.IsProcessing; i++) PlayerLoop.Step();
                    Assert.False(command.IsProcessing);
                }
                finally
                {
                    TransactionSetting.Timeout = 30f;
                    sdk.enabled = true;
                    Object.Destroy(warField.gameObject);
                    PlayerLoop.Reset();
                    HeapManager.Remove("EventSchedule");
                }
            }
        }

        // The enemy's turn begins on that war field and its acting unit is put off to the end of this turn's order: the deck's own order stays.
        [Fact]
        public void PuttingOffTheActingUnitKeepsTheDecksOwnOrder()
        {
            using (TutorialJobTests.NewPlayer())
            using (NpcWarField())
            {
                HeapManager.Remove("EventSchedule");
                ModelFacade.Get<UserModel>().ResetData();
                Landetix.Model.Inventory.InventoryModel.Initialize();
                var warField = KeptChangesJobTests.NpcWarFieldScene();
                IDeck enemy = warField.GetPlayerBySide(2).Deck;
                var order = enemy.Units.Select(unit => unit.UnitID).ToList();
                Assert.True(order.Count > 1);

                var begin = enemy.ProcessBeginningOfTurn();
                while (begin.MoveNext()) { }
                enemy.PostponeCurrentUnit();

                Assert.Equal(order, enemy.Units.Select(unit => unit.UnitID));
                Object.Destroy(warField.gameObject);
                PlayerLoop.Reset();
                HeapManager.Remove("EventSchedule");
            }
        }

        [Fact]
        public void TheNpcWarFieldsAreasStandWhereTheirRouteNodesPlaceThemOnTheStage()
        {
            using (TutorialJobTests.NewPlayer())
            using (NpcWarField())
            {
                var warField = KeptChangesJobTests.NpcWarFieldScene();
                // Nodes (1, 1), (1, 3) and (2, 3): two steps above the top line of 0.90, on it, and one step below, a step 0.044 of the stage.
                Assert.Equal(new[] { 0.989f, 0.9f, 0.856f }, new uint[] { 2302011, 2302012, 2302013 }.Select(id => (float)System.Math.Round(warField.NPCAreas.GetAreaByID(id).Position.y, 3)));
                PlayerLoop.Reset();
            }
        }

        // The battle scene (its content as blank placeholders) with its state machine and the phases on its root object,
        // and one turn of the battle fought.
        private static BattleSceneStateMachine BattleSceneAfterOneTurn(BattleInitParam param, bool swipeUp = false)
        {
            Application.LoadLevel("BattlePhaseJobTests");
            PlayerLoop.Step();
            var scene = Object.FindObjectOfType<BattlePhaseJobTestsRoot>().gameObject;
            BattleGameInfo.Instance.Init(param);
            var machine = scene.AddComponent<BattleSceneStateMachine>();
            foreach (var phase in new[] { typeof(BattlePhaseInit), typeof(BattlePhaseOpening), typeof(BattlePhasePreDeployUnit), typeof(BattlePhaseCheckHelper),
                typeof(BattlePhaseDeployUnit), typeof(BattlePhaseFight), typeof(BattlePhasePostFight), typeof(BattlePhaseTrait), typeof(BattlePhaseCheckNextUnit),
                typeof(BattlePhaseShowResult), typeof(BattlePhaseShowResultCutscene), typeof(BattlePhaseFinish) })
                scene.AddComponent(phase);
            machine.Initialize();
            Assert.Equal("init", machine.CurrentState.StateName);
            OneTurn(swipeUp);
            return machine;
        }

        // One turn as the phases fight it: the enemy's and the user's orders, the fight, the end of the turn. A swipe up on the user's
        // character asks for its skill, which the selector grants only when the character is able to use it (else a plain attack).
        private static void OneTurn(bool swipeUp)
        {
            IBattleOperator battle = BattleGameInfo.Instance.battle.Operator;
            battle.InitializeOneTurn();
            battle.UpdateSelectEnemyCharaOrder();
            IBattleChara chara = BattleGameInfo.Instance.battle.GetUnitIF(Side.A).GetCharasIF()[0];
            battle.SpecifyUserCharaSelect(Side.A, new List<BattleUserPlayer.CharaSelect> { new BattleUserPlayer.CharaSelect(chara, swipeUp && chara.IsAbleSkill(), 0) });
            battle.ProcessOneTurn();
            battle.FinalizeOneTurn();
        }

        [Fact]
        public void AfterTheTurnThatBeatsTheEnemyTheBattleGoesOnToItsResultAndFinishesWithItInTheHeap()
        {
            PlayerLoop.Reset();
            using (TutorialJobTests.NewPlayer())
            {
                var param = BattleInitParam.Build("NPCWarField.BattleInitParam", Unit(1, 100, 0), Unit(2, 1, 100001), 1, new BattleInitParam.BGParam(1, 1, 1), 7);
                param.ResultKey = "BattlePhaseJobTests.BattleResult";
                // A scene with no root of its own, so nothing but the test takes the result.
                param.TransSceneOnBattleFinished = Scenes.OpeningMovie;
                var machine = BattleSceneAfterOneTurn(param);

                // Post-fight hands over to the end of the turn.
                machine.Goto("phase_trait");
                var visited = new List<string>();
                for (int i = 0; i < 200 && machine.CurrentState.StateName != "finish"; i++)
                {
                    PlayerLoop.Step();
                    if (visited.Count == 0 || visited[visited.Count - 1] != machine.CurrentState.StateName) visited.Add(machine.CurrentState.StateName);
                }

                Assert.Equal(new[] { "result", "finish" }, visited);
                var result = (BattleResult)HeapManager.Get(param.ResultKey);
                Assert.Equal((uint)Side.A.GetIndex(), result.GetWonSide());
                HeapManager.Remove(param.ResultKey);
                // The finish phase leaves for the scene it was given, which takes the battle scene away.
                for (int i = 0; i < 20; i++) PlayerLoop.Step();
                Assert.Equal("OpeningMovie", Application.loadedLevelName);
            }
        }

        [Fact]
        public void AfterATurnThatBeatsTheFirstWaveTheNextWaveCheckBringsInTheSecond()
        {
            PlayerLoop.Reset();
            using (TutorialJobTests.NewPlayer())
            {
                var waves = new List<BattleInitParam.ThreeContinuousBattleUnit>();
                for (uint index = 1; index <= 3; index++) waves.Add(new BattleInitParam.ThreeContinuousBattleUnit(index, Unit(2, 1, 100001)));
                var machine = BattleSceneAfterOneTurn(BattleInitParam.BuildForThreeContinuousBattle("NPCWarField.BattleInitParam", Unit(1, 100000, 0), waves, new BattleInitParam.BGParam(1, 1, 1), 7, null, null));
                Assert.Equal(1, BattleGameInfo.Instance.battle.EnemyIndex);

                machine.Goto("phase_trait");
                for (int i = 0; i < 60 && machine.CurrentState.StateName != "next_unit"; i++) PlayerLoop.Step();
                for (int i = 0; i < 60 && BattleGameInfo.Instance.battle.EnemyIndex == 1; i++) PlayerLoop.Step();

                // No result yet: the next wave check switches to the second enemy unit.
                Assert.Equal("phase_trait", machine.PreviousState.StateName);
                Assert.Equal(2, BattleGameInfo.Instance.battle.EnemyIndex);
                Assert.True(BattleGameInfo.Instance.battle.GetUnitIF(Side.B).IsAlive());
                PlayerLoop.Reset();
            }
        }
    
        [Fact]
        public void OnceTheBattleHasFilledItsGaugeASwipeUpUsesTheSkillWhosePoisonTheEnemyTakesAtTheEndOfTheTurnAndIsNotCuredAtTheFirstCheck()
        {
            PlayerLoop.Reset();
            using (TutorialJobTests.NewPlayer())
            {
                // Character 10200026, whose skill adds poison, on a unit of 10000 life; the player swipes it up every turn, its gauge empty at first.
                BattleSceneAfterOneTurn(BattleInitParam.Build("NPCWarField.BattleInitParam", Unit(1, 100000, 0, 10200026), Unit(2, 10000, 100001), 1, new BattleInitParam.BGParam(1, 1, 1), 7), true);
                var user = BattleGameInfo.Instance.battle.GetUnitIF(Side.A).GetCharasIF()[0];
                var enemy = (BattleChara)BattleGameInfo.Instance.battle.GetUnitIF(Side.B).GetCharasIF()[0];

                // While the gauge is not full, the swipe is a plain attack: no poison. The battle fills the gauge (20 at each turn's end,
                // more for hits), so it is full after five turns at most, and the next swipe uses the skill.
                Assert.False(enemy.IsValidAbnormalState(AbnormalStateID.Poision));
                for (int turns = 1; !user.IsAbleSkill(); turns++)
                {
                    Assert.True(turns < 5);
                    OneTurn(true);
                    Assert.False(enemy.IsValidAbnormalState(AbnormalStateID.Poision));
                }
                OneTurn(true);
                Assert.True(enemy.IsValidAbnormalState(AbnormalStateID.Poision));
                Assert.Equal(1000, enemy.DamageOverTimeThisTurn.DamageAmount);

                // The next turn's start checks its cure by the state's row: none at the first check.
                BattleGameInfo.Instance.battle.Operator.InitializeOneTurn();
                Assert.True(enemy.IsValidAbnormalState(AbnormalStateID.Poision));
                PlayerLoop.Reset();
            }
        }

        [Fact]
        public void TheProgressMarkersNextNameFadesInWhenItComesWhileTheLastNameStillFadesOut()
        {
            PlayerLoop.Reset();
            Application.LoadLevel("BattleProgressMarkerTests");
            PlayerLoop.Step();
            var marker = Object.FindObjectOfType<BattleProgressMarkerTestsRoot>().marker;
            var label = marker.GetComponentInChildren<UILabel>();

            // As the next wave check moves the marker: the name fades out, and the next one comes before that fade has ended.
            marker.SetName("1", 0);
            marker.SetName(string.Empty, 0.12f);
            PlayerLoop.Step(0.05f);
            marker.SetName("2", 0.12f);
            for (int i = 0; i < 10; i++) PlayerLoop.Step(0.05f);

            Assert.Equal("2", label.text);
            Assert.Equal(1f, label.alpha);
            PlayerLoop.Reset();
        }

        [Fact]
        public void TheHudPanelShownWithATweenFadesOutWhenItIsHiddenWithOne()
        {
            PlayerLoop.Reset();
            // Hidden at once, as Initialize leaves it (whose auto mode UI needs the battle).
            var panel = DeckEditorJobTests.Blank<BattleHUDPanelBase>("Panel");
            panel.Hide(0f);
            panel.Show(0.2f);
            for (int i = 0; i < 10; i++) PlayerLoop.Step(0.05f);
            var widget = panel.GetComponentInChildren<BattleUIPanelFix>().GetComponent<UIWidget>();
            Assert.Equal(1f, widget.alpha);

            panel.Hide(0.2f);
            PlayerLoop.Step(0.05f);
            Assert.InRange(widget.alpha, 0.5f, 0.9f);
            for (int i = 0; i < 10; i++) PlayerLoop.Step(0.05f);
            Assert.Equal(0f, widget.alpha);
            PlayerLoop.Reset();
        }

        [Fact]
        public void TheHelperIconOfACharacterWhoseThumbnailIsNotLoadedStillShowsItsAttribute()
        {
            using (TutorialJobTests.NewPlayer())
            {
                var icon = DeckEditorJobTests.Blank<BattleHelperIcon>("HelperIcon");
                icon.Initialize(10200022);
                Assert.Null(icon.GetComponentInChildren<UI2DSprite>().sprite2D);
                Assert.StartsWith("btl_attr_", icon.GetComponentInChildren<UISprite>().spriteName);
            }
        }

        [Fact]
        public void TheWarFieldsCharacterSpritesOfUnloadedImagesGetTheirMaterialAndNoSprite()
        {
            var helper = new Landetix.GameComponent.NPCWarField.Helper.CharacterSpriteHelper(new ResourceCache());
            var thumbnail = DeckEditorJobTests.Blank<UI2DSprite>("Thumbnail");
            var circle = DeckEditorJobTests.Blank<UI2DSprite>("Circle");
            var bustUp = DeckEditorJobTests.Blank<UI2DSprite>("BustUp");
            helper.LoadThumbnail(thumbnail, 10200022);
            helper.LoadCircleThumbnail(circle, 10200022);
            helper.LoadBustUpWithMask(bustUp, 10200022, new Texture2D(1, 1));
            foreach (var sprite in new[] { thumbnail, circle, bustUp })
            {
                Assert.NotNull(sprite.material);
                Assert.Null(sprite.sprite2D);
            }
        }

        [Fact]
        public void AnEffectFadedAtOnceKeepsAndFadesEachOfItsLiveParticlesPastAHundred()
        {
            // As the storm's fade (BattleLightDirector) takes its billboards' particles to half their alpha.
            var rain = new GameObject("Rain").AddComponent<ParticleSystem>();
            rain.SetParticles(new ParticleSystem.Particle[150], 150);
            new BattleParticleInstance.PsFader(rain).Fade(0.5f, true, 100);
            var particles = new ParticleSystem.Particle[150];
            Assert.Equal(150, rain.GetParticles(particles));
            Assert.InRange(particles[149].color.a, 127, 128);
        }

        [Fact]
        public void ASkillsSoundBanksNamingOneBankTwiceEndTheirLoadOnce()
        {
            PlayerLoop.Reset();
            // As the battle sound loads a skill's banks (LoadActiveSkillBank): the bank manager on the battle's sound object.
            var banks = new GameObject("BattleSound").AddComponent<BattleAudioBankManager>();
            int loaded = 0;
            banks.LoadBank(new List<string> { "WarField3DSE", "WarField3DSE" }, () => loaded++);
            ModelJobTests.Until(() => loaded > 0);
            for (int frame = 0; frame < 5; frame++) PlayerLoop.Step();
            Assert.True(banks.IsAllAvailable());
            Assert.Equal(1, loaded);
            banks.Unload();
        }
    }
}
