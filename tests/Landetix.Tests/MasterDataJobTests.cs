/*
 * Runs the game's model features against master and player data loaded from the server:
 * banishment, enhancement, evolution, limit break, traits, featured content, the advent calendar,
 * trophies, the profile, the city, help and inventory dialogs. Each test works inside a Login
 * scope. Login saves what the heap held under every master and player key, loads them fresh, and
 * gives the shared UserModel 2000 money and material; Dispose puts back both the old heap entries
 * and the old money. Money and item counts are then asserted as differences from the values read
 * at the start of each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Landetix.Model;
using Landetix.Model.Inventory;
using TeldaRel;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The jobs that read the shipped master data (001_Landetix/data/master.json), each against the game server stand-in.
    [Collection("Engine loop")]
    public class MasterDataJobTests
    {
        // A new player logged in: every master and the player's data loaded as the login loads them, and taken out of the heap again at the end.
        internal sealed class Login : IDisposable
        {
            /// <summary>
            /// The heap's contents before Login, keyed by class name, with null where nothing was
            /// held. Dispose uses this to tell what to remove and what to restore.
            /// </summary>
            private readonly Dictionary<string, object> before = new Dictionary<string, object>();
            private readonly int money, material;

            public Login()
            {
                ModelJobTests.NewPlayerOnServer();
                string[] masters = TransactionSetting.GetMasterClassFullNames(), players = TransactionSetting.PlayerClassFullNames;
                // Remove returns what the heap held. Taking out every master and player class, the
                // currency Dao and EventSchedule forces the jobs below to load them fresh.
                foreach (string key in masters.Concat(players).Append(typeof(Landetix.Dao.MutableDao.UserVirtualCurrency).ToString()).Append("EventSchedule")) before[key] = HeapManager.Remove(key);
                // Masters load first, then the player's data; each job is run with a cap of 20000.
                // A load error fails the test at once.
                ModelJobTests.Run(HeapManager.CreateGetMastersJob(masters, "GetMasterDao"), 20000);
                ModelJobTests.Run(HeapManager.CreateLoadPlayerDataJob(players, "LoadPlayerDao", e => Assert.Fail(e.ToString())), 20000);
                // Fetches the balances, then rebuilds the inventory over the freshly loaded Daos.
                GetBalances();
                InventoryModel.Initialize();
                // The process keeps one UserModel (ModelFacade), which an earlier test may have left poorer: a new player's money and material.
                var user = ModelFacade.Get<UserModel>();
                (money, material) = (user.Money, user.Material);
                // 2000 covers every cost the tests below take, which run from 100 to 1000 money
                // and 50 material.
                user.Money = 2000;
                user.Material = 2000;
            }

            // A fresh login: what the game saved, then the player's data read again from the server.
            public void Again()
            {
                // Saves the dirty Daos and waits for the answer, then reloads the player's data.
                // The test then sees only what survived the save.
                ITransactionRequest save = HeapManager.UpdateDirtyDao(false);
                ModelJobTests.Until(() => save.IsDone);
                ModelJobTests.LoadPlayerDataAgain(20000);
            }

            public void Dispose()
            {
                // Queued behind the saves the job sent, so that they are answered before the next test.
                GetBalances();
                var user = ModelFacade.Get<UserModel>();
                (user.Money, user.Material) = (money, material);
                // A null value means the key was empty before Login, so what the test loaded is
                // dropped; otherwise the old object is put back.
                foreach (var held in before)
                    if (held.Value == null) HeapManager.Remove(held.Key); else HeapManager.Add(held.Key, held.Value);
                // Rebuilt so the inventory matches the restored heap again.
                InventoryModel.Initialize();
            }
        }

        private static void GetBalances()
        {
            // Fetches the balances for the four currency ids through a TransactionJob and waits up
            // to the 20000 cap.
            ModelJobTests.Run(new TransactionJob(new Landetix.TransactionObject.SakashoGetRemainingForCurrencyIds(new[] { 100, 101, 103, 105 }), "GetVirtualCurrencyBalance", null, null), 20000);
        }

        // The player's new character of the master's characterId, as a gift gives it.
        private static uint Give(uint characterId)
        {
            // AddEntry returns the entries it added, and the first one's InstanceID identifies
            // this copy. Two Gives of the same id therefore give two distinct instances.
            return InventoryModel.AddEntry(InventoryItemType.Character, characterId)[0].InstanceID;
        }

        [Fact]
        public void BanishingACharacterGivesItsPriceAndTakesItFromThePlayer()
        {
            using (new Login())
            {
                // Two copies of the same character: one is banished, the other must stay.
                uint kept = Give(10200023), banished = Give(10200023);
                var user = ModelFacade.Get<UserModel>();
                int money = user.Money;
                var banishment = new Landetix.Model.Character.Banishment.BanishmentModel();

                Assert.True(banishment.AddTargetCharacter(banished));
                var result = banishment.Banish();

                // The banished copy pays 100, both in the result and in the shared model, and only
                // the kept copy remains.
                Assert.Equal(money + 100, result.AfterMoney);
                Assert.Equal(money + 100, user.Money);
                Assert.Equal(new[] { kept }, InventoryModel.GetInventoryItems(InventoryItemType.Character).Select(c => c.InstanceID));
            }
        }

        [Fact]
        public void ACharacterLockedAfterBeingPickedForBanishmentIsKeptAndNotPaidFor()
        {
            using (new Login())
            {
                uint picked = Give(10200023);
                var user = ModelFacade.Get<UserModel>();
                int money = user.Money;
                var banishment = new Landetix.Model.Character.Banishment.BanishmentModel();

                Assert.True(banishment.AddTargetCharacter(picked));
                // The lock button of the character's detail (CharacterProtectionController).
                new Landetix.Model.Character.UserCharacterBuilder().BuildByID(picked).IsProtected = true;
                banishment.Banish();

                Assert.Equal(money, user.Money);
                Assert.Equal(new[] { picked }, InventoryModel.GetInventoryItems(InventoryItemType.Character).Select(c => c.InstanceID));
            }
        }

        [Fact]
        public void EnhancingACharacterWithMaterialsRaisesItsLevelAndTakesTheMoneyAndTheMaterials()
        {
            using (new Login())
            {
                uint target = Give(10200023), material = Give(10200023);
                var user = ModelFacade.Get<UserModel>();
                int money = user.Money;
                var enhancement = new Landetix.Model.Character.Enhancement.EnhancementFacadeBuilder().BuildScheduled();
                // Initialize comes before the base character and the material are set.
                enhancement.Initialize();
                enhancement.SetBaseCharacter(target);
                enhancement.AddEnhancementMaterialCharacter(material);
                var result = enhancement.Exec();

                // A fresh copy starts at level 1, and one material copy lifts it. The 100 taken
                // shows in both the result and the model, and the material copy is used up.
                Assert.Equal(1u, result.BeforeCharacterLevel);
                Assert.True(result.AfterCharacterLevel > 1);
                Assert.Equal(money - 100, (int)result.AfterMoney);
                Assert.Equal((int)result.AfterMoney, user.Money);
                Assert.Equal(new[] { target }, InventoryModel.GetInventoryItems(InventoryItemType.Character).Select(c => c.InstanceID));
            }
        }

        [Fact]
        public void EvolvingACharacterAtItsMaxLevelGivesTheEvolvedOneAndTakesTheMoneyAndTheMaterial()
        {
            using (new Login())
            {
                uint evolving = Give(10200024);
                // Adds one evolution material of id 1; Exec uses it up, bringing the count back to
                // 0.
                InventoryModel.AddEntry(InventoryItemType.EvolutionMaterial, 1);
                var user = ModelFacade.Get<UserModel>();
                int money = user.Money;
                var evolution = new Landetix.Model.Character.Evolution.EvolutionFacadeBuilder().BuildDefault();
                evolution.SetBaseCharacter(evolving);
                Assert.True(evolution.IsAbleToEvolve);
                var result = evolution.Exec();

                // Evolution replaces the instance: the only character left has a new instance id
                // and is of id 10200025, and 1000 money is taken.
                Assert.Equal(10200025u, result.AfterCharacterID);
                Assert.Equal(money - 1000, user.Money);
                Assert.Equal(0u, InventoryModel.Count(InventoryItemType.EvolutionMaterial, 1));
                Assert.Equal(new[] { result.AfterCharacterInstanceID }, InventoryModel.GetInventoryItems(InventoryItemType.Character).Select(c => c.InstanceID));
                Assert.Equal(1u, InventoryModel.Count(InventoryItemType.Character, 10200025));
            }
        }

        [Fact]
        public void ANewCharacterIsAtLevelOne()
        {
            using (new Login())
            {
                var character = new Landetix.Model.Character.UserCharacterBuilder().BuildByID(Give(10200022));
                // Exp 0 maps to level 1.
                Assert.Equal(0u, character.CharacterExp);
                Assert.Equal(1u, character.CharacterLevel);
            }
        }

        [Fact]
        public void ALimitBreakAtTheTopLevelRaisesItWithTheMaterialAndIsRefusedWithoutIt()
        {
            using (new Login())
            {
                // A starter swordsman at its top level, 30.
                uint broken = Give(10100116);
                var entry = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.PlayerData.UserCharacterData>().GetEntry<Landetix.Dao.PlayerData.UserCharacterDataEntry>(broken);
                // Sets the exp to what level 30 needs, which puts the copy at its top level.
                entry.CharacterExp = new Landetix.Model.Character.CharacterBuilder().BuildByCharacterID(10100116).GetRequiredExpOfLevel(30);
                var limitBreak = new Landetix.Model.Character.LimitBreak.LimitBreakFacade();
                Assert.True(limitBreak.SetBaseCharacter(broken).IsLimitBreakable);
                // The copy can be limit-broken in principle but not without the material, so Exec
                // throws.
                Assert.False(limitBreak.IsAbleToLimitBreak);
                Assert.Throws<Exception>(() => limitBreak.Exec());

                InventoryModel.AddEntry(InventoryItemType.LimitBreakMaterial, 1);
                // The base is set again after the material is added, before the second Exec, which
                // now succeeds.
                limitBreak.SetBaseCharacter(broken);
                var result = limitBreak.Exec();

                // The max level rises from 30 to 35, recorded as LimitBreakLevel 5 on the entry,
                // and the material is used up.
                Assert.Equal(30u, result.BeforeCharacterMaxLevel);
                Assert.Equal(35u, result.AfterCharacterMaxLevel);
                Assert.Equal(5u, entry.LimitBreakLevel);
                Assert.Equal(0u, InventoryModel.Count(InventoryItemType.LimitBreakMaterial, 1));
            }
        }

        [Fact]
        public void TheEvolutionTreeOfACharacterLeadsToTheOneItEvolvesInto()
        {
            using (new Login())
            {
                var tree = new Landetix.Model.Character.Evolution.EvolutionTreeBuilder().BuildByCharacterID(10200024);
                Assert.Equal(10200024u, tree.TopNode.CharacterModel.CharacterID);
                // The tree's top node is the asked-for character, with exactly one destination,
                // 10200025.
                Assert.Equal(10200025u, Assert.Single(tree.TopNode.Destinations).CharacterModel.CharacterID);
            }
        }

        [Fact]
        public void InheritingATraitFromABookPutsItInTheCharactersSlotAndUsesTheBook()
        {
            using (new Login())
            {
                uint heir = Give(10200023);
                // Luck 1 opens the first inherited trait slot.
                new Landetix.Model.Character.UserCharacterBuilder().BuildByID(heir).Luck = 1;
                InventoryModel.AddEntry(InventoryItemType.TraitBook, 1);
                var inheritance = new Landetix.Model.Character.TraitInheritance.TraitInheritanceFacadeBuilder().BuildDefault();
                inheritance.SetBaseCharacter(heir);
                // Slot 1 is the one that Luck 1 opened above; the book of id 1 was added just
                // before.
                inheritance.InheritedTraitSlotID = 1;
                inheritance.TraitBookID = 1;
                var result = inheritance.Exec();

                // The trait lands both in the result and in the rebuilt character's slot 1, and
                // the book is used up.
                Assert.Equal(30000001u, result.AfterTraitID);
                Assert.Equal(30000001u, new Landetix.Model.Character.UserCharacterBuilder().BuildByID(heir).GetInheritedTraitSlotByID(1).TraitID);
                Assert.Equal(0u, InventoryModel.Count(InventoryItemType.TraitBook, 1));
            }
        }

        [Fact]
        public void TransmittingATraitTurnsTheCharacterIntoItsBookForMoney()
        {
            using (new Login())
            {
                uint holder = Give(10200026);
                var user = ModelFacade.Get<UserModel>();
                int money = user.Money;
                // The transmission facade takes the player's decks, built from every user deck
                // model.
                var decks = new Landetix.Model.Deck.DecksBuilder().BuildByDeckMap(new Landetix.Model.Deck.UserDeckModelBuilder().BuildAll());
                var transmission = new Landetix.Model.Character.TraitTransmission.TraitTransmissionFacadeBuilder().BuildDefault(decks);
                transmission.SetBaseCharacter(holder);
                transmission.TraitID = 30000001;
                Assert.True(transmission.IsAbleToTransmit);
                var result = transmission.Exec();

                Assert.Equal(1u, result.AfterTraitBookID);
                Assert.Equal(1u, InventoryModel.Count(InventoryItemType.TraitBook, 1));
                Assert.Equal(money - 500, user.Money);
                // The holder is used up: no character is left, one book of id 1 is gained, and 500
                // money is taken.
                Assert.Empty(InventoryModel.GetInventoryItems(InventoryItemType.Character));
            }
        }

        [Fact]
        public void AFeaturedContentPlaysOnceAndIsNotOfferedAgain()
        {
            using (new Login())
            {
                var featured = new Landetix.Model.FeaturedContent.FeaturedContentModel();
                // Before any view, exactly one auto-play content is offered. Recording its view
                // removes the offer.
                Assert.True(featured.HasAutoPlayFeaturedContent);
                var content = Assert.Single(featured.GetValidAutoPlayGachaContent());
                featured.UpdateGachaContentViewHistory(content);

                Assert.Equal(10200025u, content.CharacterID);
                Assert.False(featured.HasAutoPlayFeaturedContent);
            }
        }

        [Fact]
        public void AnAdventCalendarAreaOpenedGivesItsGiftAndBothAreKeptAtTheNextLogin()
        {
            using (var login = new Login())
            {
                // As the area popup does on its first opening (AdventCalendarPopupController.SaveOpened), then saved and logged in again.
                var area = new Landetix.Model.AdventCalendar.AdventCalendarModelBuilder().BuildOpeningAdventCampaign().CurrentArea;
                // The current area starts unopened, with a gift to give.
                Assert.False(area.IsOpened);
                Assert.True(area.EventModel.HasGift);
                area.EventModel.GiftModel.Give();
                area.IsOpened = true;

                // Saves and logs in again, so the opened flag and the gift must come back from the
                // server's data.
                login.Again();

                var again = new Landetix.Model.AdventCalendar.AdventCalendarModelBuilder().BuildOpeningAdventCampaign();
                Assert.Equal(1, again.OpenedEventCount);
                // The gift shows up after the reload as one evolution material of id 1.
                Assert.Equal(1u, InventoryModel.Count(InventoryItemType.EvolutionMaterial, 1));
            }
        }

        [Fact]
        public void AnEventTrophyEarnedWithTheFirstTrophyListIsListedAsOwned()
        {
            using (new Login())
            {
                // As the trophy list does on opening (TrophyListController.OpenList).
                new Landetix.GameComponent.Trophy.Model.TrophyInitializer().Process();
                // After the initializer runs, the closed-event listing holds exactly one trophy,
                // 27001.
                var listed = InventoryModel.GetInventory<TrophyInventory>().GetClosedEventInventoryItemTrophy(true);

                var trophy = Assert.Single(listed);
                Assert.Equal(27001u, trophy.ItemData.ElementID);
                Assert.Equal(1u, InventoryModel.Count(InventoryItemType.Trophy));
            }
        }

        [Fact]
        public void EveryEventsTrophiesAreListedAgainAsBefore()
        {
            using (new Login())
            {
                // The trophy list's listing once every event has closed (as GetClosedEventInventoryItemTrophy then gives), opened twice:
                // the rank match 22002 lists its own trophy.
                var inventory = InventoryModel.GetInventory<TrophyInventory>();
                // A local function so the listing can run twice; equal arrays show that listing
                // does not change what is listed.
                uint[] Listed() => inventory.GetAllEventInventoryItemTrophy(true).Select(trophy => trophy.ItemData.ElementID).ToArray();
                var first = Listed();

                Assert.Contains(22002u, first);
                Assert.Equal(first, Listed());
            }
        }

        [Fact]
        public void ANewPlayersOwnProfileIsBuiltWithTheGradeANewPlayerHas()
        {
            using (new Login())
            {
                // As the profile screen opens on the player's own profile, the shared user model taking the new player's row (as the game's reset gives it).
                ModelFacade.Get<UserModel>().ResetData();
                // Built after the reset, the profile reads the reset row: it is the player's own,
                // with grade "Unranked".
                var profile = new Landetix.Model.Profile.ProfileUserModel();

                Assert.True(profile.IsOwn);
                Assert.Equal("Unranked", profile.GradeName);
            }
        }

        [Fact]
        public void TheCityBannerToTheGemShopIsBuilt()
        {
            using (new Login())
            {
                // As the city's banner list is built on opening.
                var banner = Assert.Single(new Landetix.Model.City.CityBanner.CityBannerModelBuilder().Build());

                // Exactly one banner is built, and it leads to the GemShop popup.
                Assert.Equal(Landetix.Dao.MasterData.CityBannerPopup.GemShop, banner.Popup);
            }
        }

        [Fact]
        public void AFacilityBuiltOnAFreePanelTakesItsCostAndItsHarvestComesInAnHourLater()
        {
            using (new Login())
            {
                // The castle a new player's city starts with (UserFacadeBuilder), and the free panel beside it as the territory makes it.
                Landetix.DaoFacade.GetDao<Landetix.Dao.PlayerData.UserFacilityData>().InsertEntry(new Landetix.Dao.PlayerData.UserFacilityDataEntry(0, 0, 1, 1));
                // The facility entry inserted just above is what the city model starts from.
                var city = new Landetix.Model.City.CityModel();
                city.CurrentTerritoryID = city.GetFirstTerritoryID();
                // The panel at (1, 0) in the current territory. Its LastHarvestTime is moved back
                // below.
                var panel = city.CreateUserFacilityPanelInfoInCurrent(1, 0);
                var user = ModelFacade.Get<UserModel>();
                int money = user.Money, material = user.Material;
                Assert.True(city.IsPanelUnlocked(0, 1));
                Assert.False(city.IsBuildFacilityMax(2));
                Assert.True(city.CanUseCarpenter());
                Assert.False(city.IsMaxCarpenter());

                // Takes 100 money and 50 material at once. After FinishLevelUpFacility(1),
                // IsBuildFacilityMax(2) turns true and the resident count reads 10.
                city.BuildFacility(1, 2);
                Assert.Equal(money - 100, user.Money);
                Assert.Equal(material - 50, user.Material);
                city.FinishLevelUpFacility(1);
                Assert.True(city.IsBuildFacilityMax(2));
                Assert.Equal(10, city.GetCurrentResidentNum());
                // Moves the last harvest back by 3600 * 1000, one hour in milliseconds, so Harvest
                // yields 60.
                panel.LastHarvestTime -= 3600 * 1000;
                int harvested = city.Harvest(1);

                Assert.Equal(60, harvested);
                // Net money: the 100 spent on the build is partly offset by the 60 harvested.
                Assert.Equal(money - 100 + 60, user.Money);
            }
        }

        [Fact]
        public void HelpOpensItsAddress()
        {
            using (new Login())
            {
                // As the city's help button does (CityController.OpenHelpUI).
                var opened = new List<string>();
                // Collects the log lines that start with "Application.OpenURL: "; Substring(21)
                // strips that 21-character prefix.
                Application.RegisterLogCallback((text, trace, type) => { if (text.StartsWith("Application.OpenURL: ")) opened.Add(text.Substring(21)); });
                try
                {
                    Landetix.Library.WebViewManager.Instance.OpenHelp();
                }
                finally
                {
                    // The callback is unregistered even if OpenHelp throws.
                    Application.RegisterLogCallback(null);
                }

                Assert.Equal(new[] { "http://localhost:8081/help" }, opened);
            }
        }

        [Fact]
        public void AProfileMessageChosenIsSavedAndKeptAtTheNextLogin()
        {
            using (var login = new Login())
            {
                // The city's profile window (its prefab: the message list's scroll view and centring grid), for the new player's
                // row (as the game's reset gives it); the list opens on the first message, then the player scrolls to the second.
                ModelFacade.Get<UserModel>().ResetData();
                // The scroll view and grid are built as on the prefab, with the grid under the
                // scroll view and a centring component on the grid.
                var scrollView = new GameObject("ScrollView").AddComponent<UIScrollView>();
                var grid = new GameObject("Grid").AddComponent<UIGrid>();
                grid.transform.parent = scrollView.transform;
                var centre = grid.gameObject.AddComponent<UICenterOnChild>();
                var selector = DeckEditorJobTests.Blank<Landetix.GameComponent.City.UserProfileMessageSelector>("MessageSelector", "grid", grid, "scrollView", scrollView);
                DeckEditorJobTests.Blank<Landetix.GameComponent.City.CityProfilePopup>("CityProfilePopup", "messageSelector", selector);
                // Opening the list selects message 1 by itself; the loop waits for it, with a cap
                // of 2000.
                ModelJobTests.Until(() => ModelFacade.Get<UserModel>().MessageID == 1, 2000);
                Assert.Equal(1u, ModelFacade.Get<UserModel>().MessageID);
                Assert.Equal(new[] { "Nice to meet you!", "Looking for friends.", "Let's fight together!" },
                    grid.GetChildList().Select(cell => cell.GetComponentInChildren<UILabel>().text));
                // Centring on the second cell is what changes the selection to message 2.
                centre.CenterOn(grid.GetChildList()[1]);
                ModelJobTests.Until(() => ModelFacade.Get<UserModel>().MessageID == 2, 2000);

                login.Again();

                // After the save and reload, the user row holds message 2.
                Assert.Equal(2u, TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.PlayerData.UserData>().Entries<Landetix.Dao.PlayerData.UserDataEntry>()[0].MessageID);
            }
            // The loop is reset only after Dispose has run its final requests.
            PlayerLoop.Reset();
        }

        [Fact]
        public void TheItemDialogListsTheHeldItems()
        {
            using (new Login())
            {
                // Adds one consumption item of id 5. The dialog lists it as the only banner with a
                // count of 1, next to two items held at 0.
                InventoryModel.AddEntry(InventoryItemType.ConsumptionItem, 5);
                // As the inventory window opens its item dialog (InventoryWindow.ItemDialog), on the dialog's prefab.
                var dialog = DeckEditorJobTests.Blank<Landetix.GameComponent.Inventory.InventoryItemDialog>("InventoryItemDialog");
                dialog.Rebuild();

                // Only active banners that hold an item are counted.
                var banners = dialog.GetComponentsInChildren<Landetix.GameComponent.Inventory.InventoryProductBanner>().Where(banner => banner.gameObject.activeSelf && banner.Item != null);
                Assert.Equal(new[] { ("Battle power potion", 0u), ("Large battle power potion", 0u), ("War field ticket", 1u) },
                    banners.Select(banner => (banner.Item.ItemData.ItemName, banner.Item.Count)));
            }
            PlayerLoop.Reset();
        }

        [Fact]
        public void TheGachaTicketListShowsTheHeldTicketsByGroup()
        {
            using (new Login())
            {
                // As the inventory window opens its ticket dialog (InventoryWindow.GachaTicketDialog), on the dialog's prefab.
                var dialog = DeckEditorJobTests.Blank<Landetix.GameComponent.Inventory.InventoryGachaTicketDialog>("InventoryGachaTicketDialog");
                dialog.Rebuild();

                var racks = dialog.GetComponentsInChildren<Landetix.GameComponent.Inventory.InventoryGachaTicketRack>().Where(rack => rack.gameObject.activeSelf && rack.GachaTicketDisplay != null);
                // Info objects directly under the rack are skipped; the others are joined as name
                // and count, with ", " between them.
                Assert.Equal(new[] { ("Box lot (2nd)", "Box lot ticket (2nd) 3") }, racks.Select(rack => (rack.GachaTicketDisplay.GroupName,
                    string.Join(", ", rack.GetComponentsInChildren<Landetix.GameComponent.Inventory.InventoryGachaTicketInfo>().Where(info => info.gameObject.activeSelf && info.transform.parent != rack.transform).Select(info => info.Name + " " + info.PossesionCount)))));
            }
            PlayerLoop.Reset();
        }
    }
}
