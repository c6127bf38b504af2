using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Bbs;
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
using Landetix.GameComponent.Common.Ranking;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.Gacha;
using Landetix.GameComponent.Message;
using Landetix.GameComponent.Shop;
using Landetix.Model;
using Landetix.Model.Bbs;
using Landetix.Model.City;
using Landetix.Model.Gacha;
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using Landetix.Model.Shop;
using Landetix.TransactionObject;
using TeldaRel;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The game server stand-in's jobs through the game's own classes: a lot drawn (a gem, a box and a
    // ticket lot), the present box after a login, a product bought, a carpenter hired and a construction
    // skipped for gems, a refused purchase, a claimed prize kept, a ranking of saved scores, and the
    // other players it holds.
    [Collection("Engine loop")]
    public class GameServerJobTests
    {
        // A new player logged in on a new server, with the player's Daos and the masters in the heap as the
        // login loads them, and the balances the server holds; all of it is taken out of the heap at the end.
        private sealed class NewPlayer : IDisposable
        {
            private readonly List<string> keys = new List<string>();
            private readonly ModelJobTests.Heap heap;

            public NewPlayer(string master = null)
            {
                ModelJobTests.NewPlayerOnServer(master);
                keys.AddRange(TransactionSetting.PlayerClassFullNames.Concat(TransactionSetting.GetMasterClassFullNames())
                    .Concat(new[] { typeof(GachaProductDao), typeof(GachaResultDao), typeof(ShopProductsDao), typeof(MasterLotBoxDao), typeof(PlayerLotBoxDao), typeof(UserAchievementPrizeDao), typeof(UserPresentBox) }.Select(t => t.ToString())));
                heap = new ModelJobTests.Heap(new UserVirtualCurrency(new ArrayList
                {
                    ModelJobTests.Row("id", 100, "total", 300), ModelJobTests.Row("id", 101, "total", 5000), ModelJobTests.Row("id", 103, "total", 0), ModelJobTests.Row("id", 105, "total", 0),
                }));
                ModelJobTests.Run(HeapManager.CreateLoadPlayerDataJob(TransactionSetting.PlayerClassFullNames, "LoadPlayerDao", e => Assert.Fail(e.ToString())));
                ModelJobTests.Run(HeapManager.CreateGetAndMergeMastersJob(TransactionSetting.GetMasterClassFullNames(), "GetMasterDao"));
                InventoryModel.Initialize();
            }

            // The shop's products as the login gets them (sold for gems) and the shop lists them.
            public void Shop()
            {
                var products = TransactionManager.EnqueueAndExec(new SakashoGetProducts { Currency = (int)CurrencyID.Gem });
                ModelJobTests.Until(() => products.IsDone);
                ShopModel.UpdateProductList();
            }

            public void Dispose()
            {
                // The queue ends before the next test: what a job sent after it (a save) is answered first.
                var last = TransactionManager.EnqueueAndExec(new SakashoGetFriendsLimit(limit => { }));
                ModelJobTests.Until(() => last.IsDone);
                PlayerLoop.Step();
                foreach (string key in keys) HeapManager.Remove(key);
                heap.Dispose();
                InventoryModel.Initialize();
            }
        }

        [Fact]
        public void AGemDrawThePlayerCanPayPutsTheDrawnCharacterInThePlayersListAndTakesTheGems()
        {
            using (new NewPlayer())
            {
                var lots = TransactionManager.EnqueueAndExec(new SakashoGetLotProducts(CurrencyID.Gem));
                ModelJobTests.Until(() => lots.IsDone);
                int paid = 0, refused = 0;

                GachaPurchaseManager.PurchaseGacha(2101, CurrencyID.Gem, 1, () => paid++, () => refused++);
                ModelJobTests.Until(() => paid + refused > 0);

                Assert.Equal(1, paid);
                uint drawn = Assert.Single(ModelFacade.Get<GachaModel>().GetGachaResult()).CharacterID;
                Assert.Contains(drawn, new uint[] { 10921001, 10921002, 10921003 });
                Assert.Contains(TeldaRel.Transaction.Dao.GetInstance<UserCharacterData>().Entries<UserCharacterDataEntry>(), c => c.CharacterID == drawn);
                Assert.Equal(250u, InventoryModel.Gem().Count);
            }
        }

        // The gold lot's buttons count the bundle draws that the held gold buys at the ten-draw price (GachaTopButtonSet);
        // the shipped gold lot sells no ten-draw, so no price is found and the screen offers the single draw.
        [Fact]
        public void TheGoldLotsButtonsFindNoTenDrawPriceWhereTheLotSellsNone()
        {
            using (new NewPlayer())
            {
                var lots = TransactionManager.EnqueueAndExec(new SakashoGetLotProducts(CurrencyID.Gold));
                ModelJobTests.Until(() => lots.IsDone);
                var gacha = ModelFacade.Get<GachaModel>();
                gacha.ReInitialize();
                var gold = gacha.GetPortalBannerByGroupKey(GachaModel.GoldGachaGroupKeyForTutorial);

                Assert.Equal(0u, gacha.GetGachaPriceBySakashoProductLabel(gacha.GetSakashoProductLabel(gold.Class, ProductLabel.GoldNormalTenDraw)));
            }
        }

        [Fact]
        public void EachBoxLotDrawTakesItsItemOutOfThePlayersBox()
        {
            using (new NewPlayer())
            {
                var gacha = ModelFacade.Get<GachaModel>();
                var lots = TransactionManager.EnqueueAndExec(new SakashoGetLotProducts(CurrencyID.BoxGachaTicket_2nd, (int)GachaModel.ProductTypeID.BOX_GACHA));
                ModelJobTests.Until(() => lots.IsDone);
                // As the gacha top reads the box: its master, then the player's box after each draw.
                ModelJobTests.Run(new TransactionJob(new SakashoGetLotBoxMaster(2106), "SakashoGetLotBoxMaster"));
                ModelJobTests.Run(new TransactionJob(new SakashoGetLotBoxForPlayer(2106), "SakashoGetLotBoxForPlayer"));
                var segments = gacha.GetMasterLotBoxEntry(2106);
                var rest = segments.ToDictionary(m => m.SegmentMasterID, m => gacha.GetPlayerLotBoxEntry(m).RestCount);
                int total = gacha.GetPlayerLotBoxRestCount(2106);

                for (int draw = 1; draw <= 3; draw++)
                {
                    int paid = 0, refused = 0;
                    InventoryModel.BoxGachaTicket().PurchaseGacha(2106, 1, () => paid++, () => refused++);
                    ModelJobTests.Until(() => paid + refused > 0);
                    Assert.Equal(1, paid);
                    uint drawn = Assert.Single(gacha.GetGachaResult()).CharacterID;
                    rest[segments.First(m => m.CharacterID == drawn).SegmentMasterID]--;
                    gacha.RemovePlayerLotBoxCache();
                    ModelJobTests.Run(new TransactionJob(new SakashoGetLotBoxForPlayer(2106), "SakashoGetLotBoxForPlayer"));

                    Assert.Equal(total - draw, gacha.GetPlayerLotBoxRestCount(2106));
                    Assert.All(segments, m => Assert.Equal(rest[m.SegmentMasterID], gacha.GetPlayerLotBoxEntry(m).RestCount));
                }
                Assert.Equal(0u, InventoryModel.BoxGachaTicket().Count);
            }
        }

        [Fact]
        public void ATicketLotDrawIsPaidWithTheTicketAndGivesTheDrawnCharacter()
        {
            using (new NewPlayer())
            {
                var lots = TransactionManager.EnqueueAndExec(new SakashoGetLotProducts(CurrencyID.Ticket));
                ModelJobTests.Until(() => lots.IsDone);
                var ticket = InventoryModel.GachaTicket(3);
                ticket.SetCount(1);
                int paid = 0, refused = 0;

                ticket.PurchaseGacha(2103, 1, () => paid++, () => refused++);
                ModelJobTests.Until(() => paid + refused > 0);

                Assert.Equal(1, paid);
                Assert.Equal(0u, ticket.Count);
                uint drawn = Assert.Single(ModelFacade.Get<GachaModel>().GetGachaResult()).CharacterID;
                Assert.Contains(TeldaRel.Transaction.Dao.GetInstance<UserCharacterData>().Entries<UserCharacterDataEntry>(), c => c.CharacterID == drawn);
            }
        }

        [Fact]
        public void AClaimedAchievementPrizeDoesNotComeBackAtTheNextLogin()
        {
            using (new NewPlayer())
            {
                // As the app review popup claims its prize: the achievement's items given, then the save.
                ModelJobTests.Run(new TransactionJob(new SakashoGetAchievements(null), "GetAchievements"));
                var entry = (UserAchievementPrizeDaoEntry)TeldaRel.Transaction.Dao.GetInstance<UserAchievementPrizeDao>().GetEntry("AppReviewReward001");
                Assert.False(entry.IsReceived);
                var prizes = new GiftBundleListModel();
                prizes.Add(new AchievementPrizesModel(entry.Items.Select(item => new AchievementPrizeGiftModel(item, 0)).ToList(), "AppReviewReward001"));
                prizes.Give();
                var save = HeapManager.UpdateDirtyDao(false);
                ModelJobTests.Until(() => save.IsDone);

                ModelJobTests.Run(new TransactionJob(new SakashoGetAchievements(null), "GetAchievements"));

                Assert.True(((UserAchievementPrizeDaoEntry)TeldaRel.Transaction.Dao.GetInstance<UserAchievementPrizeDao>().GetEntry("AppReviewReward001")).IsReceived);
            }
        }

        [Fact]
        public void TheMailboxSyncAfterALoginListsTheLoginBonusAndAPresentAndReceivingThemMovesTheBalances()
        {
            using (new NewPlayer())
            {
                // As the login's other jobs: the login bonus (a second login the same day counts nothing more), then the mailbox sync.
                HeapManager.Remove(typeof(UserPresentBox).ToString());
                for (int login = 0; login < 2; login++) ModelJobTests.Run(new Job(Landetix.GameComponent.Login.LoginBonus.FetchLoginBonus(), "FetchLoginBonus"));
                ModelJobTests.Run(new Job(MessageTransaction.SyncMailbox(false, null), "SyncMailbox"));
                var box = ((UserPresentBox)HeapManager.Get(typeof(UserPresentBox).ToString())).Entries<UserPresentBoxEntry>();
                Assert.Equal(new[] { "Welcome gift", "Login bonus, day 1" }, box.OrderBy(e => e.ID).Select(e => e.Message));

                // As the present box receives the currencies (PresentBoxView).
                var receive = TransactionManager.EnqueueAndExec(new SakashoReceiveVirtualCurrencyFromInventory(box.Select(e => (int)e.ID).ToArray()));
                ModelJobTests.Until(() => receive.IsDone);

                Assert.True(receive.IsSuccess);
                Assert.Equal(350u, InventoryModel.Gem().Count);
                Assert.Equal(5500u, InventoryModel.Gold().Count);
            }
        }

        [Fact]
        public void TheItemShopsTypePageListsOnlyTheTypesItsPurchaseGivesAndTheCapacitysPurchaseRaisesIt()
        {
            using (var player = new NewPlayer())
            {
                player.Shop();
                // The item shop's type page (ItemShopDialog's first state), its banners made from their prefab; a banner tapped.
                var prefab = (GameObject)Resources.Load("Prefabs/Shop/ItemShopProductTypeBanner");
                DeckEditorJobTests.FillBlanks.Invoke(null, new object[] { prefab.AddComponent<ItemShopProductTypeBanner>(), new List<Component>() });
                var page = DeckEditorJobTests.Blank<ItemShopProductTypeDisplay>("ItemShopProductTypeDisplay");
                ShopProductType chosen = ShopProductType.Gem;
                page.OnSelectShopProductType = banner => chosen = banner.ProductType;
                try
                {
                    page.Rebuild();
                }
                finally
                {
                    Resources.UnloadAsset(prefab);
                }
                var banners = page.GetComponentsInChildren<ItemShopProductTypeBanner>();
                // Stamina and a construction's end are bought where the game gives them (the stamina dialog, the time skip), not here.
                Assert.Equal(new[] { ShopProductType.SoldierCapacity }, banners.Select(banner => banner.ProductType));
                banners[0].OnTap();

                // As the product page lists the chosen type (ItemShopProductDisplay) and ShopPurchaseProduct buys the listed
                // product: its availability, then the purchase.
                var capacity = Assert.Single(ShopModel.GetProducts(chosen));
                Assert.Equal(ShopProductAvailability.Available, capacity.Availability);
                var user = ModelFacade.Get<UserModel>();
                int before = user.CharacterNum;
                uint bought = user.PurchasedCharacterCapacityCount;

                var purchase = TransactionManager.EnqueueAndExec(new SakashoPurchase((int)capacity.ProductID, 1, capacity.Currency));
                ModelJobTests.Until(() => purchase.IsDone);

                Assert.True(purchase.IsSuccess);
                Assert.Equal(before + 5, user.CharacterNum);
                Assert.Equal(bought + 5, user.PurchasedCharacterCapacityCount);
                Assert.Equal(290u, InventoryModel.Gem().Count);
            }
        }

        [Fact]
        public void AHiredCarpenterIsPaidWithGemsOnTheServer()
        {
            using (var player = new NewPlayer())
            {
                player.Shop();
                var city = ModelFacade.Get<CityModel>();
                city.Reinitialize();
                // The next carpenter as the carpenter dialog prices it (EmployCarpenterDialog), hired by its ShopPurchaseTakumi on the city's UI.
                Assert.Equal(100u, city.GetNextCarpenterProduct().Price);
                var ui = new GameObject("UI");
                ui.AddComponent<UIPanel>();
                var takumi = ui.AddComponent<ShopPurchaseTakumi>();
                takumi.Run();
                ModelJobTests.Until(() => takumi.IsFinish);

                Assert.Equal(2, city.CarpenterCount());
                Assert.Equal(200u, InventoryModel.Gem().Count);
            }
        }

        [Fact]
        public void AConstructionSkippedWithGemsIsChargedOnTheServer()
        {
            using (var player = new NewPlayer())
            {
                player.Shop();
                // The castle a new player's city starts with (UserFacadeBuilder), upgraded: an hour's work, 6 gems to skip.
                Landetix.DaoFacade.GetDao<UserFacilityData>().InsertEntry(new UserFacilityDataEntry(0, CityModel.castlePanelID, CityModel.mainCastleFacilityID, 1));
                var city = ModelFacade.Get<CityModel>();
                city.Reinitialize();
                city.CurrentTerritoryID = city.GetFirstTerritoryID();
                city.UpgradeFacility(CityModel.castlePanelID);
                uint gems = (uint)city.GetGemForCompleteBuildFacilityByPanelID(CityModel.castlePanelID);
                Assert.Equal(6u, gems);

                // As the time skip dialog's yes does (CompleteConstructionDialog.OnYesButtonClick), with the city's ShopCompleteConstruction.
                city.SetUnpurchasedGemForCompleteConstruction(gems);
                city.CompleteLevelupFacilityRightNow(CityModel.castlePanelID);
                var skip = new GameObject("City").AddComponent<ShopCompleteConstruction>();
                skip.GemCount = gems;
                skip.Run();
                InventoryModel.Gem().Decrease(gems);
                ModelJobTests.Until(() => skip.IsFinish);
                // The balance the server holds, as the login reads it.
                ModelJobTests.Run(new TransactionJob(new SakashoGetRemainingForCurrencyIds(new[] { 100 }), "GetVirtualCurrencyBalance", null, null));

                Assert.Equal(294u, InventoryModel.Gem().Count);
                Assert.Equal(0u, city.GetUnpurchasedGemForCompleteConstruction());
            }
        }

        [Fact]
        public void ARefusedPurchaseEndsInTheGamesErrorPathInsteadOfWaiting()
        {
            var told = new List<TransactionError>();
            TransactionManager.PopSwallowDialog = (error, onConfirm) => { told.Add(error); onConfirm(); };
            try
            {
                using (new NewPlayer())
                {
                    // As the shop waits for a purchase: on the handle's IsSuccess, then the transaction's error.
                    var purchase = new SakashoPurchase(2204, 1, CurrencyID.In_App);
                    ITransactionRequest handle = TransactionManager.EnqueueAndExec(purchase);
                    ModelJobTests.Until(() => handle.IsSuccess);

                    Assert.True(handle.IsSuccess);
                    Assert.Equal(SakashoErrorId.REQUIRE_BIRTH_YEAR, purchase.ErrorObj.ErrorId);
                    Assert.Same(purchase.ErrorObj, Assert.Single(told));
                    Assert.Equal(300u, InventoryModel.Gem().Count);
                }
            }
            finally
            {
                TransactionManager.PopSwallowDialog = null;
            }
        }

        [Fact]
        public void TheChallengeAndNpcWarFieldRankingsListTheSavedScoreWithItsRank()
        {
            using (new NewPlayer())
            {
                // The scores as the chain's finalizer (WarFieldChainFinalizer) and the NPC war field's battle result
                // (SaveBattleResultCommand) write them, for challenge war field 2301 and the NPC war field event 2301.
                var challenge = new ChallengeWarFieldSakashoRankingMapper(TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldMaster>().GetEntry<ChallengeWarFieldMasterEntry>(2301));
                new UserChallengeWarFieldRankingScore(challenge.RankingKey, challenge.Mode, challenge.OpenedAt).Update(7);
                var npc = new Landetix.Events.Common.SakashoEventRankingMapper(2301);
                new Landetix.Model.NPCWarField.Ranking(npc).Update(new UserNPCWarFieldDataEntry { TotalClearArea = 5 });
                var save = HeapManager.UpdateDirtyDao(false);
                ModelJobTests.Until(() => save.IsDone);

                var retriever = new GameObject("Ranking").AddComponent<RankingRankRetriever>();
                foreach (var (mapper, score) in new (Landetix.Model.Ranking.ISakashoRankingMapper, double)[] { (challenge, 7d), (npc, 5d) })
                {
                    RankingRankRetriever.SakashoRankResult result = null;
                    retriever.GetTopRanks(mapper, r => result = r);
                    ModelJobTests.Until(() => result != null);

                    Assert.Null(result.ErrorID);
                    var top = Assert.Single(result.RankingPlayers).RankingRank;
                    Assert.Equal(1, top.Rank);
                    Assert.Equal(score, top.Score);
                    Assert.Equal((uint)SakashoLoginSetting.PlayerId, top.PlayerID);
                }
            }
        }

        // What the game saved, then (for a fresh login) the player's data read again from the server.
        private static void Save(bool logInAgain = false)
        {
            var save = HeapManager.UpdateDirtyDao(false);
            ModelJobTests.Until(() => save.IsDone);
            Assert.True(save.IsSuccess);
            if (logInAgain) ModelJobTests.LoadPlayerDataAgain();
        }

        [Fact]
        public void AClosedChallengeWarFieldsRankingAndScoreRewardsAreClaimedOnceAndKept()
        {
            using (new NewPlayer())
            {
                // The shared user model the gifts pay into takes the new player's row.
                ModelFacade.Get<UserModel>().ResetData();
                int money = ModelFacade.Get<UserModel>().Money;
                // The score the chain's finalizer saved while challenge war field 2302 was open (its ranking closed in 2024).
                var field = TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldMaster>().GetEntry<ChallengeWarFieldMasterEntry>(2302);
                var mapper = new ChallengeWarFieldSakashoRankingMapper(field);
                new UserChallengeWarFieldRankingScore(mapper.RankingKey, mapper.Mode, mapper.OpenedAt).Update(7);
                Save();

                // As the final result screen claims (ChallengeWarFieldFinalResultController.ProcessRewardRoutine): the field whose rewards are open now.
                ChallengeWarFieldRewardClaimHandler Claim()
                {
                    var handler = new GameObject("FinalResult").AddComponent<ChallengeWarFieldRewardClaimHandler>();
                    bool done = false;
                    handler.Process(DateUtil.UnixTime(), () => done = true);
                    ModelJobTests.Until(() => done);
                    Assert.True(done);
                    return handler;
                }
                var claimed = Claim();
                Assert.True(claimed.Success);
                Assert.Equal(2302u, claimed.ChallengeWarFieldData.ID);
                Assert.Equal((1, 7), (claimed.Rank, claimed.Score));
                Assert.Equal(InventoryItemType.EvolutionMaterial, Assert.Single(claimed.RankingRewardGifts).ItemType);
                Assert.Equal(InventoryItemType.Money, Assert.Single(claimed.ScoreRewardGifts).ItemType);

                // Kept at the next login, and claimed once.
                Save(true);
                Assert.Equal(money + 100, new UserModel().Money);
                Assert.Equal(1u, InventoryModel.Count(InventoryItemType.EvolutionMaterial, 1));
                Assert.False(Claim().Success);
                Assert.Equal(1u, InventoryModel.Count(InventoryItemType.EvolutionMaterial, 1));
            }
        }

        [Fact]
        public void AClosedEventsRankingRewardIsClaimedFromTheInformationBarWhichOpensItsResultPage()
        {
            using (new NewPlayer())
            {
                // A player past the city's tutorials, whose NPC war field battle saved a score while event 2303 was open.
                foreach (var tutorial in new[] { Landetix.GameComponent.Tutorial.TutorialID.City, Landetix.GameComponent.Tutorial.TutorialID.ReturnToWorldMapFromWarField })
                    new Landetix.Model.Tutorial.UserTutorialModelBuilder().BuildByTutorialID((uint)tutorial).Clear();
                new Landetix.Model.NPCWarField.Ranking(new Landetix.Events.Common.SakashoEventRankingMapper(2303)).Update(new UserNPCWarFieldDataEntry { TotalClearArea = 5 });
                Save();
                HeapManager.Remove("EventSchedule");

                // The city's information bar shows the event's result (closed, not yet expired); a tap claims the reward and opens the result page.
                var bar = new Landetix.GameComponent.InformationBarContents.EventResult(new GameObject("InformationBar"));
                Assert.True(bar.IsActive());
                try
                {
                    var tap = bar.Execute();
                    while (tap.MoveNext()) { }
                    ModelJobTests.Until(() => Time.timeScale == 0);
                    Assert.Equal(0, Time.timeScale); // the result page started (Boumaru's dialog)
                    Assert.Contains("EventResult.Execute", Landetix.GameComponent.Common.TouchGuardManager.NguiKeys);

                    var result = TeldaRel.Transaction.Dao.GetInstance<UserRankingResultData>().FindByKey("npc2303");
                    Assert.Equal((1, true), (result.Rank, result.IsClaimed));
                    Save(true);
                    Assert.Equal(1u, InventoryModel.Count(InventoryItemType.EvolutionMaterial, 1));
                    Assert.True(TeldaRel.Transaction.Dao.GetInstance<UserRankingResultData>().FindByKey("npc2303").IsClaimed);
                }
                finally
                {
                    // The page is left as its dialog's dismissal would leave it.
                    Landetix.GameComponent.Common.TouchGuardManager.Unguard("EventResult.Execute");
                    Time.timeScale = 1;
                    HeapManager.Remove("EventSchedule");
                }
            }
        }

        [Fact]
        public void RankingReadersWhoseRankingsFetchFailsAnswerWithoutMarkingAResult()
        {
            // A server without the rankings: their fetch fails (a fault of the server) and is given up.
            var data = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "sakasho-master.json")));
            data["sakasho"].AsObject().Remove("rankings");
            string master = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "landetix-no-rankings.json");
            System.IO.File.WriteAllText(master, data.ToJsonString());
            using (new NewPlayer(master))
            {
                // The login's ranking result step for the closed event 2303, the closed challenge war field 2302's result
                // update and a ranking's top ranks: each answers, and no result is kept.
                bool ended = false, updated = false;
                RankingRankRetriever.SakashoRankResult top = null;
                var go = new GameObject("Ranking");
                go.AddComponent<Landetix.Events.UserEventRankingResultRetriever>().Process(new List<int> { 2303 }, true, (ranks, hasNext) => ended |= !hasNext);
                var field = TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldMaster>().GetEntry<ChallengeWarFieldMasterEntry>(2302);
                go.AddComponent<ChallengeWarFieldRankingResultUpdater>().Process(new ChallengeWarFieldSakashoRankingMapper(field), rank => updated = true);
                go.AddComponent<RankingRankRetriever>().GetTopRanks(new Landetix.Events.Common.SakashoEventRankingMapper(2303), r => top = r);
                ModelJobTests.Until(() => ended && updated && top != null, 3000);
                Assert.True(ended && updated);
                Assert.Equal(SakashoErrorId.HighscoreUnavailable, top?.ErrorID);
                Assert.Null(TeldaRel.Transaction.Dao.GetInstance<UserRankingResultData>().FindByKey("npc2303"));
                Assert.Empty(TeldaRel.Transaction.Dao.GetInstance<UserChallengeWarFieldRankingResultData>().Entries<UserChallengeWarFieldRankingResultDataEntry>());
            }
        }

        [Fact]
        public void APlayerSearchFindsAnotherPlayerAndAFriendRequestToThemIsKept()
        {
            using (new NewPlayer())
            {
                var agent = new FriendAgent(null);
                agent.AutoSearchForPlayer(true);
                ModelJobTests.Until(() => agent.AutoSearchForPlayerCondition != AutoSearchForPlayerCondition.Waiting);
                Assert.Contains(agent.AutoSearchedPlayerModels, p => p.ID == 900001 && p.Name == "Aldric");

                agent.SendFriendRequest(900001);
                ModelJobTests.Until(() => agent.SendFriendRequestCondition != SendFriendRequestCondition.Waiting);
                Assert.Equal(SendFriendRequestCondition.Available, agent.SendFriendRequestCondition);

                agent.GetSentRequests();
                ModelJobTests.Until(() => agent.SentRequestModelCondition != FriendRequestModelCondition.Waiting);
                Assert.Equal(FriendRequestModelCondition.Available, agent.SentRequestModelCondition);
                var sent = Assert.Single(agent.SentRequestModels);
                Assert.Equal(900001u, sent.ID);
                Assert.Equal("Aldric", sent.Name);
            }
        }
    
        [Fact]
        public void AnotherPlayersProfileFromThePlayerSearchShowsTheirFavouriteTrophies()
        {
            using (new NewPlayer())
            {
                var agent = new FriendAgent(null);
                agent.AutoSearchForPlayer(true);
                ModelJobTests.Until(() => agent.AutoSearchForPlayerCondition != AutoSearchForPlayerCondition.Waiting);

                // As the profile screen builds one for another player (ProfileController.Initialize), then fills it from the server.
                var found = new Landetix.Model.Friend.FriendCharacterModelBuilder().BuildByIFriendCellModel(agent.AutoSearchedPlayerModels.First(p => p.ID == 900001));
                var profile = new Landetix.Model.Profile.ProfileUserModelBuilder().BuildByFrindCharacterModel(found);
                var steps = profile.GetInitializer(null, false);
                ModelJobTests.Until(() => !steps.MoveNext());

                var icons = new[] { 1, 2, 3 }.Select(slot => DeckEditorJobTests.Blank<UITexture>("Icon" + slot)).ToArray();
                foreach (var icon in icons) { icon.material = new Material((Shader)null); icon.enabled = false; }
                DeckEditorJobTests.Blank<Landetix.GameComponent.Profile.Controller.ProfileUIFavoriteTrophy>("FavoriteTrophy", "trophyIconTexture", icons)
                    .Initialize(profile.UserFavoriteTrophyDataEntries);
                Assert.Equal(new[] { true, true, false }, icons.Select(icon => icon.enabled));
                Assert.Equal(new uint?[] { 27001, 22002 }, profile.UserFavoriteTrophyDataEntries.OrderBy(e => e.SlotID).Select(e => e.TrophyID));
            }
        }

        [Fact]
        public void TwoCommentsOnThePlayersBoardAreReadBackInOrderWithTheirWritersName()
        {
            using (new NewPlayer())
            {
                // The player's row as a new player's reset gives it, named as the registration does, and saved.
                var user = ModelFacade.Get<UserModel>();
                user.ResetData();
                user.Name = "Writer";
                var save = HeapManager.UpdateDirtyDao(false);
                ModelJobTests.Until(() => save.IsDone);
                var board = Singleton<BbsComManager>.Instance;
                var bbs = ModelFacade.Get<BbsModel>();
                int me = SakashoLoginSetting.PlayerId;
                try
                {
                    board.CreateThread();
                    ModelJobTests.Until(() => board.CreateThreadCondition != CreateThreadCondition.Waiting);
                    foreach (string content in new[] { "first", "second" })
                    {
                        board.CreateThreadComment(bbs.SelfThreadID, me, content, me);
                        ModelJobTests.Until(() => board.CreateThreadCommentCondition != CreateThreadCommentCondition.Waiting);
                    }

                    // As the profile's board reads them: the comments, then their writers' data.
                    board.GetThreadComments(bbs.SelfThreadID, 1, 30);
                    ModelJobTests.Until(() => board.GetThreadCommentsCondition != GetThreadCommentsCondition.Waiting);
                    Assert.Equal(GetThreadCommentsCondition.Success, board.GetThreadCommentsCondition);
                    board.GetPlayerData(bbs.SelfThreadID, bbs.GetPlayerIDsInAllComments(bbs.SelfThreadID));
                    ModelJobTests.Until(() => board.GetPlayerDataCondition != GetPlayerDataCondition.Waiting);

                    var comments = bbs.GetAllComments(bbs.SelfThreadID);
                    Assert.Equal(new[] { "second", "first" }, comments.Select(c => c.Content));
                    Assert.All(comments, c => Assert.Equal(("Writer", 1u), (c.WriterName, c.WriterRank)));
                }
                finally
                {
                    foreach (var dao in new[] { typeof(BbsThreadData), typeof(BbsCommentData) }) HeapManager.Remove(dao.ToString());
                }
            }
        }

        [Fact]
        public void TwoBlacklistedPlayersAreListedByNameAndOneRemoved()
        {
            using (new NewPlayer())
            {
                var board = Singleton<BbsComManager>.Instance;
                var bbs = ModelFacade.Get<BbsModel>();
                // As the blacklist dialog lists them: the list, then the listed players' data.
                List<string> Listed()
                {
                    board.GetBlacklist(1);
                    ModelJobTests.Until(() => board.GetBlacklistCondition != GetBlacklistCondition.Waiting);
                    board.GetPlayerDataForBlacklist(bbs.GetBlacklist().Select(e => e.PlayerID).ToArray());
                    ModelJobTests.Until(() => board.GetPlayerDataForBLCondition != GetPlayerDataForBLCondition.Waiting);
                    return bbs.GetBlacklist().Select(e => e.PlayerName).ToList();
                }
                try
                {
                    foreach (int id in new[] { 900001, 900002 })
                    {
                        board.AddToBlacklist(id, "");
                        ModelJobTests.Until(() => board.AddToBlacklistCondition != AddToBlacklistCondition.Waiting);
                    }
                    Assert.Equal(new[] { "Aldric", "Berenice" }, Listed().OrderBy(n => n));

                    board.RemoveFromBlacklist(900001);
                    ModelJobTests.Until(() => board.RemoveFromBlacklistCondition != RemoveFromBlacklistCondition.Waiting);
                    Assert.Equal(new[] { "Berenice" }, Listed());
                }
                finally
                {
                    HeapManager.Remove(typeof(BlacklistData).ToString());
                }
            }
        }
    }
}
