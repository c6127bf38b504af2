/*
 * Banner that shows the player's war-field ticket count. The ticket item is fetched lazily from
 * the inventory model, and Current reads its count or 0. Start can draw the number immediately and
 * registers for ticket-update events. OnDestroy removes that handler, so every update after Start
 * redraws through Rebuild until the object is destroyed.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Other
{
    // 戦場チケット表示バナー
    [RequireComponent(typeof(UIWidget))]
    public class WarFieldTicketInfoBanner : GameBehaviour
    {
        #region InGameInsupectorParameter
        // カウント表示
        [SerializeField]
        private UINumber warFieldTicketCountNumber;
        #endregion

		private IInventoryItem warFieldTicketItem;
		public IInventoryItem WarFieldTicketItem {
			get{
				// Once found, the item is cached; while it is null, every access asks the
				// inventory model again.
				if(warFieldTicketItem == null){
					warFieldTicketItem = InventoryModel.WarFieldTicket();
				}
				return warFieldTicketItem;
			}
		}

		// 現在戦場チケット
		public int Current {
			// The count is cast to int.
			get { return (int)( WarFieldTicketItem != null ? WarFieldTicketItem.Count : 0); }
		}

		#region Inspector
		// Start時に初期化するか
		[SerializeField]
		private bool isInitializeAtStart = true;
		#endregion
	
		/// <summary>
		/// 始めの時点での処理.
		/// 最初に呼ばれるので、データのセットアップを行う。
		/// </summary>
		private void Start()
		{
			// With isInitializeAtStart off, the number is first drawn on the next ticket-update
			// event or an explicit Rebuild call.
			if (this.isInitializeAtStart) this.Rebuild();
			//戦場チケット変化時のイベントを登録する
			InventoryModifiedEvent.AddHandler (InventoryModifiedEvent.EventType.WarFieldTicketUpdated, this.OnWarFieldTicketChanged);
		}

		/// <summary>
		/// オブジェクトが死ぬ時に呼ばれる
		/// ウインドウが閉じた時もここにくる。
		/// </summary>
		private void OnDestroy() {
				//戦場チケット変化時のイベントを削除する
				InventoryModifiedEvent.RemoveHandler (InventoryModifiedEvent.EventType.WarFieldTicketUpdated, this.OnWarFieldTicketChanged);
		}


		/// <summary>
		/// 現在値の更新
		/// </summary>
		public void Rebuild()
		{
			// Like Current, this shows 0 when no ticket item exists.
			if(this.warFieldTicketCountNumber != null) this.warFieldTicketCountNumber.Number = this.Current;
		}

		/// <summary>
		/// 戦場チケット情報が変更された
		/// </summary>
		private void OnWarFieldTicketChanged() {
				// Re-reads Current from the cached item, so the displayed number follows the
				// item's latest count.
				this.Rebuild ();
		}
    }
}
