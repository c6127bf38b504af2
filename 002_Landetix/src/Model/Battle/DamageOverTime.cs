/*
 * Immutable result of one damage-over-time hit: the damage dealt, whether it killed the target,
 * and the trait parameters that fired while the damage was computed.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
    public class DamageOverTime
    {
        public DamageOverTime(int damageAmount, bool isDeath, TraitBattleParameter gutsInvokedParam)
        {
            DamageAmount = damageAmount;
            IsDeath = isDeath;
            InvokedTraitParams = new List<TraitBattleParameter>();
            // When the guts parameter is null the list stays empty instead of being null, so
            // callers can loop over InvokedTraitParams without checking it first.
            if (gutsInvokedParam != null)
            {
                InvokedTraitParams.Add(gutsInvokedParam);
            }
        }

        /// <summary>
        /// ダメージ量
        /// </summary>
        public int DamageAmount { get; private set; }

        /// <summary>
        /// ダメージにより死亡したかどうか
        /// </summary>
        public bool IsDeath { get; private set; }

        /// <summary>
        /// ダメージ計算中に発生させた特性パラメータ
        /// </summary>
        public List<TraitBattleParameter> InvokedTraitParams { get; private set; }
    }
}
