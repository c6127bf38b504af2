/*
 * Scene root for battles. On Initialize it records and replaces the global frame rate and time
 * scale, loads the common sound banks, and pulls the battle's start parameter from HeapManager to
 * set up BattleGameInfo and the scene state machine. On unload it restores those globals, unloads
 * the banks, and can hand the battle map over to the next scene, which hides it once the
 * transition finishes. Initialize and OnSceneUnloadStarted must run as a pair, because the unload
 * puts back values saved during Initialize.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common.Sound;
using Landetix.Model.Battle;
using Landetix.GameComponent.Common;

namespace Landetix.SceneRoot
{
    public class BattleRoot : SceneRoot
    {
        private int originalFrameRate;

        private float originalTimeSpeedScale;

        private BattleSceneStateMachine sceneStateMachine;

        // CommonSEBankを持たせる
        private readonly string[] commonBanknames = new string[] { "CommonTextSE", "Common3DSE", "CommonUISE" };

        #region Private Methods

        /// <summary>
        /// Banks loaded here are unloaded by name from the same array in UnloadCommonSEBank, so the
        /// two stay matched.
        /// </summary>
        private void LoadCommonSEBank()
        {
            foreach (string bankname in commonBanknames)
            {
                DeALAudio.Instance.LoadBank(bankname);
            }
        }

        private void UnloadCommonSEBank()
        {
            foreach (string bankname in commonBanknames)
            {
                DeALAudio.Instance.UnloadBank(bankname);
            }
        }

        #endregion

        #region BattleRoot Override

        /// <summary>
        /// Initialize.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            Debug.Log("Start Battle Scene");
            // The previous frame rate and time scale are saved so OnSceneUnloadStarted can put
            // them back. The battle always starts at normal speed whatever the scale was before.
            originalFrameRate = Application.targetFrameRate;
            Application.targetFrameRate = BattleGraphicsConfig.Instance.Config.TargetFPS;
            originalTimeSpeedScale = Time.timeScale;
            Time.timeScale = 1f;

            this.LoadCommonSEBank();

            BattleInitParam param = this.GetInitParam();
            BattleGameInfo.Instance.Init(param);

            BattleTutorialUtil.Initialize();
            if (BattleGameInfo.Instance.IsFirstTutorialBattle)
            {
                BattleCameraDirector.Instance.ActiveCamera.BloomComponent.Intensity = 2f;
            }
            // The state machine must be on the same GameObject as this root. If it is missing,
            // initialization throws after the banks and BattleGameInfo are already set up.
            sceneStateMachine = GetComponent<BattleSceneStateMachine>();
            if (sceneStateMachine == null)
            {
                throw new Exception("Battle scene state machine component isn't set to BattleControler gameObject.");
            }
            sceneStateMachine.Initialize();
        }

        protected override void OnSceneUnloadStarted()
        {
            // When leaving for the NPC war field scene, the GameObject holding the
            // BattleLightDirector is handed to BattleMapManager, so that object stays in use after
            // the battle scene unloads.
            if (SceneSwitchManager.TargetSceneName == Scenes.NpcWarField.ToString())
            {
                BattleMapManager.Instance.SetBattleMap(this.GetComponentInChildren<BattleLightDirector>().gameObject);
            }

            Time.timeScale = originalTimeSpeedScale;
            Application.targetFrameRate = originalFrameRate;

            CachedResourceManager.Instance.DisposeAllQueue();
            Resources.UnloadUnusedAssets();

            this.UnloadCommonSEBank();

            BattleTutorialUtil.Destroy();
        }

        protected override void OnSceneTransitionFinished()
        {
            // Hides the map kept for the next scene, if there is one. Otherwise this only frees
            // unused assets.
            if (BattleMapManager.Instance.BattleMap != null)
            {
                BattleMapManager.Instance.HideBattleMap();
            }
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// バトルの初期化パラメータを HeapManager から取得します。返却されるデータ型はバトルタイプによって異なります
        /// </summary>
        /// <returns>実質 BattleInitParam</returns>
        private BattleInitParam GetInitParam()
        {
            // Keys are tried in the order BattleTypeUtil gives, and the first non-null entry wins,
            // so a higher-priority key hides any lower ones that are also stored.
            var keys = BattleTypeUtil.GetInitialKeyListPriorized();
            object data = null;
            string initialKey = string.Empty;
            foreach (string key in keys)
            {
                data = HeapManager.Get(key);
                if (data != null)
                {
                    initialKey = key;
                    break;
                }
            }
            if (data == null)
            {
                // Throws when no key holds data, and below when the data found is not a
                // BattleInitParam. In both cases the HeapManager entry is left in place.
                throw new Exception("BattleInitParam is not found in HeapManager");
            }
            BattleInitParam param = data as BattleInitParam;
            if (param == null)
            {
                throw new Exception(string.Format("type of [{0}] is not matching as BattleInitParam", initialKey));
            }
            // The entry is removed once it has been read, so each stored parameter starts only one
            // battle.
            HeapManager.Remove(initialKey);
            return param;
        }

        #endregion
    }
}
