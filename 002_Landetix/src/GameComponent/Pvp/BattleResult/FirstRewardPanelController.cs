/*
 * Fills and animates up to three reward panels on the battle result screen: won rewards, flag
 * rewards, and next-range rewards with a remaining-clear count. Awake hides all three. Initialize
 * decides from the win model which panels are used, builds the layout with or without the flag
 * panel and loads each panel's controller. StartAnimation then shows and animates the panels, and
 * CloseAnimation fades the whole panel out. Initialize has to run before StartAnimation, because
 * the flags StartAnimation branches on are set there.
 */
using UnityEngine;
using System.Collections;
using Landetix.GameComponent.RankMatch.BattleResult;

namespace Landetix.GameComponent.Pvp.BattleResult
{
	public class FirstRewardPanelController : GameBehaviour 
	{
        [SerializeField]
        private PanelLayoutController layoutController;

        [SerializeField]
        private ClearCountController clearCountController;

        // 報酬が2つあるかフラグ
        private bool hasFlagReward;

        // 無限報酬
        private bool isLoop;

        // 予告報酬も切り捨てるかどうか
        [SerializeField]
        private bool isDouble = true;

        void Awake()
        {
            // A panel hidden here stays hidden unless StartAnimation later activates it.
            GetWinRewardPanelObject().SetActive(false);
            GetFlagRewardPanelObject().SetActive(false);
            GetNextRewardPanelObject().SetActive(false);
        }

        public void Initialize(PvpBattleResultWinModel winModel)
        {
            // フラグ報酬
            bool isFlagReward = false;
            // Flag rewards count as present only when the list is non-null and non-empty; an empty
            // list leaves panel 2 unused, just as null does.
            if (winModel.PointClearRewardsModel  != null && winModel.PointClearRewardsModel.Count > 0)
            {
                isFlagReward = true;
            }

            // 2つあるかのフラグを保存
            this.hasFlagReward = isFlagReward;
            if (this.hasFlagReward)
            {
                // hasPanel2 and isUpdate are assigned before InitLayout in both branches, so the
                // layout is built with the current flag state.
                this.layoutController.hasPanel2 = true;
                this.layoutController.isUpdate = false;
                this.layoutController.InitLayout();
            }
            else
            {
                this.layoutController.hasPanel2 = false;
                this.layoutController.isUpdate = false;
                this.layoutController.InitLayout();
            }

            // 獲得報酬
            var winRewardPanelObject = GetWinRewardPanelObject();
            var winRewardController = winRewardPanelObject.GetComponent<PvpBattleResultPanelController>();
            winRewardController.Initialize(winModel.AreaClearRewardsModel);

            // フラグ報酬
            if (this.hasFlagReward)
            {
                var flagRewardPanelObject = GetFlagRewardPanelObject();
                var flagRerwardController = flagRewardPanelObject.GetComponent<PvpBattleResultPanelController>();
                flagRerwardController.Initialize(winModel.PointClearRewardsModel);
            }

            // 次回報酬
            this.isLoop = winModel.IsLoop;
            // In a loop, the next-reward panel and the clear count are left uninitialized, and
            // StartAnimation also skips that panel.
            if (this.isLoop)
            {
                // ループなら何もしない
            }
            else
            {
                var nextRewardPanelObject = GetNextRewardPanelObject();
                var nextRewardController = nextRewardPanelObject.GetComponent<PvpBattleResultPanelController>();
                nextRewardController.Initialize(winModel.RangeClearRewardsModel);

                // RoundRangeType
                var range = winModel.RoundInfo.Range;

                // クリア回数
                int nClearCount = (int)(winModel.RoundInfo.MaxRound - winModel.RoundInfo.Round);

                // The count passed is the number of rounds left: MaxRound 10 and Round 7 give 3.
                this.clearCountController.Initialize(range, nClearCount);
            }
            
            // isDouble is always replaced here by IsRangeClear, so the serialized default only
            // holds if Initialize is never called. When it is true, StartAnimation never shows the
            // next-reward panel, even though it may have been initialized above.
            this.isDouble = winModel.IsRangeClear;
        }

        public IEnumerator StartAnimation()
        {
            // 獲得報酬
            var winRewardPanelObject = GetWinRewardPanelObject();
            var winRewardController = winRewardPanelObject.GetComponent<PvpBattleResultPanelController>();

            // The win and flag animations are started without waiting and run alongside each
            // other. Only the next-reward animation is awaited, so in the other branch, or in a
            // loop, this coroutine ends a frame later while those panels may still be animating.
            if (!isDouble)
            {
                winRewardPanelObject.SetActive(true);
                StartCoroutine(winRewardController.StartAnimation());

                // フラグ報酬
                if (this.hasFlagReward)
                {
                    var flagRewardPanelObject = GetFlagRewardPanelObject();
                    flagRewardPanelObject.SetActive(true);
                    var flagRerwardController = flagRewardPanelObject.GetComponent<PvpBattleResultPanelController>();
                    StartCoroutine(flagRerwardController.StartAnimation());
                }
                if (!this.isLoop)
                {
                        var nextRewardPanelObject = GetNextRewardPanelObject();
                        nextRewardPanelObject.SetActive(true);
                        var nextRewardController = nextRewardPanelObject.GetComponent<PvpBattleResultPanelController>();

                        // 次回報酬のアニメーションを待つ
                        yield return StartCoroutine(nextRewardController.StartAnimation());
                }
            }
            else
            {
                winRewardPanelObject.SetActive(true);
                StartCoroutine(winRewardController.StartAnimation());

                // フラグ報酬
                if (this.hasFlagReward)
                {
                    var flagRewardPanelObject = GetFlagRewardPanelObject();
                    flagRewardPanelObject.SetActive(true);
                    var flagRerwardController = flagRewardPanelObject.GetComponent<PvpBattleResultPanelController>();
                    StartCoroutine(flagRerwardController.StartAnimation());
                }
                // 次の報酬なし
            }
            // 終了
            yield return null;
        }

        public IEnumerator CloseAnimation()
        {
            // Uses the Animation on this panel's own object; the loop keeps the caller's yield
            // waiting until the Fadeout clip stops playing.
            var anim = GetComponent<Animation>();
            anim.Play("Fadeout");
            while (anim.isPlaying)
            {
                yield return null;
            }
            yield return null;
        }

        /// <summary>
        /// Panel 1 holds won rewards, panel 2 flag rewards and panel 3 next rewards. Every method
        /// reaches the panels through these getters.
        /// </summary>
        private GameObject GetWinRewardPanelObject()
        {
            return this.layoutController.GetPanel1();
        }
        private GameObject GetFlagRewardPanelObject()
        {
            return this.layoutController.GetPanel2();
        }
        private GameObject GetNextRewardPanelObject()
        {
            return this.layoutController.GetPanel3();
        }
	}
}
