/*
 * Finishes a battle. On entry it stores the battle model's result and fades the BGM out over 0.5
 * s. Coroutine then stores that result in a shared heap under the caller's result key, if one was
 * given. It switches to the scene named in the init params, using a white fade for the first
 * tutorial battle and the default transition otherwise. The sound utilities are destroyed when the
 * phase ends.
 */
using UnityEngine;
using System.Collections;
using Landetix.Model.Battle;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Battle
{
    public class BattlePhaseFinish : BattlePhase
    {
        public BattlePhaseFinish()
            : base()
        {
            stateName = "finish";
        }

        protected override void OnBeginState(string previousPhase)
        {
            BattleSceneSingletonBase<BattleGameInfo>.Instance.result = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetResult();
            BattleSoundUtil.StopBGM(0.50f);
        }
        protected override void OnEndState(string nextPhase)
        {
            BattleSoundUtil.Destroy();
        }
        protected override IEnumerator Coroutine()
        {
            string resultKey = BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.ResultKey;
            if (!string.IsNullOrEmpty(resultKey))
            {
                Model.Battle.BattleResult result = BattleSceneSingletonBase<BattleGameInfo>.Instance.result;
                if (result != null)
                {
                    // Any entry already stored under the key is removed first, so the key then
                    // holds only this result.
                    TeldaRel.Transaction.HeapManager.Remove(resultKey);
                    TeldaRel.Transaction.HeapManager.Add(resultKey, result);
                }
            }

            string transitionPrefabName = "LandetixSceneTransition";
            if (BattleSceneSingletonBase<BattleGameInfo>.Instance.IsFirstTutorialBattle)
            {
                transitionPrefabName = "WhiteFadeSceneTransition";
            }
            SceneSwitcher.SwitchScene(BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.TransSceneOnBattleFinished, null, transitionPrefabName);

            yield break;
        }
    }
}
