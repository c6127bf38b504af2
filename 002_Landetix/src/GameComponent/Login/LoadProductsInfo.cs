/*
 * Builds job trees that load shop and gacha product data, and runs the purchase recovery sequence.
 * Jobs are built from ParallelJob and SerializeJob. Some helper objects fill their own
 * SerializeJob inside a coroutine job; that SerializeJob is placed after the coroutine in the same
 * serial parent, so requests are queued before they run. PurchaseRecoveryProcess is a coroutine
 * that starts one job at a time and waits a frame at a time until it is done. It checks purchase
 * status, runs recovery, refreshes data, syncs the mailbox, then claims purchased present-box
 * entries and syncs again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Master.Getter;
using Master = Landetix.Dao.MasterData;
using Landetix.TransactionObject;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Login;
using Landetix.Model;
using Landetix.GameComponent.Message;
using Landetix.Model.Gacha;

namespace Landetix.GameComponent.Login
{

    public class LoadProductsInfo
    {
        public LoadProductsInfo()
        {
        }

        /// <summary>
        /// Shop and gacha loading run side by side, and the caller runs the single returned job.
        /// </summary>
        public static IJob CreateProducts()
        {
            ParallelJob AllProducts = new ParallelJob("GetAllProductsInfo");

            AllProducts.AddJob(CreateGetShopProductsJob());
            AllProducts.AddJob(CreateGetGachaProductsJob());

            return AllProducts;
        }

        /// <summary>
        /// Drops cached gacha products, bought counts and item-set records from the heap so the
        /// rebuilt gacha job fetches them again instead of reusing stale entries.
        /// </summary>
        public static IJob RemoveGachaProductsCacheAndReload()
        {
            HeapManager.Remove(typeof(Landetix.Dao.MutableDao.GachaProductDao).FullName);
            HeapManager.Remove(typeof(Landetix.Dao.MutableDao.UserGroupedLotProductBoughtCount).FullName);
            HeapManager.Remove(SakashoGetLotItemSetRecord.ItemSetRecordKey);

            return CreateGetGachaProductsJob();
        }
        
        /// <summary>
        /// The first child is a coroutine that adds one transaction per name to
        /// gotLotItemSet.SerializeJob. That SerializeJob is the second child, so it is filled
        /// before it runs.
        /// </summary>
        public static IJob GetLotItemSetJob(string[] lotItemSetName)
        {
            SerializeJob job = new SerializeJob("GachaProducts::AfterGetInfo::ItemSet");
            var gotLotItemSet = new GotLotItemSet(lotItemSetName);
            job.AddJob(new Job(gotLotItemSet.GetLotItemSetRecord(),"GachaProducts::AfterGetInfo::ItemSet::CreateList"));
            job.AddJob(gotLotItemSet.SerializeJob);

            return job;
        }

        /// <summary>
        /// The In_App and Gem fetches share one communication object, so either failure shows the
        /// same dialog. The serial wrapper holds only this one parallel group.
        /// </summary>
        static private IJob CreateGetShopProductsJob()
        {
            ParallelJob ProductsGet = new ParallelJob("ShopProducts::Get");
            var comm = CreateTransactionCommunication();
            var in_appProduct = new GetProducts(CurrencyID.In_App, comm);
            var gemProduct = new GetProducts(CurrencyID.Gem, comm);
            ProductsGet.AddJob(new Job(in_appProduct.Do(), "ShopProducts::Get::In_App"));
            ProductsGet.AddJob(new Job(gemProduct.Do(), "ShopProducts::Get::Gem"));

            SerializeJob Job = new SerializeJob("ShopProducts");
            Job.AddJob(ProductsGet);

            return Job;
        }

        /// <summary>
        /// Builds a communication with only an error callback. Any failure shows a dialog whose OK
        /// returns to the title scene.
        /// </summary>
        private static TransactionCommunication CreateTransactionCommunication()
        {
            var ErrorCallBack = new Action<TransactionError>((transactionError) =>
            {
                var defaultMessage = Text.Get("error.default_error_message");

                var errorMessage = Text.Get("shop.getproduct_STORE_SERVER_ERROR_GooglePlay");

                // A store server error from the product list call shows a store-specific text. Any
                // other error shows the server message and code.
                if (transactionError.ApiCode == SakashoApiCode.SHOP_PRODUCTS_GET &&
                    transactionError.ErrorId == SakashoErrorId.STORE_SERVER_ERROR)
                {
                    //GPS表示
                    errorMessage = Text.Get("shop.getproduct_STORE_SERVER_ERROR_GooglePlay");
                }
                else
                {
                    errorMessage = Text.Get("error.return_to_title",
                                        transactionError.ErrorMessage,
                                        transactionError.ErrorCode.ToString());
                }

                Action OnOk = () =>
                {

                    // IsOpeningStore is false and CauseErrorCode is left null for this return.
                    var titleSceneParam = new TitleSceneParam(transactionError.ReturnToTitleType, transactionError.ErrorId, false);
                    SceneSwitcher.SwitchScene(Scenes.Title, titleSceneParam);
                };

                AlertDialog.OpenOk(null, defaultMessage, errorMessage, OnOk);
            }
            );

            // Success, retry and swallow slots are null, so those outcomes get no handling from
            // this object.
            return new TransactionCommunication(null, null, ErrorCallBack, null, null, null);
        }

        /// <summary>
        /// Phase one fetches eight product lists in parallel: normal lots in Gem, Gold, Ticket and
        /// TimeLimitedTicket, and box lots in Gem, Gold and two box ticket currencies. Phase two
        /// runs after it, because both are children of one serial job.
        /// </summary>
        private static IJob CreateGetGachaProductsJob()    //ガシャ商品のみ
        {
            var Job = new SerializeJob("GachaProducts");

            ParallelJob GetProductsInfo = new ParallelJob("GachaProducts::GetInfo");
            var NormalLotGemProducts = new GetNormalLotProducts(CurrencyID.Gem);
            GetProductsInfo.AddJob(new Job(NormalLotGemProducts.Do(),"GachaProducts::GetInfo::NormalLot.Gem"));
            var NormalLotGoldProducts = new GetNormalLotProducts(CurrencyID.Gold);
            GetProductsInfo.AddJob(new Job(NormalLotGoldProducts.Do(), "GachaProducts::GetInfo::NormalLot.Gold"));
            var NormalLotTicketProducts = new GetNormalLotProducts(CurrencyID.Ticket);
            GetProductsInfo.AddJob(new Job(NormalLotTicketProducts.Do(),"GachaProducts::GetInfo::NormalLot.Ticket"));
            var NormalLotTimeLimitedTicketProducts = new GetNormalLotProducts(CurrencyID.TimeLimitedTicket);
            GetProductsInfo.AddJob(new Job(NormalLotTimeLimitedTicketProducts.Do(), "GachaProducts::GetInfo::NormalLot.TimeLimitedTicket"));

            var BoxLotGemProducts = new GetBoxLotProducts(CurrencyID.Gem);
            GetProductsInfo.AddJob(new Job(BoxLotGemProducts.Do(), "GachaProducts::GetInfo::BoxLot.Gem"));
            var BoxLotGoldProducts = new GetBoxLotProducts(CurrencyID.Gold);
            GetProductsInfo.AddJob(new Job(BoxLotGoldProducts.Do(), "GachaProducts::GetInfo::BoxLot.Gold"));
            var BoxLotTicketProducts = new GetBoxLotProducts(CurrencyID.BoxGachaTicket);
            GetProductsInfo.AddJob(new Job(BoxLotTicketProducts.Do(), "GachaProducts::GetInfo::BoxLot.Ticket"));
            var BoxLotTimeLimitedTicketProducts = new GetBoxLotProducts(CurrencyID.BoxGachaTicket_2nd);
            GetProductsInfo.AddJob(new Job(BoxLotTimeLimitedTicketProducts.Do(), "GachaProducts::GetInfo::BoxLot.Ticket"));

            Job.AddJob(GetProductsInfo);

            ParallelJob AfterGetInfo = new ParallelJob("GachaProducts::AfterGetInfo");

            // Same fill-then-run pattern: Get reads the banners that phase one made available and
            // queues the bought-count requests into getBoughtCountList.SerializeJob, which runs
            // next.
            SerializeJob getGroupedLotProductBoughtCount = new SerializeJob("GachaProducts::AfterGetInfo::BoughtCount");
            GetGroupedLotProductBoughtCount getBoughtCountList = new GetGroupedLotProductBoughtCount();
            getGroupedLotProductBoughtCount.AddJob(new Job(getBoughtCountList.Get(),"GachaProducts::AfterGetInfo::BoughtCount::CreateList"));
            getGroupedLotProductBoughtCount.AddJob(getBoughtCountList.SerializeJob);
            AfterGetInfo.AddJob(getGroupedLotProductBoughtCount);

            Job.AddJob(AfterGetInfo);

            return Job;
        }

        /// <summary>
        /// 課金通貨回復処理を行います
        /// </summary>
        /// <returns></returns>
        public static IEnumerator PurchaseRecoveryProcess()
        {
            //状態取得
            var statusTransaction = new SakashoGetPurchasingStatus();
            // Each step starts a job through JobManager and yields one frame at a time until
            // IsDone, so the steps run strictly in sequence.
            var statusRequestJob = new TransactionJob(statusTransaction, "PurchaseRecoveryProcess");
            JobManager.Run(statusRequestJob);
            while (statusRequestJob.IsDone == false)
            {
                yield return null;
            }

            //リカバリ実行
            if (statusTransaction.IsTransactionExist == true)
            {
                //確認
                var recoverDlg = AlertDialog.OpenOk(null, Text.Get("shop.recovery_confirm_title"), Text.Get("shop.recovery_confirm"), null);
                // The confirm dialog has only OK, so recovery starts when it closes whatever the
                // player does.
                while (recoverDlg.IsOpen == true)
                {
                    yield return null;
                }

                var recoveryTransaction = new SakashoPurchaseRecovery();
                var recoveryRequestJob = new TransactionJob(recoveryTransaction, "PurchaseRecoveryProcess");
                JobManager.Run(recoveryRequestJob);
                while (recoveryRequestJob.IsDone == false)
                {
                    yield return null;
                }

                // Failed product IDs are joined with a trailing space each, for example "p1 p2 ",
                // and shown in one message.
                if (recoveryTransaction.RecoveryFailedProducts.Count > 0)
                {
                    string failedProductID = string.Empty;
                    foreach (var info in recoveryTransaction.RecoveryFailedProducts)
                    {
                        failedProductID += info.ProductID + " ";
                    }
                    var dlg = AlertDialog.OpenOk(null, Text.Get("shop.cannot_recovery_title"), Text.Get("shop.cannot_recovery", failedProductID), null);
                    while (dlg.IsOpen == true)
                    {
                        yield return null;
                    }
                }

                //UserModel再取得
                var update = HeapManager.UpdateDirtyDao(false);
                // Refreshes dirty data after recovery so the user model reflects recovered
                // currency before the mailbox sync.
                while (update.IsDone == false)
                {
                    yield return null;
                }
            }

            //メールボックス同期
            IJob syncMailBox = new Job(MessageTransaction.SyncMailbox(false, null), "RecoverySyncMailBox");
            // The mailbox is synced whether or not recovery ran, so the present box below is
            // current.
            JobManager.Run(syncMailBox);
            while (syncMailBox.IsDone == false)
            {
                yield return null;
            }

            //購入アイテムを受け取り
            var inventoryIds = new List<int>();
            var presentBox = HeapManager.Get(typeof(Landetix.Dao.MutableDao.UserPresentBox).ToString()) as Landetix.Dao.MutableDao.UserPresentBox;
            presentBox.ForEachEntry<Landetix.Dao.MutableDao.UserPresentBoxEntry>(entry =>
            {
                // Skips entries already received and any whose InventoryType is neither 100 nor
                // 108; only those two types are claimed here.
                if (entry.IsReceived || (entry.InventoryType != 100u && entry.InventoryType != 108u))
                {
                    return;
                }

                bool isReceivable = true;
                // An entry counts as received only if its name maps to an item type and
                // InventoryModel.AddEntry accepts it; otherwise it stays in the box.
                var itemType = InventoryItemType.Convert(entry.ItemName, entry.ItemValue);
                if (itemType == null)
                {
                    isReceivable = false;
                }
                else if (InventoryModel.AddEntry(itemType, entry.ItemValue, entry.ItemCount) == null)
                {
                    isReceivable = false;
                }

                if (isReceivable)
                {
                    // The ID is collected for the server update, and Receive marks the local
                    // entry.
                    inventoryIds.Add((int)entry.ID);
                    entry.Receive();
                    // Capacity purchases also raise the user model's purchased capacity count by
                    // the entry's ItemCount.
                    if (itemType == InventoryItemType.SoldierCapacity)
                    {
                        var userModel = ModelFacade.Get<UserModel>();
                        userModel.PurchasedCharacterCapacityCount += entry.ItemCount;
                    }
                }
            });

            // Only when something was claimed are the IDs sent through UpdateDirtyDao and the
            // mailbox synced again to reflect the removals.
            if (inventoryIds.Count > 0)
            {
                var request = HeapManager.UpdateDirtyDao(false, inventoryIds.ToArray());
                while (request.IsDone == false)
                {
                    yield return null;
                }

                IJob resyncMailBox = new Job(MessageTransaction.SyncMailbox(false, null), "RecoverySyncMailBox");
                JobManager.Run(resyncMailBox);
                while (resyncMailBox.IsDone == false)
                {
                    yield return null;
                }
            }

            yield break;
        }

        /// <summary>
        /// Turns the group keys of valid portal banners into bought-count requests, at most
        /// GroupKeyMaxCount keys per request, queued into SerializeJob.
        /// </summary>
        private class GetGroupedLotProductBoughtCount
        {
            protected readonly int GroupKeyMaxCount = 5;

            public GetGroupedLotProductBoughtCount()
            {
                this.SerializeJob = new SerializeJob("GachaProducts::AfterGetInfo::BoughtCount::Get");
            }
            public SerializeJob SerializeJob { get; private set; }

            public IEnumerator Get()
            {
                //グループキーを抽出
                List<int> gachaProductGroupKeys = new List<int>();
                var gachaModel = ModelFacade.Get<GachaModel>();
                // With no banners, no requests are queued and SerializeJob stays empty.
                var bannerEntries = gachaModel.GetAllValidPeriodPortalBanner();
                if (bannerEntries == null)
                    yield break;

                // Removes duplicate keys and keeps them in the order first seen.
                foreach (var entry in bannerEntries)
                {
                    if (!gachaProductGroupKeys.Contains(entry.GroupKey))
                    {
                        gachaProductGroupKeys.Add(entry.GroupKey);
                    }
                }

                //通信用に分割して通信タスクを作る
                int gachaProductGroupKeysCount = gachaProductGroupKeys.Count;
                int index = 0;
                // Chunk trace for 12 keys: first getCount 5 at index 0, then 7 left, 5 at index 5,
                // then 2 left, 2 at index 10, then -3 ends the loop. With zero keys, no request is
                // made.
                while (gachaProductGroupKeysCount > 0)
                {
                    int getCount = GroupKeyMaxCount;
                    if (gachaProductGroupKeysCount < GroupKeyMaxCount)
                    {
                        getCount = gachaProductGroupKeysCount;
                    }

                    var groupKeysForCommunication = gachaProductGroupKeys.GetRange(index, getCount);
                    var job = new TransactionJob(new SakashoGetGroupedLotProductBoughtCount(groupKeysForCommunication.ToArray()), "GachaProducts::AfterGetInfo::BoughtCount::Get::Transaction");
                    SerializeJob.AddJob(job);

                    gachaProductGroupKeysCount -= GroupKeyMaxCount;
                    index += GroupKeyMaxCount;
                }

                // Yields once after queuing; the requests themselves run when SerializeJob runs.
                yield return null;
            }
        }

        /// <summary>
        /// アイテムセットレコードを取得するタスク
        /// </summary>
        private class GotLotItemSet
        {
            /// <summary>
            /// Names whose item-set records are fetched, one request per name in array order.
            /// </summary>
            string[] itemSetName;
            /// <summary>
            /// Private, so an instance always gets its names and SerializeJob through the public
            /// constructor.
            /// </summary>
            private GotLotItemSet()
            {
            }
            public GotLotItemSet(string[] itemSetName)
            {
                this.SerializeJob = new SerializeJob("GachaProducts::AfterGetInfo::ItemSet::Get");
                this.itemSetName = itemSetName;
            }

            public SerializeJob SerializeJob { get; private set; }

            public IEnumerator GetLotItemSetRecord()
            {
                // An empty array queues nothing, leaving SerializeJob empty.
                foreach(var name in itemSetName)
                {
                    var transaction = new SakashoGetLotItemSetRecord(name);
                    var getItemSetJob = new TransactionJob(transaction, "GachaProducts::AfterGetInfo::ItemSet::Get::" + name);
                    SerializeJob.AddJob(getItemSetJob);
                }
                yield return null;
            }
        }
    }
}
