/*
 * Tests check the challenge war field gate's entry statuses against times relative to now, the
 * rank match battle power's drum refills and spending, and the PvP result banner hiding itself
 * when its event names no scenario. Player and master data come from scopes borrowed from
 * ModelJobTests and MasterDataJobTests, disposed at the end of each using block.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using Landetix.Model.Inventory;
using Landetix.Model.RankMatch;
using Xunit;
using Status = Landetix.Model.ChallengeWarField.ChallengeWarFieldGateKeeperModel.Status;

namespace Landetix.Tests
{
    // The events' main jobs: the challenge war field's gate, the rank match's battle power items, the PvP result banner.
    [Collection("Engine loop")]
    public class EventsJobTests
    {
        [Fact]
        public void ChallengeGateWantsTodaysPowerAUnitAndAnOpenFieldAndWaitsWhileTheScoresAreCounted()
        {
            using (new ModelJobTests.Heap(ModelJobTests.Player(), new RankMaster(new ArrayList()), ModelJobTests.StaminaInterval(300)))
            {
                var user = new UserModel();
                long now = DateUtil.UnixTimeAsSecs();
                var emptyDeck = new UserDeckModel(new UserDeckDataEntry(1), 1, 0, new List<UserDeckUnitModel>());
                // Builds a gate for a user with zero remaining power and its reference time at
                // powerSpentAt, an empty deck and a field that opened a day ago and closed an hour
                // ago, then returns every failing status in order.
                List<Status> Check(long powerSpentAt, long countedAt)
                {
                    var power = new UserChallengeWarFieldModel(new UserChallengeWarFieldDataEntry(ModelJobTests.Row(
                        "id", 1, "challenge_power_reference_point_time", powerSpentAt, "last_visted_at", 0, "remain_challenge_power", 0)));
                    var field = new ChallengeWarFieldMasterEntry(ModelJobTests.Row("id", 1, "opened_at", now - 86400, "closed_at", now - 3600, "counted_at", countedAt));
                    return new ChallengeWarFieldGateKeeperModel(user, power, emptyDeck, null, field, null).CheckIfEnterable();
                }

                // Power just spent gives LackOfCurrentPower, the empty deck NoCharacterInDeck, and
                // a field closed and already counted a minute ago OutOfTime.
                Assert.Equal(new[] { Status.LackOfCurrentPower, Status.NoCharacterInDeck, Status.OutOfTime }, Check(now, now - 60));
                // The power spent two days ago is back.
                Assert.Equal(new[] { Status.NoCharacterInDeck, Status.DuringCounting }, Check(now - 2 * 86400, now + 3600));
            }
        }

        [Fact]
        public void RankMatchDrumsRefillTheBattlePowerUpToTheMaxAndABattleSpendsIt()
        {
            using (new MasterDataJobTests.Login())
            {
                // Two small drums (the shipped ConsumptionItemMaster 3), as a present gives them.
                InventoryModel.AddEntry(InventoryItemType.BattlePowerRecoverItem1, 3, 2);
                // The reference time is one RecoverInterval plus 60 s back, so one point has
                // recovered and Value starts at 1.
                var player = new UserDataEntry { BattlePowerReferencePointTime = DateUtil.UnixTimeAsSecs() - BattlePower.RecoverInterval - 60 };
                var power = new RmcBattlePowerModel(new BattlePower(player));
                var used = new List<int>();
                power.OnRecoverBattlePower += item => used.Add(item.RecoverAmount);
                Assert.Equal(1, power.Value);

                // As the drum button does (RmcRecoverBattlePowerButtonsController.OnTapRecoverBattlePowerButton).
                Assert.True(power.CanConsumeItemBP1);
                Assert.False(power.CanConsumeItemBP3);
                // Each call spends one of the two small drums and recovers its RecoverAmount of 1,
                // firing OnRecoverBattlePower; the third fails with no drum left, leaving 1 + 1 +
                // 1 = 3.
                Assert.True(power.ConsumeItem());
                Assert.True(power.ConsumeItem());
                Assert.False(power.ConsumeItem());
                Assert.Equal(new[] { 1, 1 }, used);
                Assert.Equal(3, power.Value);
                Assert.Equal(0u, power.RecoverBP1ItemModel.ItemAmount);

                // Spending all 3 points succeeds, a further point is refused at 0, and with the
                // drums gone no item can be consumed.
                Assert.True(power.Reduce(3));
                Assert.False(power.Reduce(1));
                Assert.False(power.CanConsumeItem);
            }
        }

        [Fact]
        public void PvpResultBannerHidesItselfForTheShippedEventThatNamesNoScenario()
        {
            using (new MasterDataJobTests.Login())
            {
                // The PvP event of the shipped masters (22001) has no scenario_id, so no name to show.
                var banner = new UnityEngine.GameObject("EventResultBanner").AddComponent<Landetix.GameComponent.WorldMap.EventResultBannerController>();
                banner.Initialize(new Landetix.Events.EventScheduleBuilder().BuildByEventID(22001));
                Assert.False(banner.gameObject.activeSelf);
            }
        }
    }
}
