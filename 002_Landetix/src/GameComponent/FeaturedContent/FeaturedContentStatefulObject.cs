/*
 * Base for featured-content components driven by a StateMachine, where an enum value selects a
 * state by its integer position in stateList.
 */
namespace Landetix.GameComponent.FeaturedContent
{
    using Common;
    using System;
    using System.Collections.Generic;

    public abstract class FeaturedContentStatefulObject<T, TEnum> : FeaturedContentObject where T : class where TEnum : IConvertible
    {
        protected StateMachine<T> stateMachine;
        /// <summary>
        /// Indexed by the enum's integer value, so entry n must be the state for the enum member
        /// whose value is n.
        /// </summary>
        protected List<Landetix.GameComponent.Common.State<T>> stateList = new List<Landetix.GameComponent.Common.State<T>>();

        public override void Initialize()
        {
        }

        public virtual void ChangeState(TEnum state)
        {
            // Until a subclass assigns stateMachine, ChangeState does nothing, IsCurrentState
            // returns false and Update skips the tick.
            if (this.stateMachine == null || this.IsCurrentState(state)) {
                return;
            }
            FeaturedContentUtil.ColoredDebugLog(base.GetType().Name + " State -> [ " + state.ToString() + " ]", "white");
            this.stateMachine.ChangeState(this.stateList[state.ToInt32(null)]);
        }

        public virtual bool IsCurrentState(TEnum state)
        {
            if (this.stateMachine == null) {
                return false;
            }
            return this.stateMachine.CurrentState() == this.stateList[state.ToInt32(null)];
        }

        protected override void Start()
        {
        }

        protected override void Update()
        {
            if (this.stateMachine != null) {
                this.stateMachine.Update();
            }
        }
    }
}
