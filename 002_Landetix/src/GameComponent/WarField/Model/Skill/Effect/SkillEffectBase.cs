/*
 * Common base for skill effects: it holds the skill, its owning player and the war field, runs the
 * invocation sequence and records the rounds in which an effect started and expires. Invoke stores
 * the current round and asks CalcExpirationRound for the end round. It then steps BeginInvoke,
 * InvokeInternal and EndInvoke to completion, one yield per step, before consuming one use of the
 * skill. The targeting methods default to no candidates and no selection, and the turn and round
 * hooks do nothing, so subclasses override the parts they need.
 */
using TeldaRel.Transaction;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Skill.Effect
{
    /// <summary>
	/// スキル効果のの基礎クラス
	/// </summary>
	public abstract class SkillEffectBase : ISkillEffect
    {
        #region 初期化
        /// <summary>
        /// スキル本体
        /// </summary>
        protected ISkill skill;

        /// <summary>
        /// スキルの所有プレイヤー
        /// </summary>
        protected IPlayer player;

        protected IWarField warField;

        /// <summary>
        /// スキルの発動ラウンド
        /// 単位：ラウンド
        /// </summary>
        protected uint invokedRound;

        /// <summary>
        /// スキルの発動終了
        /// 単位：ラウンド
        /// </summary>
        protected uint expirationRound;

        /// <summary>
        /// Both rounds stay 0 until Invoke or LoadSaveData sets them.
        /// </summary>
        public SkillEffectBase(uint skillEffectID, ISkill skill, IPlayer player, IWarField warField)
        {
            this.ID = skillEffectID;
            this.skill = skill;
            this.player = player;
            this.warField = warField;

            invokedRound = 0;
            expirationRound = 0;
            IsCompleted = false;

        }
        #endregion

        #region プロパティ
        /// <summary>
        /// スキル効果ID
        /// </summary>
        public uint ID { get; protected set; }

        /// <summary>
        /// 効果と紐付いたスキルのスキルＩＤ
        /// </summary>
        public uint SkillID
        {
            get { return skill.SkillID; }
        }

        /// <summary>
        /// スキルの所有プレイヤー
        /// </summary>
        public IPlayer Player
        {
            get { return player; }
        }

        /// <summary>
        /// 効果を保持するスキル
        /// </summary>
        public ISkill Skill
        {
            get { return skill; }
        }

        /// <summary>
        /// 完了状態
        /// trueなら効果が終了したとして監視してるリストから外れる
        /// </summary>
        public bool IsCompleted { get; protected set; }

        /// <summary>
        /// 効果対象リスト。
        /// </summary>
        public virtual List<IUnit> EffectedUnits { get; protected set; }

        /// <summary>
        /// 発動開始エフェクト
        /// </summary>
        public IEnumerator OnBeginInvoke { get; set; }


        /// <summary>
        /// 発動終了エフェクト
        /// </summary>
        public IEnumerator OnEndInvoke { get; set; }
        #endregion

        #region Publicメソッド
        /// <summary>
        /// スキル発動時に対象を選択したのち呼ばれる。
        /// 目標に効果を与える
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator Invoke()
        {
            // スキルの発動ターンを保存
            invokedRound = warField.CurrentRound;

            // 終了時間計算
            expirationRound = CalcExpirationRound();

            // 効果の初回発動エフェクト
            IEnumerator beginInvoke = BeginInvoke();
            // Each inner step is relayed as a single yield of null, so whatever the inner routine
            // yields is dropped and every step takes one tick of the caller.
            while (beginInvoke.MoveNext())
            {
                yield return null;
            }

            // 効果を与えた際の演出
            IEnumerator invoke = InvokeInternal();
            // InvokeInternal starts only after the begin routine has finished; the three phases
            // run one after another and never overlap.
            while (invoke.MoveNext())
            {
                yield return null;
            }

            // 効果終了時の演出。
            IEnumerator endInvoke = EndInvoke();
            while (endInvoke.MoveNext())
            {
                yield return null;
            }

            // 持続Round数が0なら即終了
            if (0 == skill.WarFieldSkillMaster.DurationRound)
            {
                // With DurationRound 0 the effect completes here instead of waiting for a hook
                // such as ProcessEndingOfTurn to mark it.
                IsCompleted = true;
            }

            // A use is consumed only after all three phases have run; if Consume reports false,
            // Invoke throws at this point, after the phases have already played.
            if (!skill.Consume())
            {
                throw new System.Exception(string.Format("Can't consume skill:{0}", skill.SkillID));
            }
        }

        /// <summary>
        /// ラウンドが終わった時に呼ばれる。
        /// </summary>
        /// <param name="unit"></param>
        public virtual IEnumerator ProcessEndingOfRound(IUnit unit)
        {
            yield break;
        }

        /// <summary>
        /// ぬしの順番がきたときよばれる
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public virtual IEnumerator ProcessBeginningOfTurn(IUnit unit)
        {
            yield break;
        }

        /// <summary>
        /// ぬしの順番が終わったときよばれる
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public virtual IEnumerator ProcessEndingOfTurn(IUnit unit)
        {
            yield break;
        }

        public virtual bool CanInvoke()
        {
            // Refuses only when the skill has no remaining uses; subclasses add their targeting
            // checks on top.
            return Skill.RemainingCapacity != 0;
        }

        public virtual bool RequiresTargetUnit()
        {
            return false;
        }

        /// <summary>
        /// Null stands for no candidates; effects that take targets override this.
        /// </summary>
        public virtual List<IUnit> GetSelectableTargetUnit()
        {
            return null;
        }

        public virtual bool SelectTargetUnit(IUnit unit)
        {
            return false;
        }

        public virtual bool RequiresTargetArea()
        {
            return false;
        }

        public virtual Dictionary<IArea, List<IUnit>> GetSelectableTargetArea()
        {
            return null;
        }

        public virtual bool SelectTargetArea(IArea area)
        {
            return false;
        }

        public virtual bool ChangeSkillEffect(IUnit originUnit, IUnit targetUnit)
        {
            return false;
        }

        #endregion

        #region シリアライズ用
        public virtual void LoadSaveData(System.Collections.Generic.Dictionary<string, object> saveData)
        {
            // Only the two rounds are restored here; ID, Side and SkillID written by ToSaveData
            // are not read back by this method. Values are parsed from their string form, so any
            // stored numeric type loads.
            this.invokedRound = uint.Parse(saveData["InvokedRound"].ToString());
            this.expirationRound = uint.Parse(saveData["ExpirationRound"].ToString());
        }

        public virtual System.Collections.Generic.Dictionary<string, object> ToSaveData()
        {
            System.Collections.Generic.Dictionary<string, object> saveData = new System.Collections.Generic.Dictionary<string, object>();
            saveData["ID"] = this.ID;
            saveData["Side"] = this.player.Side;
            // This stores the skill's ID, not its master SkillID.
            saveData["SkillID"] = this.skill.ID;
            saveData["InvokedRound"] = this.invokedRound;
            saveData["ExpirationRound"] = this.expirationRound;

            return saveData;
        }
        #endregion

        #region サブクラス実装用
        /// <summary>
        /// 効果を与える際に動きを入れるやつ　
        /// </summary>
        /// <returns></returns>
        protected abstract IEnumerator InvokeInternal();

        /// <summary>
        /// 効果終了ラウンド数を計算。
        /// </summary>
        /// <returns></returns>
        protected virtual uint CalcExpirationRound()
        {
            // By default the effect expires in the round it was invoked, so it lasts no later
            // rounds.
            return warField.CurrentRound;
        }

        protected virtual IEnumerator BeginInvoke()
        {
            if (OnBeginInvoke != null)
            {
                // The stored routine is cleared before it runs, so it plays at most once even if
                // Invoke runs again.
                IEnumerator routine = OnBeginInvoke;
                OnBeginInvoke = null;

                while (routine.MoveNext())
                {
                    yield return null;
                }
            }
            yield break;
        }

        protected virtual IEnumerator EndInvoke()
        {
            if (OnEndInvoke != null)
            {
                // Same one-shot handling as in BeginInvoke, applied to OnEndInvoke.
                IEnumerator routine = OnEndInvoke;
                OnEndInvoke = null;

                while (routine.MoveNext())
                {
                    yield return null;
                }
            }
            yield break;
        }
        #endregion
    }
}
