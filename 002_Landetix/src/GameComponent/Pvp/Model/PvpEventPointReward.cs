/*
 * Collects the fixed point rewards a PvP event grants when a player's total rises, and gives them.
 * Initialize asks the reward master for entries between lastPoint + 1 and point. It builds a gift
 * bundle from their gift IDs and leaves the bundle null when nothing matches. Gifts returns a copy
 * of the bundle's gift list, and Give grants the bundle and sends one item log per gift.
 */
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using Landetix.Model.City;
using Landetix.Model.Deck;
using Landetix.Model.Item;
using Landetix.Model.Scenario;
using System.Collections.Generic;
using TeldaRel.Transaction;
using UnityEngine;
using Landetix.HadoopLogs;

namespace Landetix.GameComponent.Pvp.Model
{
    /// <summary>
    /// Pvp point reward.
    /// </summary>
    public class PvpEventPointReward : GameBehaviour, IPvpPointReward
    {
        public PvpEventPointReward()
        {
        }

        /// <summary>
        /// ギフト
        /// </summary>
        /// <value>The gifts.</value>
        public List<AbstractGiftModel> Gifts
        {
            get
            {
                return giftBandleListModel == null ? new List<AbstractGiftModel>() : new List<AbstractGiftModel>(giftBandleListModel.GetGiftList());
            }
        }
        //ギフトのバンドル
        Landetix.Model.Item.GiftBundleListModel giftBandleListModel;

        /// <summary>
        /// 初期化する
        /// </summary>
        public void Initialize(int eventID, int point, int lastPoint)
        {
            //前回と比べて判定にひっかかったリストを取得
            PvpEventPointRewardMaster pvpEventPointRewardMasterDao = (PvpEventPointRewardMaster)HeapManager.Get(typeof(PvpEventPointRewardMaster).ToString());
			// Passed by ref to the lookup; its filled value is not used afterwards.
			List<int> rewardPoints = null;
            // Searches lastPoint + 1 to point so a reward at lastPoint is not granted again; for
            // example, 50 to 80 searches 51 through 80. If point did not rise, nothing is queried.
            var rewardEntries = (lastPoint < point 
						         ? pvpEventPointRewardMasterDao.FindAllByEventIDAndMinPointAndMaxPoint(eventID, (lastPoint + 1), point, ref rewardPoints)
						         : new List<PvpEventPointRewardMasterEntry>());

            //ギフトを作る
            giftBandleListModel = null;
            // Reset just above, so a repeated Initialize with no matches leaves no bundle.
            if (rewardEntries.Count > 0)
            {
                List<uint> giftIDs = new List<uint>();
                rewardEntries.ForEach(rewardMaster =>
                {
                    giftIDs.Add(rewardMaster.GiftID);
                });

                GiftBundleListModelBuilder giftbundleListModelBuilder = new GiftBundleListModelBuilder();
                giftBandleListModel = giftbundleListModelBuilder.BuildByGiftIDs(giftIDs);
            }
        }

        /// <summary>
        /// ギフトを付与してトランザクション退避
        /// </summary>
        public void Give()
        {
            // Does nothing without a bundle; the log is sent only after the gifts are given.
            if (giftBandleListModel != null)
            {
                giftBandleListModel.Give();
                SendHadoopLog();
            }
        }

        /// <summary>
        /// Hadooplogを送信
        /// </summary>
        void SendHadoopLog()
        {
            if (giftBandleListModel == null)
            {
                return;
            }

            List<AbstractGiftModel> abstractGifts = giftBandleListModel.GetGiftList();
            // One GetItemLog per gift, tagged as a PVP_PRIZE source.
            abstractGifts.ForEach(gift =>
                {
                    GetItemLog getItemLog = new GetItemLog((int)gift.ItemType.TypeID, (int)gift.ElementID, GetItemLog.ItemFromType.PVP_PRIZE, (int)gift.Amount, gift.ItemModel.ItemName);
                    getItemLog.Send();
                });
        }
    }
}
