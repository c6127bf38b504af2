/*
 * Tracks the next single point-threshold reward in an event: the point at which it is granted, how
 * many points remain and its gift. Initialize stores the event ID and computes from the given
 * point. FinishBattle recomputes after a win, using the IPvpUserStatus found on this object or its
 * children.
 */
using System.Collections.Generic;
using UnityEngine;
using TeldaRel.Transaction;
using TeldaRel.Localize;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Library.Boumaru;
using Landetix.Model.Item;
using Landetix.Model.Character;

namespace Landetix.GameComponent.Pvp.Model
{
	//==========================================================================
	//! 対戦イベントにおける次の得点報酬を表現するクラス
	public class PvpEventNextPointReward : GameBehaviour, IPvpNextPointReward
	{
		/// <summary>
		/// Null when no next reward exists; Gift then returns null.
		/// </summary>
		private GiftBundleListModel giftBandleListModel;

		public AbstractGiftModel Gift { 
			get {
				if(this.giftBandleListModel == null) {
					return null;
				}
				List<AbstractGiftModel> giftModels = this.giftBandleListModel.GetGiftList();
				if(giftModels.Count == 0) {
					return null;
				}
				// Only the first gift is exposed, and the bundle is built from a single gift ID.
				return giftModels[0];
			}			
		}
		public int? Point { get; private set; }
		public int? RemainingPoint { get; private set; }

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
		private void Setup(int currentPoint)
		{
			PvpEventPointRewardMaster pvpEventPointRewardMasterDao
				= HeapManager.Get(
						typeof(PvpEventPointRewardMaster).ToString()
					) as PvpEventPointRewardMaster;
			int minPoint = 0;
			// The search is given currentPoint + 1, and the found threshold comes back through
			// minPoint, which becomes Point. Example: at 120 points with a threshold of 150 found,
			// RemainingPoint is 30.
			PvpEventPointRewardMasterEntry pvpEventPointRewardMaster = pvpEventPointRewardMasterDao.FindNextByEventIDAndMinPoint(
				this.eventID,
				currentPoint + 1,
				out minPoint
			);
			this.giftBandleListModel = null;
			if(pvpEventPointRewardMaster != null) {
				List<uint> giftIDs = new List<uint>{ pvpEventPointRewardMaster.GiftID };
				GiftBundleListModelBuilder giftBandleListModelBuilder = new GiftBundleListModelBuilder();
				this.giftBandleListModel = giftBandleListModelBuilder.BuildByGiftIDs(giftIDs);

				this.Point = minPoint;
				this.RemainingPoint = Point - currentPoint; 
			} else {
				this.Point = null;
				this.RemainingPoint = null;
			}
		}
// --------------------------------------------------------------------------------
		/*!　戦闘終了時の呼び出し
		@param[in]　didUserWin    勝利したか
		 */
		public void FinishBattle(bool didUserWin)
		{
			// A loss leaves the previous reward values as they were.
			if(!didUserWin){
				return;
			}

			IPvpUserStatus userStatus =
				this.gameObject.GetComponentInChildren(typeof(IPvpUserStatus)) as IPvpUserStatus;
			this.Setup(userStatus.Point);
		}
// --------------------------------------------------------------------------------
	}
}
