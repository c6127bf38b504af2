/*
 * State that, once entered, asks SceneSwitcher to switch scenes on every frame it stays current.
 * The target is the City scene unless SetScene chose another before entry.
 */
using Landetix.GameComponent.Common;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.AdventCalendar.State
{
    public class GoToOtherSceneState : GameBehaviour, IState<AdventCalendarState>
    {
        [SerializeField]
        private bool isCurrent = false;
        private Scenes otherScene = Scenes.City;

        IStateManager<AdventCalendarState> stateManager;

        public AdventCalendarState State
        {
            get { return AdventCalendarState.GoToOtherScene; }
        }

        public void Initialize(IStateManager<AdventCalendarState> stateManager)
        {
            this.stateManager = stateManager;
        }

        /// <summary>
        /// Call before changing to this state; nothing here resets the value, so it also stays for
        /// later entries.
        /// </summary>
        public void SetScene(Scenes otherScene)
        {
            this.otherScene = otherScene;
        }

        public IEnumerator OnEnter()
        {
            isCurrent = true;
            yield break;
        }

        public void OnUpdate()
        {
            if (isCurrent)
            {
                SceneSwitcher.SwitchScene(otherScene);
            }
        }

        public IEnumerator OnExit()
        {
            isCurrent = false;
            yield break;
        }
    }
}
