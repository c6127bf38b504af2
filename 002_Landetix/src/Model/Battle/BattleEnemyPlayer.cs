/*
 * Runs the enemy side of a battle, which picks its characters through an AI instead of through
 * outside input. InitializeAI must be called before SelectChara; otherwise SelectChara only logs
 * an error but still marks the turn ready. Each turn runs SelectChara once, then ResetOneTurn
 * before the next selection.
 */
using System;
namespace Landetix.Model.Battle
{
    public class BattleEnemyPlayer : BattlePlayerBase
    {
        BattleUnitAI battleAI = null;

        public BattleEnemyPlayer( BattleUnitModel unit, Side side ) : base( unit, side ) {
        }

        /// <summary>
        /// The copy gets its own clones of the skill gauge data and the AI, when present.
        /// </summary>
        public override BattlePlayerBase Clone() {
            var player = new BattleEnemyPlayer( GetUnit(), GetSide() );
            player.Name = Name;

            if ( initialSkillGaugeProbData != null ) {
                player.initialSkillGaugeProbData = initialSkillGaugeProbData.Clone();
            }
            if ( battleAI != null ) {
                player.battleAI = battleAI.Clone();
            }
            return player;
        }

        public void InitializeAI( BattleRandom rand ) {
            battleAI = new BattleUnitAI( rand );
        }

        public override void SelectChara( Battle _battle ) {
            // A second call without ResetOneTurn in between throws.
            if ( IsReadyOneTurn() ) throw new Exception( "already selected" );

            if ( battleAI != null ) {
                battleAI.DeployCharacters( _battle, deploymentInfo );
            } else {
                Debug.LogError( "battleAI is null" );
            }

            isReadyOneTurn = true;
        }

        public override void ResetOneTurn() {
            // 死亡キャラは解除
            deploymentInfo.Clear( n => !n.Chara.IsAlive() );
            isReadyOneTurn = false;
        }
    }
}
