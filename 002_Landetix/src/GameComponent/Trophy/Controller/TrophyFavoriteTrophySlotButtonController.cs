/*
 * Shows one favorite trophy slot and reports clicks. Initialize sets the slot ID and click handler
 * and clears the slot to an empty icon. Setup swaps in new item data and redraws only when the
 * reference actually changes. A click passes this controller to the handler, so the receiver can
 * read SlotID and TrophyItemData.
 */
using System;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using UniRx.Triggers;

namespace Landetix.GameComponent.Trophy.Controller {
    /// <summary>
    /// <see cref="Landetix.GameComponent.Trophy.UI.TrophyFavoriteTrophySlotList" />リストのアイテムのコントローラです。
    /// </summary>
    public class TrophyFavoriteTrophySlotButtonController : GameBehaviour {
        /// <summary>
        /// The icon that UpdateButtonView redraws from the current item data.
        /// </summary>
        [UnityEngine.SerializeField]
        TrophyItemIcon trophyItemIcon;

        /// <summary>
        /// 現在設定されているアイテムデータ
        /// </summary>
        ITrophyItemData trophyItemData;

        /// <summary>
        /// 今設定されているアイテムのスロットID
        /// </summary>
        public byte SlotID { get; private set; }

        /// <summary>
        /// 現在設定されているアイテムデータです。
        /// </summary>
        public ITrophyItemData TrophyItemData { get { return this.trophyItemData; } }

        /// <summary>
        /// ボタンが押された時に呼ばれます。
        /// </summary>
        Action<TrophyFavoriteTrophySlotButtonController> onClickButton;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="slotID">設定するスロットID</param>
        /// <param name="onClickButton">ボタンが押された時に呼ばれるラムダ</param>
        public void Initialize(byte slotID, Action<TrophyFavoriteTrophySlotButtonController> onClickButton) {
            // SlotID can be set only here, so it is fixed for each Initialize call.
            SlotID = slotID;
            this.onClickButton = onClickButton;

            // Clearing the data makes a reused button start empty, whatever it showed before.
            this.trophyItemData = null;
            UpdateButtonView();
        }

        /// <summary>
        /// セットアップします。
        /// </summary>
        public void Setup(ITrophyItemData trophyItemData) {
            // 本当に変更があるかどうかのチェック
            if (System.Object.ReferenceEquals(this.trophyItemData, trophyItemData)) {
                // update必要がないのでここで終わる
                return;
            }

            // A change to another instance, including a change to or from null, is the only case
            // that reaches a redraw.
            this.trophyItemData = trophyItemData;
            // UIを変更する
            UpdateButtonView();
        }

        /// <summary>
        /// ボタンが押された時に呼ばれます。
        /// </summary>
        public void OnClickButton() {
            // Initialize must run first, because the handler is invoked without a null check.
            this.onClickButton(this);
        }

        /// <summary>
        /// ボタンのUIを更新する。
        /// </summary>
        public void UpdateButtonView() {
			// The cast fixes the argument type of the null to ITrophyItemData for overload
			// resolution.
			if (this.trophyItemData == null) {
				this.trophyItemIcon.Initialize( (ITrophyItemData)null );
				return;
			}

			this.trophyItemIcon.Initialize( this.trophyItemData );
        }

    }

}
