/*
 * Builds and opens the PvP battle HUD: one character grid per side, plus an optional play mode,
 * skip button, attack rate effect and frame. Initialize sets up the grids and widgets, choosing by
 * whether the battle is a replay. A replay uses the friend grid, shows the frame and blocks touch
 * on both grids; a live battle uses the selector as side A's grid and hides the frame. Opening
 * runs as a coroutine that opens the frame, then the PvP grids, waits for them, then opens the
 * play mode and skip button, and isOpeningAnime reports the panel as still opening until that
 * coroutine ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Battle;
using UnityEngine;
using Landetix.GameComponent;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// PvP戦HUDパネルです。
    /// </summary>
    public class BattlePvpHudPanel : BattleHUDPanelBase
    {
        /// <summary>
        /// インスペクター上で手動レイアウトした、キャライメージグリッドです。
        /// </summary>
        [SerializeField]
        private BattleCharaPvpGrid friendCharaGrid;  
        /// <summary>
        /// インスペクター上で手動レイアウトした、キャライメージグリッドです。
        /// </summary>
        [SerializeField]
        private BattleCharaPvpGrid enemyCharaGrid;
        /// <summary>
        /// インスペクター上で手動レイアウトした、戦闘速度モードです。
        /// </summary>
        [SerializeField]
        private PvpBattlePlayMode playMode;
        /// <summary>
        /// インスペクター上で手動レイアウトした、スキップボタンです。
        /// </summary>
        [SerializeField]
        private PvpBattleSkipButton skipButton;
        /// <summary>
        /// インスペクター上で手動レイアウトした、攻撃力表示用の演出パーティクル管理コンポーネントです。
        /// </summary>
        [SerializeField]
        private BattlUIAttackRate attackRate;

        /// <summary>
        /// インスペクター上で手動レイアウトした、戦闘枠設定用のコンポーネントです。
        /// </summary>
        [SerializeField]
        private PvpBattleFrame frame;

        /// <summary>
        /// 選択中のキャラクターを表示するためのデカ顔用UIコンポーネントを格納
        /// </summary>
        [SerializeField]
        private BattleCharaSelector charaSelector;

        /// <summary>
        /// キャライメージグリッドのリストです。
        /// </summary>
        private List<BattleCharaGrid> charaGrids;

        /// <summary>
        /// Raised in OnOpen and cleared at the end of OpenAnime, so IsOpeningOrClosing stays true
        /// for the whole open sequence.
        /// </summary>
        private bool isOpeningAnime = false;

        /// <summary>
        /// 初期化処理をします。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.InitializeWidgets();
            this.isOpeningAnime = false;            
        }

        private void InitializeCharaGrid()
        {
            // Rebuilt on each call, with side A's grid added first and side B's second;
            // ReInitializeCharaStatusInfo looks grids up by side in this list.
            charaGrids = new List<BattleCharaGrid>();

            BattleCharaGrid selfGrid = null;
            // In a replay the friend grid stands for side A and the selector is hidden; in a live
            // battle the selector takes that role and the friend grid is hidden.
            if(BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.IsReplay) {
                selfGrid = friendCharaGrid as BattleCharaGrid;
                charaSelector.gameObject.SetActive(false);
            } else {
                selfGrid = charaSelector as BattleCharaGrid;
                friendCharaGrid.gameObject.SetActive(false);
            }



            IBattleUnit self = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetUnitIF(Side.A);
            selfGrid.Initialize(self);
            charaGrids.Add(selfGrid);
            CharaStatusCommandDispather.AddGrid(selfGrid);

            IBattleUnit enemy = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetUnitIF(Side.B);
            this.enemyCharaGrid.Initialize(enemy);
            charaGrids.Add(enemyCharaGrid);
            CharaStatusCommandDispather.AddGrid(enemyCharaGrid);

            // Touch input is forced off on every grid in a replay and not forced off in a live
            // battle.
            foreach (var grid in charaGrids) {
                if (BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.IsReplay) {
                    grid.ForceDisableTouchInput(true);
                } else {
                    grid.ForceDisableTouchInput(false);
                }
            }
        }

        /// <summary>
        /// ウィジットの初期化処理を行います。
        /// </summary>
        private void InitializeWidgets()
        {
            this.InitializeCharaGrid();

            if (this.playMode != null)
            {
                this.playMode.Initialize();
            }

            if (this.skipButton != null)
            {
                this.skipButton.Initialize();
            }

            if (this.attackRate != null)
            {
                this.attackRate.Initialize();
            }

            // The frame is initialized only for replays and is deactivated in a live battle;
            // OpenAnime likewise opens it only in a replay.
            if (this.frame != null) {
                if (BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.IsReplay) {
                    this.frame.Initialize();
                } else {
                    this.frame.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// キャラクター情報を再度初期化します。
        /// </summary>
        /// <param name="unit">キャラクター情報</param>
        /// <param name="onFinish">完了時のコールバック</param>
        public override void ReInitializeCharaStatusInfo(IBattleUnit unit, Action onFinish)
        {
            // Matches the grid by the unit's side, and with one grid per side at most one matches;
            // if none does, the error log names the side index and onFinish is not called.
            var grid = this.charaGrids.Find(x => x.GetSide() == unit.GetSide());
            if (grid != null)
            {
                grid.ReInitialize(unit);
                grid.ReOpen(onFinish);
            }
            else
            {
                Debug.LogError(string.Format("BattleCharaGrid of Side [{0}] is not found.", unit.GetSide().GetIndex()));
            }
        }

        /// <summary>
        /// 攻撃力表示上げ演出を表示します。
        /// </summary>
        public override void ShowAttackRate() {
            if (this.attackRate != null) {
                this.attackRate.Show();
            }
        }

        /// <summary>
        /// 攻撃力表示上げ演出を非表示にします。
        /// </summary>
        /// <param name="duration">フェードイン時間</param>
        public override void HideAttackRate(float duration = 0.2f) {
            if (this.attackRate != null) {
                this.attackRate.Hide(duration);
            }
        }

        /// <summary>
        /// True only when the attack rate component exists and its Initialize found side A's damage
        /// boosted.
        /// </summary>
        public override bool CanShowAttackRate() {
            bool ret = false;
            if (this.attackRate != null && this.attackRate.CanShow) {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// The open always runs through the OpenAnime coroutine whatever isImmeidate is; the flag
        /// is raised before the coroutine starts, so IsOpeningOrClosing is true from this call on.
        /// </summary>
        protected override void OnOpen(bool isImmeidate)
        {
            this.isOpeningAnime = true;
            StartCoroutine( OpenAnime() );
        }

        private IEnumerator OpenAnime()
        {
            // The frame is opened and waited on first, and only in a replay, matching
            // InitializeWidgets, which deactivates it otherwise.
            if (this.frame != null && BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.IsReplay) {
                this.frame.Open();
                while (this.frame.IsOpening) {
                    yield return null;
                }
            }

            // キャラグリッドを開く
            foreach (BattleCharaGrid grid in charaGrids)
            {
                // Only entries that are BattleCharaPvpGrid are opened here and waited on below;
                // any other grid type in the list is left alone.
                if (grid is BattleCharaPvpGrid)
                {
                    (grid as BattleCharaPvpGrid).Open();
                }
            }

            // 全てのグリッドが開き終わるまで待つ
            while (true)
            {
                // Polls once per frame; the loop ends on the first frame where no PvP grid reports
                // IsOpening.
                bool isAnyOpening = false;
                foreach (BattleCharaGrid grid in charaGrids)
                {
                    if (grid is BattleCharaPvpGrid && (grid as BattleCharaPvpGrid).IsOpening)
                    {
                        isAnyOpening = true;
                    }
                }
                if (false == isAnyOpening)
                {
                    break;
                }
                yield return null;
            }


            // 戦闘速度モード
            if (this.playMode != null)
            {
                this.playMode.Open();
            }

            // スキップボタン
            if (this.skipButton != null && BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.IsReplay)
            {
                // Reached only in a replay, so a live battle never opens the skip button here.
                this.skipButton.Open();
            }

            // Cleared as the last step, after the play mode and skip button have been told to
            // open.
            this.isOpeningAnime = false;
        }
        
        /// <summary>
        /// 開いている最中または閉じている最中かを判定します。
        /// </summary>
        /// <returns>開いている最中または閉じている最中かの判定結果</returns>
        public override bool IsOpeningOrClosing()
        {
            // Reports busy while either the base panel is opening or closing or this panel's own
            // open coroutine is still running.
            var ret = base.IsOpeningOrClosing();
            return ret || this.isOpeningAnime;
        }
    }
}
