/*
 * Shows and hides a particle effect on the battle UI, but only when side A's damage is boosted in
 * the current battle. Initialize makes that decision once. When the boost is on, it activates the
 * object and finds the child BattleUIParticlePlayer. Show and Hide then forward to that player
 * only while the decision holds, so both do nothing if Initialize has not run or found no boost.
 */
using Landetix.Model.Battle;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// バトルのユーザーインターフェースの攻撃割合クラスです。
    /// </summary>
	public class BattlUIAttackRate : GameBehaviour
    {
        /// <summary>
        /// 表示可能か。
        /// </summary>
        private bool canShow = false;

        /// <summary>
        /// バトルのユーザーインターフェースのパーティクルプレーヤー。
        /// </summary>
        private BattleUIParticlePlayer player;
        
        /// <summary>
        /// 表示可能かどうかの状態を返します。
        /// </summary>
        public bool CanShow
        {
            get
            {
                return this.canShow;
            }
        }

        /// <summary>
        /// 初期化します。
        /// </summary>
        public void Initialize()
        {
            this.canShow = false;
            if (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsDamageBoosted(Side.A))
            {
                this.canShow = true;
                this.gameObject.SetActive(true);
                // player stays null when there is no boost; the canShow checks in Hide and Show
                // are what keep those calls away from it.
                player = this.gameObject.GetComponentInChildren<BattleUIParticlePlayer>();
            }
        }


        /// <summary>
        /// フェードアウトします。
        /// </summary>
        /// <param name="duration">フェードする時間</param>
        public void Hide(float duration = 0.2f)
        {
            if (canShow) player.Hide(duration);
        }

        /// <summary>
        /// 表示します。
        /// </summary>
        public void Show()
        {
            if (this.canShow) this.player.Show();
        }
    }
}
