using System.Collections.Generic;
using Landetix.GameComponent.Gacha;
using Landetix.TransactionObject;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The city's main jobs: a gacha draw sent to the game server.
    [Collection("Engine loop")]
    public class CityJobTests
    {
        [Fact]
        public void AGemDrawThePlayerCannotPayIsRefusedAndLeavesNoResult()
        {
            string master = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "landetix-gacha.json");
            System.IO.File.WriteAllText(master, "{\"master\": {}, \"sakasho\": {\"assetRevision\": \"1\", \"masterRevision\": 1, \"initialBalances\": {\"100\": 4}, \"inventories\": [], \"loginBonuses\": [],"
                + " \"products\": [{\"id\": 7, \"currency_id\": 100, \"price\": 5, \"product_type\": 1, \"items\": [{\"item_name\": \"lot\", \"item_value\": 0, \"item_count\": 1, \"item_type\": 2}]}]}}");
            PlayerLoop.Reset();
            SakashoServer.Install(master);
            SakashoManager.CreateInstance();
            SakashoPlayer.CreatePlayer(json => { }, error => Assert.Fail(error.ToString()));
            PlayerLoop.Step();
            var refusals = new List<TransactionError>();
            TransactionManager.PopSwallowDialog = (error, onConfirm) => { refusals.Add(error); onConfirm(); };
            try
            {
                int paid = 0, refused = 0;
                GachaPurchaseManager.PurchaseGacha(7, CurrencyID.Gem, 1, () => paid++, () => refused++);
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
    }
}
