/*
 * Fills one loot-candidate cell of the reward detail view. The supplied gift, or a mock gift when
 * useMockGift is set, goes into the given ItemIcon, labelled with the item name alone, and a null
 * gift deactivates the cell. RewardDetailViewBuilder creates one cell per non-null loot candidate
 * and runs its initializer in parallel with the others.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.Model.Item;
using Landetix.GameComponent.Common.UI;

/// <summary>
/// 戦場放浪記戦場報酬ビュー　
/// </summary>
namespace Landetix.GameComponent.WorldMap.RewardDetail {
    public class RewardDetailLootCellController : GameBehaviour {

        /// <summary>
        /// アイテムモデル
        /// </summary>
        AbstractGiftModel gift;

        /// <summary>
        /// ダミーGIFTを使用するか？
        /// </summary>
        [SerializeField] bool useMockGift;

        ItemIcon itemIcon;

        // Use this for initialization
        void Start() {
        }

        // Update is called once per frame
        void Update() {
        }


        public IEnumerator GetInitializer(AbstractGiftModel gift, ItemIcon itemIcon) {
            this.itemIcon = itemIcon;
            if (useMockGift) {
                GiftModelBuilder giftModelBuilder = new GiftModelBuilder();
                this.gift = giftModelBuilder.BuildByGiftID(1);
            }
            else {
                this.gift = gift;
            }
            // This is also reached when useMockGift is off and the caller passed null, in which
            // case the cell disappears from the grid.
            if (this.gift == null) {
                gameObject.SetActive(false);
                yield break;
            }
            this.itemIcon.Initialize(this.gift.ItemModel, Landetix.GameComponent.Common.UI.ItemIcon.ShowType.Opend);
            this.itemIcon.SetName(this.gift.ItemModel.ItemName);
            yield break;
        }

    }
}
