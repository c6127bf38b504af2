/*
 * Represents the player's side of a battle, whose turn choices come from outside through
 * AddOrderChara; SelectChara is not supported and throws. Each AddOrderChara call replaces the
 * whole deployment with the given list and marks the turn ready, and ResetOneTurn must run before
 * the next call. Unlike the enemy player, a reset clears every deployment, so no choices carry
 * over between turns.
 */
using System;
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
    public class BattleUserPlayer : BattlePlayerBase
    {
        public BattleUserPlayer( BattleUnitModel unit, Side side ) : base( unit, side ) {
        }

        /// <summary>
        /// Unlike the enemy player there is no AI to copy, so only the name and the skill gauge
        /// data are cloned.
        /// </summary>
        public override BattlePlayerBase Clone() {
            var player = new BattleUserPlayer( GetUnit(), GetSide() );
            player.Name = Name;

            if ( initialSkillGaugeProbData != null ) {
                player.initialSkillGaugeProbData = initialSkillGaugeProbData.Clone();
            }

            return player;
        }
        public override void SelectChara( Battle _battle ) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// One chosen character: where it is deployed and whether it uses its skill this turn.
        /// </summary>
        public class CharaSelect
        {
            public IBattleChara chara;
            public bool isSkill;
            public int posIdx; //0スタート

            public CharaSelect( IBattleChara chara, bool isSkill, int posIdx ) {
                this.chara = chara;
                this.isSkill = isSkill;
                this.posIdx = posIdx;
            }
        }

        public void AddOrderChara( List<CharaSelect> list ) {
            if ( IsReadyOneTurn() ) throw new Exception( "already selected" );

            // Passing null clears every entry. If a later element throws, the entries deployed so
            // far remain and the turn is not marked ready.
            deploymentInfo.Clear( null );
            foreach ( var charaSel in list ) {

                // Any IBattleChara that is not a BattleChara aborts the whole call.
                var chara = charaSel.chara as BattleChara;
                if ( chara == null ) throw new Exception( "charaSel.chara as BattleChara is null" );

                var di = deploymentInfo.Deploy( chara, charaSel.posIdx );
                di.IsInvokeSkill = charaSel.isSkill;
            }

            isReadyOneTurn = true;
        }

        public override void ResetOneTurn() {
            deploymentInfo.Clear( null );
            isReadyOneTurn = false;
        }
    }
}
