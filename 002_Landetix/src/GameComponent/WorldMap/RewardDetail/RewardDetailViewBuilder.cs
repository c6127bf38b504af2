/*
 * Builds the reward detail view for a war field. It instantiates the view prefab under a given
 * root and adds one loot cell per non-null loot candidate, plus optional first-clear and
 * first-S-clear reward cells, each with its own ItemIcon child. The loot grid is then shifted
 * horizontally according to the item count. The initializer coroutines of the view controller and
 * of every cell are collected without being run, then started together through CoroutineManager,
 * and onComplete receives the RewardDetailController once all of them finish.
 * DestroyRewardDetailView removes the instantiated view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Item;
using Landetix.Model.WorldMap.RewardDetail;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.WorldMap.RewardDetail {
    public class RewardDetailViewBuilder : GameBehaviour {
        /// <summary> 戦場リザルトビューPrefab </summary>
        [SerializeField] GameObject prefabRewardDetailView;

        /// <summary> 戦場リザルトビュー</summary>
        GameObject rewardDetailView;

        /// <summary> ドロップアイテム候補ビューPrefab </summary>
        [SerializeField] GameObject prefabLootCellView;

        /// <summary> 戦場初回クリア報酬ビューPrefab </summary>
        [SerializeField] GameObject prefabFirstClearCellView;

        ///<summary>戦場初回クリア報酬ビュー</summary> 
        GameObject firstClearCellView;

        [SerializeField] GameObject prefabItemIcon;

        /// <summary> 戦場放浪記で使用する報酬詳細ビューコントローラ</summary>
        RewardDetailController controller;

        /// <summary> 報酬詳細ビューのモデル</summary>
        WarFieldRewardDetailViewModel viewModel;

        /// <summary> Use this for initialization</summary>
        void Start() {
        }

        /// <summary> Update is called once per frame</summary>
        void Update() {
        }


        /// <summary>
        /// Only waits one second; it builds nothing.
        /// </summary>
        public IEnumerator GetInitializer() {
            yield return new WaitForSeconds(1f);
        }

        /// <summary>
        /// Returns right after handing the initializers to CoroutineManager, so the view is not
        /// ready when this coroutine ends and callers must wait for onComplete. Calling it again
        /// overwrites rewardDetailView and controller with the new instance.
        /// </summary>
        public IEnumerator BuildInitializer(GameObject root, 
            WarFieldRewardDetailViewModel viewModel, System.Action<RewardDetailController> onComplete) {
            this.viewModel = viewModel;
            rewardDetailView = NGUITools.AddChild(root, prefabRewardDetailView);
            controller = rewardDetailView.GetComponent<RewardDetailController>();

            List<System.Collections.IEnumerator> initializers = new List<IEnumerator>();

            // Obtaining the enumerator does not run it; the view controller's initializer runs
            // only inside the parallel start below, alongside the cells.
            IEnumerator initializer = controller.GetInitializer(this.viewModel);

            initializers.Add(initializer);

            // Counts only non-null candidates, because null entries get no cell, and the count
            // drives the grid offset.
            uint lootCount = 0;

            //ドロップアイテム候補を表示する
            this.viewModel.LootCandidates.ForEach((lootGift) => {
                if (lootGift != null) {
                    lootCount++;
                  
                    // Each cell goes under the controller's loot grid, and a separate ItemIcon
                    // instance is created as its child and handed to the cell.
                    GameObject lootCellView = NGUITools.AddChild(controller.GetParentRootForLootCandidates(), prefabLootCellView);
                    GameObject itemIconGo = NGUITools.AddChild(lootCellView, prefabItemIcon);
                    RewardDetailLootCellController lootCellController = lootCellView.GetComponent<RewardDetailLootCellController>();
                    IEnumerator lootInitializer = lootCellController.GetInitializer(lootGift, itemIconGo.GetComponent<ItemIcon>());
                    initializers.Add(lootInitializer);
                }
            });
            GameObject gridLootCandidates = controller.GetParentRootForLootCandidates();
            // For example, three candidates give an offset of 70, so the grid moves 70 units to
            // the right of where the prefab placed it.
            float offsetX = GetLootCandidatesOffset(lootCount);
            Vector2 currentPosition = gridLootCandidates.transform.localPosition;
            currentPosition.x += offsetX;
            gridLootCandidates.transform.localPosition = currentPosition;

            #region 戦場初回達成報酬
            AbstractGiftModel gift = this.viewModel.WarFieldFirstClearRewardGift;
            if (gift != null) {
                // Both first-clear cells share prefabFirstClearCellView and differ only in parent,
                // gift and received flag.
                GameObject warFieldFirstClearCellView = NGUITools.AddChild(controller.GetParentRootForWarFieldFirstClearReward(), prefabFirstClearCellView);
                GameObject itemIconGo = NGUITools.AddChild(warFieldFirstClearCellView, prefabItemIcon);
                RewardDetailFirstClearRewardCellController warFieldFirstClearCellController =
                    warFieldFirstClearCellView.GetComponent<RewardDetailFirstClearRewardCellController>();
                IEnumerator warFieldFirstClearCellInitializer = warFieldFirstClearCellController.GetInitializer(gift,
                    this.viewModel.IsReceivedWarFieldFirstClearReward(), itemIconGo.GetComponent<ItemIcon>());
                initializers.Add(warFieldFirstClearCellInitializer);
            }
            #endregion

            #region 戦場初回S達成報酬
            AbstractGiftModel warFieldFirstSClearRewardGift = this.viewModel.WarFieldFirstSClearRewardGift;
            if (warFieldFirstSClearRewardGift != null) {
                GameObject warFieldFirstSClearRewardCellView = NGUITools.AddChild(controller.GetParentRootForWarFieldFirstSClearReward(), prefabFirstClearCellView);
                GameObject itemIconGo = NGUITools.AddChild(warFieldFirstSClearRewardCellView, prefabItemIcon);
                RewardDetailFirstClearRewardCellController warFieldFirstSClearCellController =
                    warFieldFirstSClearRewardCellView.GetComponent<RewardDetailFirstClearRewardCellController>();
                IEnumerator warFieldFirstSClearCellInitializer = warFieldFirstSClearCellController.GetInitializer(
                    warFieldFirstSClearRewardGift, this.viewModel.IsReceivedWarFieldFirstSClearReward(), itemIconGo.GetComponent<ItemIcon>());
                initializers.Add(warFieldFirstSClearCellInitializer);
            }
            #endregion

            // onComplete is called only after every collected initializer has finished, including
            // the view controller's own one when no cells were added.
            CoroutineManager.Instance.StartCoroutineParallelly(initializers, () => {
                onComplete(controller); 
            });
            yield break;
        }

        /// <summary> ドロップアイテム候補ビューの位置補正値を算出する</summary>
        private float GetLootCandidatesOffset(uint count) {
            // 1アイテム辺りのサイズ(WarfieldResultPanel/GridLootCandidatesの配置から導出した値)
            uint offsetAmountPerItem = 140;
            uint MAX_COUNT = 4;
            // offsetAmountPerItem * (MAX_COUNT - count) : offsetの算出式
            // 1f/2f                ：2で割ることで左寄せ(初期状態では中央寄せが実行される)
            float offsetX = offsetAmountPerItem * (MAX_COUNT - count) * 1f / 2f;
            return offsetX;
        }


        /// <summary> イベント終了時</summary>
        public void DestroyRewardDetailView() {
            // Destroys only the view instance; the builder's other fields keep their references.
            Destroy(rewardDetailView);
        }
    }
}
