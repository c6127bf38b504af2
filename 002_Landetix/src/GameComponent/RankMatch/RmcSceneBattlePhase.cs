/*
 * Runs the rank-match battle phase. When the phase begins, a coroutine builds the battle
 * parameters from the session, the cached user unit and the opponent, and stores them in the heap
 * under "RankMatch.BattleInitParam". A skipped, non-replay battle is then resolved at once by
 * SummarizedAutoBattle, its result is stored, and the state machine moves to "Result". A manual
 * battle or a replay switches to the battle scene instead, retrying until the switch is accepted.
 * Finishing the phase stops the coroutine.
 */
using TeldaRel.Transaction;
using Landetix.GameComponent.Common;
using Landetix.Model.Battle;
using Landetix.Model.RankMatch;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// バトルフェーズ
    /// </summary>
    public class RmcSceneBattlePhase : RmcScenePhaseBase
    {
        /// <summary>
        /// [Constructor]
        /// </summary>
        public RmcSceneBattlePhase()
        {
        }

        public override void OnBegin(string prev)
        {
            // Started by name so that OnFinish can stop it with the same string, which also ends a
            // pending retry wait when the phase is left.
            this.StartCoroutine("PhaseLoop");
        }

        public override void OnFinish(string next)
        {
            this.StopCoroutine("PhaseLoop");
        }


        /// <summary>
        /// バトルフェーズループ
        /// </summary>
        /// <returns></returns>
        private IEnumerator PhaseLoop()
        {
            IRmcUnitModel userUnit = RmcGlobalDataCache.Instance.UserUnit(RmcSessionAPI.DeckID, RmcSessionAPI.UnitID);
            RmcOpponentModel opponent = RmcGlobalDataCache.Instance.Opponent(RmcSessionAPI.SpotID);

			// リプレイではないかつスキップ戦闘ではない
            bool goToManualBattle = (!RmcSessionAPI.IsReplay && !RmcSessionAPI.IsSkipBattle);

            // ResultKey is set only for a manual, non-replay battle; for replays and skipped
            // battles it is empty, and the skip path stores its result itself below. RandomSeed
            // keeps only the low 32 bits of StartBattleTime, so the same start time always gives
            // the same seed.
            BattleInitParam battleInitParam = new RmcBattleInitParamBuilder
            {
                UserName = RmcDaoAPI.UserSaveData.Name,
                UserUnit = userUnit,
                OpponentUserName = opponent.Name,
                OpponentUnit = opponent.UnitModel,
                isFinalBattle = RmcSessionAPI.IsFinalBattle,
                IsReplay = RmcSessionAPI.IsReplay,
                AttackOrder = RmcBattleInitParamBuilder.AttackOrderType.UserFirst,
                // 戦力（ブーストに応じて勝敗の補正値変更）
                BattlePower = (uint)(RmcSessionAPI.IsBoost ? 3 : 0),
                InitialKey = "RankMatch.BattleInitParam",
                ResultKey = goToManualBattle ? "RankMatch.BattleResult" : String.Empty,
                RandomSeed = (int)(RmcSessionAPI.StartBattleTime & 0xffffffff),
                IsRival = RmcSessionAPI.IsRival
            }.Create();
            // Any earlier entry is removed first, so the key holds this battle's parameters.
            HeapManager.Remove("RankMatch.BattleInitParam");
            HeapManager.Add("RankMatch.BattleInitParam", battleInitParam);

            //バトル(ボタン押さへんでもスキップにしよ)
            if (!RmcSessionAPI.IsReplay && RmcSessionAPI.IsSkipBattle)
            {
                SummarizedAutoBattle autoBattle = new SummarizedAutoBattle(battleInitParam);
                autoBattle.Execute();

                Landetix.Model.Battle.BattleResult result = autoBattle.Result;
                // Same remove-then-add order, so the "Result" phase finds this battle's result
                // under the key.
                HeapManager.Remove("RankMatch.BattleResult");
                HeapManager.Add("RankMatch.BattleResult", result);

                RmcScenePhaseStateMachine.Instance.Goto("Result");
            }
            else
            {
                // 戦闘結果画面のみ表示するため、セーブ
                RmcSessionAPI.CheckPoint = RmcSessionCheckPoint.Result;
                // バトル画面遷移
                int tryCount = 0;
                // SwitchScene is retried every 0.2 seconds. After the 50th failed attempt an
                // exception ends the coroutine, so the waiting lasts at most 49 × 0.2 = 9.8
                // seconds.
                while (!SceneSwitcher.SwitchScene(Scenes.Battle, battleInitParam, "BattlePrologueRmcSceneTransition"))
                {
                    // 失敗数のチェック
                    ++tryCount;
                    if (50 <= tryCount)
                    {
                        // 失敗の場合は例外でおとす
                        throw new Exception("SceneSwitcher.SwitchScene failed.");
                    }
                    // 一定時間待つ
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }
    }
}
