/*
 * Pairs a damage record with the character that takes it, keeping what dm.Clone() returns instead
 * of the object the caller passed in.
 */
using UnityEngine;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// ダメージ登録情報
    /// ダメージ情報と、そのダメージを受けるキャラクターを一緒に保持する
    /// </summary>

    public class BattleDamageRearInfo
    {
        public BattleDamageInfo damageInfo;
        public IBattleChara victimChara;
        public BattleDamageRearInfo(BattleDamageInfo dm, IBattleChara victim)
        {
            damageInfo = dm.Clone();
            victimChara = victim;
        }
    }

}
