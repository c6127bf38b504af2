/*
 * Builds one row of the daily reward list for a single grade change. It colors the background and
 * title according to the grade change value, then fills a grid with one item cell per gift
 * resolved from the gift master IDs. Setup does the styling and then always calls SetupItemCells,
 * even for a grade change it does not recognize.
 */
using UnityEngine;
using System.Collections.Generic;

using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using Landetix.Model.Item;

namespace Landetix.GameComponent.RankMatch {
    public class RmcRankingDailyRewardCellController : GameBehaviour {

        [SerializeField] private UISprite gradeChangeTitleSprite;
        [SerializeField] private UIGrid rewardIconGrid;
        [SerializeField] private UISprite bgSprite;
        [SerializeField] private UISprite titleBGSprite;
        [SerializeField] private GameObject itemCellPrefab;

        private List<RmcRankingRewardItemCellController> itemCellCtrls;

        private List<uint> giftMasterIDList { get; set; }

        public void Setup(int gradeChange, List<uint> giftMasterIDList) {
            // gradeChange 0 uses the blue stay style and 1 the green single-up style. Values 2 and
            // 3 share the yellow title frame but use their own background colors and title
            // sprites.
            switch (gradeChange) {
                case 0: {
                        bgSprite.color = new Color(110f / 255f, 184f / 255f, 246f / 255f);
                        gradeChangeTitleSprite.spriteName = "ListTitleStay";
                        titleBGSprite.spriteName = "RMrewardListFrameTopDef";
                        titleBGSprite.color = new Color(103f / 255f, 186f / 255f, 255f / 255f);
                        break;
                    }

                case 1: {
                        bgSprite.color = new Color(171f / 255f, 212f / 255f, 125f / 255f);
                        gradeChangeTitleSprite.spriteName = "ListTitleUP";
                        titleBGSprite.spriteName = "RMrewardListFrameTopDef";
                        titleBGSprite.color = new Color(167f / 255f, 1f, 107f / 255f);
                        break;
                    }

                case 2: {
                        bgSprite.color = new Color(189f / 255f, 138f / 255f, 54f / 255f);
                        gradeChangeTitleSprite.spriteName = "ListTitle2UP";
                        titleBGSprite.spriteName = "RMrewardListFrameTopYellow";
                        titleBGSprite.color = new Color(1f, 230f / 255f, 230f / 255f);
                        break;
                    }

                case 3: {
                        bgSprite.color = new Color(242f / 255f, 202f / 255f, 117f / 255f);
                        gradeChangeTitleSprite.spriteName = "ListTitle3UP";
                        titleBGSprite.spriteName = "RMrewardListFrameTopYellow";
                        titleBGSprite.color = new Color(1f, 230f / 255f, 230f / 255f);
                        break;
                    }
                default: {
                        // Unknown values only log an error; the sprites keep their previous
                        // styling and the item cells are still created.
                        Debug.LogError(string.Format("Unhandled gradeChnage:{0}!", gradeChange));
                        break;
                    }
            }

            SetupItemCells(giftMasterIDList, gradeChange);
        }

        private void SetupItemCells(List<uint> giftMasterIDList, int gradeChange) {
            // The gift IDs are first turned into gift models; the number of cells follows this
            // gift list, not the count of IDs.
            List<AbstractGiftModel> giftList = new GiftBundleListModelBuilder().BuildByGiftIDs(giftMasterIDList).GetGiftList();
            GameObject grid = rewardIconGrid.gameObject;
            // A fresh list replaces the old one, but cells made by an earlier call stay as
            // children of the grid.
            itemCellCtrls = new List<RmcRankingRewardItemCellController>();

            // Cells are created in one pass and filled in a second, with each cell matched by
            // index to giftList.
            for (int i = 0; i < giftList.Count; i++) {
                GameObject itemCellGO = NGUITools.AddChild(grid, itemCellPrefab);
                RmcRankingRewardItemCellController cellCtrl = itemCellGO.GetComponent<RmcRankingRewardItemCellController>();
                itemCellCtrls.Add(cellCtrl);
            }

            for (int i = 0; i < itemCellCtrls.Count; i++) {
                RmcRankingRewardItemCellController cellCtrl = itemCellCtrls[i];
                IItem iItemModel = giftList[i].ItemModel;
                // Amount is cast to int before the cell receives it.
                int amount = (int)giftList[i].Amount;
                cellCtrl.SetupDailyReward(iItemModel, amount, gradeChange);
            }

            // Reposition lays out the grid only after all new cells have been added.
            rewardIconGrid.Reposition();
        }
    }
}
