/*
 * Finds the point range the player is working toward in an event and exposes that range's upper
 * point, the points still needed, the range number, its localized name and its gift list.
 * Initialize stores the event ID and calls Setup, which reads the range and reward masters from
 * HeapManager. Setup can be called again with a newer point to recompute everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel.Transaction;
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.Model.Item;

namespace Landetix.GameComponent.Pvp.Model
{
	//==========================================================================
	//! 対戦イベントにおける次の得点範囲報酬を表現するクラス
	public class PvpEventNextPointRangeReward : GameBehaviour, IPvpNextPointRangeReward
	{
		/// <summary>
		/// Null whenever Setup found no range or no gifts; Gifts then yields an empty list.
		/// </summary>
		private GiftBundleListModel giftBandleListModel;

		public List<AbstractGiftModel> Gifts {
			get {
				if(this.giftBandleListModel == null) {
					return new List<AbstractGiftModel>();
				}
				// A new list is built on each read, so callers can change it without touching the
				// bundle model's own list.
				return new List<AbstractGiftModel>(this.giftBandleListModel.GetGiftList());
			}			
		}
		/// <summary>
		/// Point, RemainingPoint and Range are null, and RangeName is empty, when no upcoming range
		/// has gifts.
		/// </summary>
		public int? Point { get; private set; }
		public int? RemainingPoint { get; private set; }
		public int? Range { get; private set; }
		public string RangeName { get; private set; }

		private int eventID;
// --------------------------------------------------------------------------------
		/*! 初期化
		*/
		public void Initialize(int eventID, int currentPoint)
		{
			this.eventID = eventID;
			this.Setup(currentPoint);
		}
// --------------------------------------------------------------------------------
		/*! 初期化
		*/
		public void Setup(int currentPoint)
		{
			PvpEventPointRangeMaster rangeMaster = 
						HeapManager.Get(typeof(PvpEventPointRangeMaster).ToString()) as PvpEventPointRangeMaster;
			List<PvpEventPointRangeMasterEntry> rangeMasterList = rangeMaster.FindAllByEventID(this.eventID);
			// Sorted ascending by Range so that each entry's upper bound can be taken from the
			// next entry's MinPoint.
			rangeMasterList.Sort(
				delegate(PvpEventPointRangeMasterEntry a, PvpEventPointRangeMasterEntry b) {
					return (int)a.Range - (int)b.Range;
				}
			);

			int? point = null;
			PvpEventPointRangeMasterEntry regionEntry = null;
			// A range's bound is the next entry's MinPoint - 1, or RewardPoint when set; the last
			// range has a bound only through RewardPoint. Example: ranges 1 (MinPoint 0), 2
			// (MinPoint 100) and 3 (MinPoint 300) at 150 points: range 1 has bound 99 and fails,
			// range 2 has bound 299 and passes, giving Point 299 and RemainingPoint 149.
			for(int i=0,max=rangeMasterList.Count-1;i<=max;i++)
			{
				PvpEventPointRangeMasterEntry rangeMaster_ = rangeMasterList[i];
				int? maxPoint = null;
				if(i < max) {
					maxPoint = rangeMasterList[i + 1].MinPoint - 1;
				}
				if(rangeMaster_.RewardPoint.HasValue) {
					maxPoint = rangeMaster_.RewardPoint.Value;;
				}

				// Strict less-than: a player sitting exactly on a bound moves on to the next
				// range.
				if(maxPoint.HasValue && (currentPoint < maxPoint.Value)) {
					regionEntry = rangeMaster_;
					point = maxPoint;
					break;
				}
			}

			List<uint> giftIDs = new List<uint>();
			if(regionEntry != null) {
				PvpEventPointRangeRewardMaster rewardMasterDao = HeapManager.Get(
																typeof(PvpEventPointRangeRewardMaster).ToString()
																) as PvpEventPointRangeRewardMaster;
				List<PvpEventPointRangeRewardMasterEntry> rewardMasterList = 
					rewardMasterDao.FindAllByEventIDAndRange(this.eventID, regionEntry.Range);
				if(rewardMasterList.Count > 0) {
					rewardMasterList.ForEach(delegate(PvpEventPointRangeRewardMasterEntry rewardMaster) {
						giftIDs.Add(rewardMaster.GiftID);
					});
				}
			}

			this.giftBandleListModel = null;
			// A range with no reward rows is treated the same as finding no range.
			if(regionEntry != null && giftIDs.Count > 0)
			{
				GiftBundleListModelBuilder giftBlBuilder = new GiftBundleListModelBuilder();
				this.giftBandleListModel = giftBlBuilder.BuildByGiftIDs(giftIDs);
				
				this.Point = point.Value;
				int? remainingPoint = this.Point != null ? this.Point - currentPoint: null;
				this.RemainingPoint = remainingPoint; 
				this.Range = regionEntry.Range;
				// The localized key is built from the range, e.g. range 2 reads
				// pvp.point_range.name.2.
				this.RangeName = Text.Get(
					string.Format("pvp.point_range.name.{0}", regionEntry.Range.ToString())
				);
			} else {
				this.Point = null;
				this.RemainingPoint = null;
				this.Range = null;
				this.RangeName = string.Empty;
			}
		}
	}

}
