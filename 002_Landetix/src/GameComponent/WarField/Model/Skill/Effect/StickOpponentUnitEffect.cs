/*
 * A skill effect that pins opponent units in place. On invocation it attaches itself to each
 * effected unit and plays optional presentation routines. After that, ProcessBeginningOfTurn sets
 * the given unit's maximum move count to 0. Once the expiration round is reached,
 * ProcessEndingOfTurn sets the count back to 1, removes the effect from the player's active
 * effects and marks it complete. Candidates are all opponent units, and the expiration round is
 * computed from the targets' side.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Skill.Effect
{
    /// <summary>
    /// 敵ユニットに対して行動不能を与えるスキル効果
    /// </summary>
    public class StickOpponentUnitEffect : RequiresTargetUnitSkillEffectBase
    {
        /// <summary>
        /// 効果を与える前の演出を生成する
        /// </summary>
        public System.Func<System.Collections.IEnumerator> OnBeforeStickRoutineBuilder { get; set; }

        /// <summary>
        /// 対象ユニットごとの演出を生成する
        /// </summary>
        public System.Func<IUnit, System.Collections.IEnumerator> OnStickRoutineBuilder { get; set; }

        public StickOpponentUnitEffect(uint skillEffectID, ISkill skill, IPlayer player, IWarField warField)
            : base(skillEffectID, skill, player, warField)
        {
        }

        protected override System.Collections.IEnumerator InvokeInternal()
        {
            List<System.Collections.IEnumerator> routines = new List<System.Collections.IEnumerator>();

            // The before routine is only built here; it is stepped together with the per-unit
            // routines below, not ahead of them.
            if (OnBeforeStickRoutineBuilder != null)
            {
                System.Collections.IEnumerator beforeExtendSkillRoutine = OnBeforeStickRoutineBuilder();
                routines.Add(beforeExtendSkillRoutine);
            }

            foreach (IUnit targetUnit in EffectedUnits)
            {
                // The effect is attached to every target before any presentation runs.
                targetUnit.AddSkillEffect(this);

                if (OnStickRoutineBuilder != null)
                {
                    System.Collections.IEnumerator extendSkillRoutine = OnStickRoutineBuilder(targetUnit);
                    routines.Add(extendSkillRoutine);
                }
            }
            // Builders are cleared once used, so a later call does not replay the presentation.
            OnBeforeStickRoutineBuilder = null;
            OnStickRoutineBuilder = null;

            // FindAll calls MoveNext on every routine in each pass, and the loop yields until none
            // reports more work. The routines therefore run side by side, and the longest one sets
            // the total length.
            while (routines.FindAll((System.Collections.IEnumerator routine) => { return routine.MoveNext(); }).Count > 0)
            {
                yield return null;
            }
        }

        protected override uint CalcExpirationRound()
        {
            return CalcExpirationRoundForUniqueSideTargets();
        }

        /// <summary>
        /// 毎ターンの開始時に、移動不能状態に
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public override System.Collections.IEnumerator ProcessBeginningOfTurn(IUnit unit)
        {
            System.Collections.IEnumerator baseRoutine = base.ProcessBeginningOfTurn(unit);
            while (baseRoutine.MoveNext())
            {
                yield return null;
            }
            // Applied at every turn start rather than once, so it overrides any maximum move count
            // set since the last turn.
            unit.ChangeMaxMoveCount(0);
        }

        /// <summary>
        /// 発動中で、制限ラウンドに達したら、元に戻して終了状態に
        /// </summary>
        /// <param name="unit"></param>
        public override System.Collections.IEnumerator ProcessEndingOfTurn(IUnit unit)
        {
            System.Collections.IEnumerator baseRoutine = base.ProcessEndingOfTurn(unit);
            while (baseRoutine.MoveNext())
            {
                yield return null;
            }

            // 終了ラウンド数に達したら、動けるように、終了状態に
            if (this.expirationRound <= warField.CurrentRound)
            {
                unit.ChangeMaxMoveCount(1);
                player.RemoveActiveSkillEffect(this);
                IsCompleted = true;
            }
        }

        /// <summary>
        /// 全ての敵ユニットを選択対象できる。
        /// </summary>
        /// <returns></returns>
        public override List<IUnit> GetSelectableTargetUnit()
        {
            return GetAllOpponentUnits();
        }
    }
}
