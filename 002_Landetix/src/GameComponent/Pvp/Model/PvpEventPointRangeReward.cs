/*
 * Works out which point-range reward tiers a player crossed in a PvP event, going from lastPoint
 * to point, and prepares their gifts. Initialize loads the event's ranges, sorts them, gives each
 * a threshold and keeps the ranges whose threshold lies in (lastPoint, point]. It then gathers the
 * gift IDs for those ranges and builds a gift bundle, plus the highest crossed range and its
 * localized name. Gifts exposes a copy of the bundle's list, and Give grants the bundle and sends
 * one item log per gift. Both return or do nothing until Initialize has built a bundle.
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
using System;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.HadoopLogs;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Model
{
	/// <summary>
	/// Pvp point range reward.
	/// </summary>
	public class PvpEventPointRangeReward : GameBehaviour, IPvpPointRangeReward
	{
        public PvpEventPointRangeReward()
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
                // A new list on each call, so callers can change it without touching the bundle;
                // it is empty when no bundle exists.
                return giftBandleListModel == null ? new List<AbstractGiftModel>() : new List<AbstractGiftModel>(giftBandleListModel.GetGiftList());
            }
        }

        /// <summary>
        /// 範囲
        /// </summary>
        /// <value>The range.</value>
        public int? Range
        {
            get;
            private set;
        }

        /// <summary>
        /// 範囲名
        /// </summary>
        /// <value>The name of the range.</value>
        public string RangeName
        {
            get;
            private set;
        }

        //ギフトのバンドル
        Landetix.Model.Item.GiftBundleListModel giftBandleListModel;

        /// <summary>
        /// 初期化する
        /// </summary>
        public void Initialize(int eventID, int point, int lastPoint)
        {
			//前回と比べて変化した範囲値リストを作る
			PvpEventPointRangeMaster pvpEventPointRangeMasterDao = (PvpEventPointRangeMaster)HeapManager.Get(typeof(PvpEventPointRangeMaster).ToString());
			var pointRangeEntries = pvpEventPointRangeMasterDao.FindAllByEventID(eventID);

			//範囲で低い順にする
			pointRangeEntries.Sort((PvpEventPointRangeMasterEntry a, PvpEventPointRangeMasterEntry b) =>
			    {
					// Sorts ascending by Range, so later entries are higher tiers.
					return a.Range - b.Range;
			    });

			List<int> changedRewardRanges = new List<int>();
			// i is fixed at the last index, and index walks every entry from 0 to i.
			for (int i = (pointRangeEntries.Count - 1), index = 0; index <= i; ++index)
			{
				PvpEventPointRangeMasterEntry pointRangeEntry = pointRangeEntries[index];

				int? point_ = null; 
				// By default the threshold is one below the next range's MinPoint, the top point
				// of this range; for example, a next MinPoint of 100 gives 99.
				if (index < i)
				{
                    point_ = (pointRangeEntries[index + 1].MinPoint - 1);
				}

				// RewardPoint overrides the default, and the last range has no next range, so it
				// only counts when RewardPoint is set.
				if (pointRangeEntry.RewardPoint.HasValue)
				{
					point_ = pointRangeEntry.RewardPoint.Value;
				}

                // For example, lastPoint 90 and point 120 with threshold 99 satisfy 90 < 99 <=
                // 120, so the range is crossed. A threshold equal to lastPoint was already passed
                // last time and is not counted again.
                if (point_.HasValue &&
                    (lastPoint < point_.Value && point_.Value <= point))
				{
					changedRewardRanges.Add(pointRangeEntry.Range);
				}
			}

            //ギフトを作る
			PvpEventPointRangeRewardMaster pointRangeRewardMasterDao = (PvpEventPointRangeRewardMaster)HeapManager.Get(typeof(PvpEventPointRangeRewardMaster).ToString());

			List<uint> giftIDs = new List<uint>();
			// Crossing several ranges in one step adds the gifts of all of them.
			changedRewardRanges.ForEach(rewardRange =>
			    {
					var pointRangeRewardEntries = pointRangeRewardMasterDao.FindAllByEventIDAndRange(eventID, rewardRange);

					if (pointRangeRewardEntries.Count > 0)
					{
						pointRangeRewardEntries.ForEach(rewardMaster =>
						    {
							    giftIDs.Add(rewardMaster.GiftID);
						    });
					}
			    });

            // Reset so a repeated Initialize does not keep an earlier bundle.
            giftBandleListModel = null;
            if (giftIDs.Count > 0)
			{
				 GiftBundleListModelBuilder giftbundleListModelBuilder = new GiftBundleListModelBuilder();
			     giftBandleListModel = giftbundleListModelBuilder.BuildByGiftIDs(giftIDs);

				// The ranges were added in ascending order, so the last one is the highest
				// crossed.
				Range = changedRewardRanges[changedRewardRanges.Count - 1];
				// Range 3, for example, looks up the key "pvp.point_range.name.3".
				RangeName = ((TeldaRel.Localize.Text.Get(string.Format("pvp.point_range.name.{0}", Range.ToString()))));
			}
			else
			{
				// Also reached when ranges were crossed but none had reward entries.
				Range = null;
				RangeName = string.Empty;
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
