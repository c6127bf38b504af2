using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.Inventory;
using TeldaRel;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The models' main jobs, each built from the Dao data the login puts in the heap.
    public class ModelJobTests
    {
        // Puts the daos the login would load in the heap (those not there yet) and takes them out again at the end.
        internal sealed class Heap : IDisposable
        {
            // What the heap held under each key before (null: nothing), put back at the end.
            private readonly Dictionary<string, object> before = new Dictionary<string, object>();

            public Heap(params TeldaRel.Transaction.Dao[] daos)
            {
                foreach (var dao in daos) { before[dao.DictionaryKey] = HeapManager.Get(dao.DictionaryKey); HeapManager.Add(dao.DictionaryKey, dao); }
            }

            public void Dispose()
            {
                foreach (var held in before)
                    if (held.Value == null) HeapManager.Remove(held.Key); else HeapManager.Add(held.Key, held.Value);
            }
        }

        // A new player created on a new game server stand-in (with the master data file, or the one given).
        internal static void NewPlayerOnServer(string master = null)
        {
            PlayerLoop.Reset();
            SakashoServer.Install(master);
            SakashoManager.CreateInstance();
            SakashoPlayer.CreatePlayer(json => { }, error => Assert.Fail(error.ToString()));
            PlayerLoop.Step();
        }

        // Steps frames a millisecond apart until done holds, at most the given time; the masters are parsed on the thread pool, so this waits for them too.
        internal static void Until(Func<bool> done, int milliseconds = 10000)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < milliseconds)
            {
                PlayerLoop.Step();
                System.Threading.Thread.Sleep(1);
            }
        }

        // Runs the job over the frames, at most the given time, and asserts that it succeeded.
        internal static void Run(IJob job, int milliseconds = 10000)
        {
            JobManager.Run(job);
            Until(() => job.IsDone, milliseconds);
            Assert.True(job.IsSuccess, job.ErrorObj?.ToString());
        }

        // A fresh login's read of the player data: every player Dao loaded again from the server, and the inventories built from them.
        internal static void LoadPlayerDataAgain(int milliseconds = 10000)
        {
            foreach (string key in TransactionSetting.PlayerClassFullNames) HeapManager.Remove(key);
            Run(HeapManager.CreateLoadPlayerDataJob(TransactionSetting.PlayerClassFullNames, "LoadPlayerDao", e => Assert.Fail(e.ToString())), milliseconds);
            InventoryModel.Initialize();
        }

        // The player's character 1 (10200022, with the columns given) alone in unit 1, slot 1 of the deck.
        internal static void OneCharacterInDeck(object deckId, params object[] columns)
        {
            var character = new List<object> { "id", 1, "character_id", 10200022 };
            character.AddRange(columns);
            TeldaRel.Transaction.Dao.GetInstance<UserCharacterData>().InsertEntry(new UserCharacterDataEntry(Row(character.ToArray())));
            TeldaRel.Transaction.Dao.GetInstance<UserDeckCharacterData>().InsertEntry(new UserDeckCharacterDataEntry(Row("id", 1, "deck_id", deckId, "unit_id", 1, "slot_id", 1, "user_character_id", 1)));
        }

        internal static Hashtable Row(params object[] pairs)
        {
            var row = new Hashtable();
            for (int i = 0; i < pairs.Length; i += 2) row[pairs[i]] = pairs[i + 1];
            return row;
        }

        internal static CityConstMaster StaminaInterval(long interval)
        {
            return new CityConstMaster(new ArrayList { Row("id", 1, "key", "stamina_recover_interval", "value", interval.ToString()) });
        }

        internal static RankMaster Ranks()
        {
            var rows = new ArrayList();
            int[] honors = { 0, 100, 300 };
            for (int rank = 1; rank <= honors.Length; rank++)
                rows.Add(Row("id", rank, "rank", rank, "required_honor", honors[rank - 1], "reward_gift_id", 0, "friends_limit", 10 + rank, "is_unlock", true));
            return new RankMaster(rows);
        }

        // A player's row as the login reads it from the server: full stamina, rank 1.
        internal static UserData Player()
        {
            return new UserData(new ArrayList { Row("id", 1, "name", "A", "stamina_current", 20, "stamina_max", 20, "stamina_updated_at", 0, "rank", 1, "honor", 0, "current_deck_id", 1) });
        }

        [Fact]
        public void ANewPlayerStartsWithTheInitialStaminaMoneyAndDeck()
        {
            using (new Heap(new UserData(new ArrayList()), Ranks(), StaminaInterval(100000)))
            {
                var user = new UserModel();
                Assert.Equal(2000, user.Money);
                Assert.Equal(20, user.StaminaMax);
                Assert.True(user.IsStaminaMax);
                Assert.Equal(30, user.DeckCostMax);
            }
        }

        [Fact]
        public void SpendingStaminaWhileItRecoversKeepsTheTimeRunningTowardTheNextPoint()
        {
            using (new Heap(Player(), Ranks(), StaminaInterval(100000)))
            {
                var user = new UserModel();
                Assert.False(user.ReduceStamina(21));
                long before = DateUtil.UnixTime();
                Assert.True(user.ReduceStamina(15));
                long after = DateUtil.UnixTime();
                long later = after + 250000;
                Assert.Equal(7, user.GetCurrentStamina(later));
                long next = user.GetStaminaRecoverTime(later);
                Assert.InRange(next, before + 300000, after + 300000);

                // A second spend, under way to the next point, keeps the clock where it stood.
                Assert.True(user.ReduceStamina(1));
                Assert.Equal(6, user.GetCurrentStamina(later));
                Assert.Equal(next, user.GetStaminaRecoverTime(later));
                Assert.Equal(next + 13 * 100000, user.GetStaminaFullRecoverTime(later));
            }
        }

        [Fact]
        public void RaisingTheMaxStaminaOfAFullPlayerStartsTheRecoveryFromNow()
        {
            using (new Heap(Player(), Ranks(), StaminaInterval(100000)))
            {
                var user = new UserModel();
                Assert.Equal(-1, user.GetStaminaRecoverTime());
                long before = DateUtil.UnixTime();
                user.StaminaMax = 25;
                long after = DateUtil.UnixTime();

                // Full since the epoch: none of that time counts toward the new points.
                Assert.Equal(20, user.GetCurrentStamina(after));
                Assert.InRange(user.GetStaminaFullRecoverTime(after), before + 500000, after + 500000);
                user.StaminaMax = 0;
                Assert.Equal(25, user.StaminaMax);
            }
        }

        [Fact]
        public void TheFacilityRewardsTakenAreKeptPerFacilityInThePlayersData()
        {
            using (new Heap(Player(), Ranks(), StaminaInterval(100000)))
            {
                var user = new UserModel();
                user.SetReceivedFacilityRewardLevel(3, 2);
                user.SetReceivedFacilityRewardLevel(4, 1);
                user.SetReceivedFacilityRewardLevel(3, 5);

                var again = new UserModel();
                Assert.Equal(5, again.GetReceivedFacilityRewardLevel(3));
                Assert.Equal(1, again.GetReceivedFacilityRewardLevel(4));
                Assert.Equal(0, again.GetReceivedFacilityRewardLevel(9));
                again.ResetReceivedFacilityRewards();
                Assert.Equal(0, user.GetReceivedFacilityRewardLevel(3));
            }
        }

        [Fact]
        public void HonorRaisesTheRankRefillsTheStaminaAndStopsAtTheLastRank()
        {
            using (new Heap(Player(), Ranks(), StaminaInterval(100000)))
            {
                var user = new UserModel();
                int rankUps = 0;
                user.RankUp += () => rankUps++;
                user.ReduceStamina(10);

                user.AddHonor(150);
                Assert.Equal(2, user.Rank);
                Assert.Equal(150, user.Honor);
                Assert.Equal(1, rankUps);
                Assert.True(user.IsStaminaMax);
                Assert.Equal(0.25f, user.GetHonorRate());
                Assert.Equal(12, user.CurrentFriendsLimit);

                user.AddHonor(1000);
                Assert.Equal(3, user.Rank);
                Assert.Equal(300, user.Honor);
                Assert.True(user.IsRankMax);
                Assert.Equal(2, rankUps);
            }
        }

        [Fact]
        public void GivenMaterialsStackOnTheHeldOnesAndANewKindOpensItsOwnStack()
        {
            var held = new UserEvolutionMaterialInventoryData(new ArrayList { Row("id", 1, "element_id", 5, "count", 2) });
            var master = new EvolutionMaterialMaster(new ArrayList { Row("id", 5, "name", "Stone"), Row("id", 6, "name", "Gem"), Row("id", 7, "name", "Ore") });
            using (new Heap(held, master))
            {
                var inventory = new EvolutionMaterialInventory();
                inventory.AddEntry(5, 3);
                inventory.AddEntry(6, 1);
                inventory.AddEntry(7, 4);
                inventory.AddEntry(6, 0xffff);

                var counts = new Dictionary<uint, uint>();
                inventory.Items.ForEach(item => counts[item.ItemData.ElementID] = item.Count);
                Assert.Equal(new Dictionary<uint, uint> { { 5, 5 }, { 6, 1 }, { 7, 4 } }, counts);
                Assert.Equal(10u, inventory.ItemCount);
            }
        }
    }
}
