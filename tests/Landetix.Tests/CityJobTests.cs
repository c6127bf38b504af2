/*
 * Tests two gacha paths. In the first, a gem draw goes through GachaPurchaseManager to a test
 * player on the server and is driven frame by frame with PlayerLoop.Step. In the second,
 * GachaModel picks a step-up label from fluctuation master rows and the player's bought count. The
 * first test writes its own master file and swaps the shared error-dialog hook, then restores it.
 * The second runs inside a ModelJobTests.Heap that holds only the masters it is given.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Model.Gacha;
using Landetix.GameComponent.Gacha;
using Landetix.TransactionObject;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The city's main jobs: a gacha draw sent to the game server, the step-up gacha's product.
    [Collection("Engine loop")]
    public class CityJobTests
    {
        [Fact]
        public void AGemDrawThePlayerCannotPayIsRefusedAndLeavesNoResult()
        {
            string master = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "landetix-gacha.json");
            // The player starts with 4 of currency 100, but product 7 costs 5 of it, so a draw of
            // that product cannot be paid.
            System.IO.File.WriteAllText(master, "{\"master\": {}, \"sakasho\": {\"assetRevision\": \"1\", \"masterRevision\": 1, \"initialBalances\": {\"100\": 4}, \"inventories\": [], \"loginBonuses\": [],"
                + " \"products\": [{\"id\": 7, \"currency_id\": 100, \"price\": 5, \"product_type\": 1, \"items\": [{\"item_name\": \"lot\", \"item_value\": 0, \"item_count\": 1, \"item_type\": 2}]}]}}");
            ModelJobTests.NewPlayerOnServer(master);
            var refusals = new List<TransactionError>();
            // Records each refusal and confirms at once, so the failure callback runs without
            // anyone answering a dialog. The hook is shared by every test, so the finally block
            // must set it back to null.
            TransactionManager.PopSwallowDialog = (error, onConfirm) => { refusals.Add(error); onConfirm(); };
            try
            {
                int paid = 0, refused = 0;
                GachaPurchaseManager.PurchaseGacha(7, CurrencyID.Gem, 1, () => paid++, () => refused++);
                // Stops at the first refusal or after 20 frames, so a request that never returns
                // fails the asserts instead of hanging the test.
                for (int frame = 0; frame < 20 && refused == 0; frame++) PlayerLoop.Step();

                Assert.Equal(0, paid);
                Assert.Equal(1, refused);
                Assert.Equal(SakashoErrorId.INSUFFICIENT_CURRENCY, Assert.Single(refusals).ErrorId);
                Assert.Null(HeapManager.Get(typeof(Landetix.Dao.MutableDao.GachaResultDao).ToString()));
            }
            finally
            {
                TransactionManager.PopSwallowDialog = null;
            }
        }

        [Fact]
        public void AStepUpGachaOffersTheStepOfTheNextDrawAndRepeatsItsLastStepAfterTheOneOffs()
        {
            // These rows are group 9 in class 1. Row 2 labels purchase 1 as First and row 3 labels
            // purchases 2 to 3 as Second. Row 1 is the repeating Normal step from purchase 1
            // onward.
            var steps = new GachaProductFluctuationsMaster(new ArrayList {
                ModelJobTests.Row("id", 1, "class", 1, "gacha_type", (int)GachaType.GemTen, "group_key", 9, "product_label", (int)ProductLabel.GemTenNormal, "min_purchase_times", 1, "is_repeat", true, "purchase_times", 1),
                ModelJobTests.Row("id", 2, "class", 1, "gacha_type", (int)GachaType.GemTen, "group_key", 9, "product_label", (int)ProductLabel.GemTenFirst, "min_purchase_times", 1, "max_purchase_times", 1, "purchase_times", 1),
                ModelJobTests.Row("id", 3, "class", 1, "gacha_type", (int)GachaType.GemTen, "group_key", 9, "product_label", (int)ProductLabel.GemTenSecond, "min_purchase_times", 2, "max_purchase_times", 3, "purchase_times", 2) });
            var bought = new UserGroupedLotProductBoughtCount(new ArrayList { ModelJobTests.Row("id", 1, "group_key", 9, "bought_quantity", 0) });
            using (new ModelJobTests.Heap(steps, bought, new GachaPortalBannerMaster(new ArrayList()), new GachaFeatureCharacterMaster(new ArrayList()),
                new GachaResultMovieLotteryMaster(new ArrayList()), new GachaCampaignBannerMaster(new ArrayList())))
            {
                var gacha = new GachaModel();
                var offered = new List<ProductLabel>();
                for (int draws = 0; draws < 5; draws++)
                {
                    // With this many draws already bought, the next draw is number draws+1. So 0
                    // gives First, 1 and 2 give Second, and 3 and 4 fall past the one-off steps
                    // and give Normal.
                    gacha.SetLotProductBoughtQuantity(9, draws);
                    offered.Add(gacha.GetProductLabel(1, GachaType.GemTen));
                }

                Assert.Equal(new[] { ProductLabel.GemTenFirst, ProductLabel.GemTenSecond, ProductLabel.GemTenSecond, ProductLabel.GemTenNormal, ProductLabel.GemTenNormal }, offered);
                // No row has class 2, so a request for that class gives Invalid.
                Assert.Equal(ProductLabel.Invalid, gacha.GetProductLabel(2, GachaType.GemTen));
            }
        }
    }
}
