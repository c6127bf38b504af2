/*
 * Animates a single page-turn button in, keeps it idle while shown, and plays the same clips
 * backwards before destroying itself. Initialize(Type) sets the localized label and starts the In
 * state, and Close switches to Out. Clicks are forwarded to OnButtonClickAction, which the owner
 * assigns.
 */
using Landetix.GameComponent.Common;
using UnityEngine;

namespace Landetix.GameComponent.Bbs
{
    public class BbsTurnPageButton : BbsStatefulObject<BbsTurnPageButton, BbsTurnPageButton.State>
    {
        [SerializeField]
        private UILabel actionLabel = null;
        [SerializeField]
        private Animation buttonAnimation = null;

        /// <summary>
        /// Defaults to a no-op; because it is public it can be set to null, hence the check in
        /// OnButtonClick.
        /// </summary>
        public System.Action OnButtonClickAction = () => { };

        public enum State
        {
            In,
            Wait,
            Out,
        }

        public enum Type
        {
            Next,
            Prev,
        }

        /// <summary>
        /// Builds the states only once and restarts at In on every call.
        /// </summary>
        public override void Initialize()
        {
            if (stateList.Count == 0)
            {
                stateList.Add(new StateIn());
                stateList.Add(new StateWait());
                stateList.Add(new StateOut());
            }

            if (stateMachine == null)
            {
                stateMachine = new StateMachine<BbsTurnPageButton>(this);
            }

            ChangeState(State.In);
        }

        public void Initialize(Type buttonType)
        {
            actionLabel.text = buttonType == Type.Next ? TeldaRel.Localize.Text.Get("bbs.turn_page.next") : TeldaRel.Localize.Text.Get("bbs.turn_page.prev");
            Initialize();
        }

        /// <summary>
        /// Replaces the base Close with the reverse animation; the object is destroyed in StateOut,
        /// not here.
        /// </summary>
        public override void Close()
        {
            ChangeState(State.Out);
        }

        private class StateIn : State<BbsTurnPageButton>
        {
            public override void Enter(BbsTurnPageButton owner)
            {
                owner.buttonAnimation.Play();
            }

            public override void Execute(BbsTurnPageButton owner)
            {
                if (!owner.buttonAnimation.isPlaying)
                {
                    owner.ChangeState(State.Wait);
                }
            }

            public override void Exit(BbsTurnPageButton owner)
            {
            }
        }

        private class StateWait : State<BbsTurnPageButton>
        {
            public override void Enter(BbsTurnPageButton owner) { }

            public override void Execute(BbsTurnPageButton owner) { }

            public override void Exit(BbsTurnPageButton owner) { }
        }

        private class StateOut : State<BbsTurnPageButton>
        {
            public override void Enter(BbsTurnPageButton owner)
            {
                // Setting speed to -1 and time to the clip length makes Play run each clip from
                // its end back to its start. Example: a 0.3 s clip starts at 0.3 and stops at 0.
                foreach (AnimationState state in owner.buttonAnimation)
                {
                    state.speed = -1.0f;
                    state.time = state.length;
                }
                owner.buttonAnimation.Play();
            }

            public override void Execute(BbsTurnPageButton owner)
            {
                if (!owner.buttonAnimation.isPlaying)
                {
                    // The object is destroyed only after the reverse animation has finished.
                    Destroy(owner.gameObject);
                }
            }

            public override void Exit(BbsTurnPageButton owner)
            {
            }
        }

        public void OnButtonClick()
        {
            if (OnButtonClickAction != null)
            {
                OnButtonClickAction();
            }
        }
    }
}
