/*
 * Shows three scenario tabs (world, reinforcement and event) and switches scenes when a tab is
 * tapped. Initialize must run first: it caches the GameObject, initializes the buttons, marks
 * every scenario locked and hides the selector. The SetupTo methods record the current scenario
 * and refresh the buttons. Lock state only ever moves from locked to unlocked, because a scenario
 * is re-checked only while it is still locked. SetupButtons briefly activates the object so the
 * buttons' lock visuals update, then leaves it hidden until Show is called. Each tap handler hides
 * the footer first, and only in the hide callback selects the new scenario and switches scenes.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Tutorial;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Scenario;
using UnityEngine;

namespace Landetix.GameComponent.Hud
{
    /// <summary>
    /// シナリオ画面選択
    /// </summary>
    public class ScenarioTypeSelector : GameBehaviour
    {
        [SerializeField] private ScenarioTypeSelectorButton worldScenarioButton;
        [SerializeField] private ScenarioTypeSelectorButton reinforcementScenarioButton;
        [SerializeField] private ScenarioTypeSelectorButton eventScenarioButton;

        /// <summary>
        /// 現在表示しているシナリオ
        /// </summary>
        private ScenarioType currentScenarioType;

        /// <summary>
        /// キャッシュしておいたGameObject
        /// </summary>
        private GameObject cachedGO;

        /// <summary>
        /// ワールドシナリオがロックされているかどうか
        /// </summary>
        private bool isWorldScenarioLocked;

        /// <summary>
        /// 援軍シナリオがロックされているかどうか
        /// </summary>
        private bool isReinforcementScenarioLocked;

        /// <summary>
        /// イベントシナリオがロックされているかどうか
        /// </summary>
        private bool isEventScenarioLocked;

        /// <summary>
        /// シナリオの表示の条件がクリアしているかどうかチェックしてくれる
        /// </summary>
        private ScenarioTypeLockChecker scenarioTypeLockChecker;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Cached because SetupButtons, Show and Hide toggle it repeatedly.
            cachedGO = gameObject;
            worldScenarioButton.Initialize();
            reinforcementScenarioButton.Initialize();
            eventScenarioButton.Initialize();
            // Every scenario starts locked so that the first SetupButtons asks the checker about
            // each one.
            isWorldScenarioLocked = true;
            isReinforcementScenarioLocked = true;
            isEventScenarioLocked = true;
            scenarioTypeLockChecker = new ScenarioTypeLockChecker();
            // Starts hidden; the caller reveals it with Show.
            cachedGO.SetActive(false);
        }

        /// <summary>
        /// 現在の表示を強制的にワールドシナリオ画面に設定する
        /// </summary>
        public void SetupToWorldScenario()
        {
            currentScenarioType = ScenarioType.World;
            SetupButtons();
        }

        /// <summary>
        /// 現在の表示を強制的に援軍シナリオ画面に設定する
        /// </summary>
        public void SetupToReinforcementScenario()
        {
            currentScenarioType = ScenarioType.Reinforcement;
            SetupButtons();
        }
        
        /// <summary>
        /// 現在の表示を強制的にイベントシナリオ画面に設定する
        /// </summary>
        public void SetupToEventScenarioButton()
        {
            currentScenarioType = ScenarioType.Event;
            SetupButtons();
        }

        /// <summary>
        /// シナリオのロック状態に合わせてボタンのUIを設定
        /// </summary>
        private void SetupButtons()
        {
            // Activated temporarily because ScenarioTypeSelectorButton only updates its
            // LockButtons while active in the hierarchy.
            cachedGO.SetActive(true);

            // Only a locked scenario is re-checked; once the checker reports it unlocked, it is
            // never asked again for this component.
            if (isWorldScenarioLocked)
            {
                isWorldScenarioLocked = scenarioTypeLockChecker.CheckIfWorldScenarioLocked();
            }

            if (isReinforcementScenarioLocked)
            {
                isReinforcementScenarioLocked = scenarioTypeLockChecker.CheckIfReinforcementScenarioLocked();
            }

            if (isEventScenarioLocked)
            {
                isEventScenarioLocked = scenarioTypeLockChecker.CheckIfEventScenarioLocked();
            }

            // For example, with World current and unlocked, the world button is disabled and shows
            // its selected marker, while the other unlocked buttons stay tappable.
            worldScenarioButton.Setup(isWorldScenarioLocked, currentScenarioType == ScenarioType.World);
            reinforcementScenarioButton.Setup(isReinforcementScenarioLocked, currentScenarioType == ScenarioType.Reinforcement);
            eventScenarioButton.Setup(isEventScenarioLocked, currentScenarioType == ScenarioType.Event);

            // Always ends hidden, even if the selector was visible before, so call Show afterwards
            // to display it.
            cachedGO.SetActive(false);
        }

        /// <summary>
        /// 表示
        /// </summary>
        public void Show()
        {
            cachedGO.SetActive(true);
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void Hide()
        {
            cachedGO.SetActive(false);
        }

        /// <summary>
        /// ワールドシナリオボタンタップ時にUIのコールバック指定
        /// </summary>
        public void OnTapWorldScenarioButton()
        {
            string transitionPrefab = null;

            // Leaving Reinforcement for World uses the Minus slide, and any other origin uses the
            // Plus slide.
            if (currentScenarioType == ScenarioType.Reinforcement)
            {
                transitionPrefab = "MinusSlideCrossFadeSceneTransition";
            }
            else
            {
                transitionPrefab = "PlusSlideCrossFadeSceneTransition";
            }

            // The selection and scene switch run only after the footer hide completes, inside its
            // callback.
            HudManager.Footer.Hide(() =>
            {
                SetupToWorldScenario();
                SceneSwitcher.SwitchScene(Scenes.WorldScenario, null, transitionPrefab);
            }, false);
        }

        /// <summary>
        /// 援軍シナリオボタンタップ時にUIのコールバック指定
        /// </summary>
        public void OnTapReinforcementScenarioButton()
        {
            HudManager.Footer.Hide(() =>
            {
                SetupToReinforcementScenario();
                // Entering Reinforcement always uses the Plus slide, whatever the current scenario
                // is.
                SceneSwitcher.SwitchScene(Scenes.ReinforcementScenario, null, "PlusSlideCrossFadeSceneTransition");
            }, false);
        }

        /// <summary>
        /// イベントシナリオボタンタップ時にUIのコールバック指定
        /// </summary>
        public void OnTapEventScenarioButton()
        {
            HudManager.Footer.Hide(() =>
            {
                SetupToEventScenarioButton();
                // Entering Event always uses the Minus slide.
                SceneSwitcher.SwitchScene(Scenes.EventScenario, null, "MinusSlideCrossFadeSceneTransition");
            }, false);
        }

        /// <summary>
        /// シナリオの種類
        /// </summary>
        private enum ScenarioType
        {
            /// <summary>
            /// Explicit values 0 to 2; World is also the default value of currentScenarioType
            /// before any SetupTo call.
            /// </summary>
            World = 0,
            Reinforcement = 1,
            Event = 2,
        }
    }
}
