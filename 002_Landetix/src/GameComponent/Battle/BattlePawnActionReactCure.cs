/*
 * A cure reaction that only carries a BattleDamageInfo: begin and end do nothing and IsFinished is
 * always true, so it completes immediately.
 */
using UnityEngine;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
    public class BattlePawnActionReactCure : BattlePawnAction
    {
        [SerializeField]
        public BattleDamageInfo DamageInfo;

        protected override void BeginAction()
        {
        }
        protected override void EndAction()
        {
        }
        public override bool IsFinished()
        {
            return true;
        }
    }
}
