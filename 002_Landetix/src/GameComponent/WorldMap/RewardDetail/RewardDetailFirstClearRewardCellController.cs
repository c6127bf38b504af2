/*
 * Fills one first-clear reward cell. It takes a gift, or a mock gift when useMockGift is set, and
 * deactivates the cell when there is none. Otherwise it shows the gift's item in the supplied
 * ItemIcon, with a localized label of name and amount, and shows or hides a received check mark.
 * RewardDetailViewBuilder creates the cell and its icon and runs the returned coroutine together
 * with the other cells' initializers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Item;
using Landetix.Model.WorldMap.RewardDetail;


/// <summary>
/// 『戦場放浪記』での戦場初回クリア報酬アイテムアイコンコントローラ
/// </summary>
namespace Landetix.GameComponent.WorldMap.RewardDetail {
    public class RewardDetailFirstClearRewardCellController : GameBehaviour {

        /// <summary>
        /// アイテムモデル
        /// </summary>
        AbstractGiftModel gift;

        /// <summary>
        /// ダミーGIFTを使用するか？
        /// </summary>
        [SerializeField] bool useMockGift;


        /// <summary>
        /// 受領済みを表すチェックマーク
        /// </summary>
        [SerializeField] public GameObject receivedSprites;

        ItemIcon itemIcon;

        // Use this for initialization
        void Start() {
        }

        // Update is called once per frame
        void Update() {
        }



        /// <summary>
        /// This is an iterator, so none of the body runs until the caller's coroutine runner steps
        /// it. The icon is stored before the null check, so it is kept even when the cell is then
        /// deactivated.
        /// </summary>
        public IEnumerator GetInitializer(AbstractGiftModel gift, bool isReceived, ItemIcon itemIcon) {
            this.itemIcon = itemIcon;

            if (useMockGift) {
                GiftModelBuilder giftModelBuilder = new GiftModelBuilder();
                this.gift = giftModelBuilder.BuildByGiftID(1);
            }
            else {
                this.gift = gift;
            }
            if (this.gift == null) {
                gameObject.SetActive(false);
                yield break;
            }
            this.itemIcon.Initialize(this.gift.ItemModel, Landetix.GameComponent.Common.UI.ItemIcon.ShowType.Opend);
            // The localization key receives the item name and the gift amount as format arguments.
            this.itemIcon.SetName(TeldaRel.Localize.Text.Get("item.name_and_quantity", this.gift.ItemModel.ItemName, this.gift.Amount));

            receivedSprites.SetActive(isReceived);
            yield break;
        }

    }

}
