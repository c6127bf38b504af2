/*
 * A skill effect that attaches itself to each target unit and changes no other unit values. At the
 * end of a round, once the expiration round is reached, it drops itself from the caster's active
 * effects and marks itself completed. The optional routine builders are stepped only after every
 * target has the effect.
 */
using System;
using Landetix.GameComponent.WarField.Model.Unit;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Skill.Effect
{
	/// <summary>
	/// ユニットを強制的に先制権を持つ状態にする
	/// </summary>
	public class ForceFirstAttackEffect : RequiresTargetUnitSkillEffectBase
	{
		public ForceFirstAttackEffect(uint skillEffectID, ISkill skill, IPlayer player, IWarField warField) 
			: base(skillEffectID, skill, player, warField)
		{
		}
		
		/// <summary>
		/// スキル効果メインルーチン実行前に行う処理
		/// </summary>
		/// <value>ルーチンビルドメソッド</value>
		public Func<System.Collections.IEnumerator> OnBeforeAddEffectRoutineBuilder { get; set; }
		
		/// <summary>
		/// スキル効果適用時処理
		/// ユニット毎
		/// </summary>
		/// <value>ルーチンビルドメソッド</value>
		public Func<IUnit, System.Collections.IEnumerator> OnAddEffectRoutineBuilder { get; set; }

		/// <summary>
		/// メイン処理のロジック
		/// </summary>
		/// <returns>ルーチン</returns>
		protected override System.Collections.IEnumerator InvokeInternal()
		{
			var routines = new List<System.Collections.IEnumerator>();
			
			// 効果適用前に
			if (OnBeforeAddEffectRoutineBuilder != null) 
			{
				routines.Add(OnBeforeAddEffectRoutineBuilder());
			}
		
			// 対象ユニットを効果範囲から抽出
			foreach (var targetUnit in EffectedUnits)
			{
				// The unit keeps this effect, and this class never detaches it from the unit.
				targetUnit.AddSkillEffect(this);
				
				// 効果適用毎のイベント
				if (OnAddEffectRoutineBuilder != null) 
				{
					routines.Add(OnAddEffectRoutineBuilder(targetUnit));
				}
			}
		
			// イベント後処理無いけど取りあえずnullっぽく
			OnBeforeAddEffectRoutineBuilder = null;
			// The builders are cleared after one use, so another invocation runs no callbacks
			// unless they are set again.
			OnAddEffectRoutineBuilder = null;
			
			// All routines advance together, one MoveNext each per frame, until none of them
			// reports more work.
			while (routines.FindAll((routine) => routine.MoveNext()).Count > 0)
			{
				yield return null;
			}	
		}
		
		/// <summary>
		/// スキル効果持続ターン期限計算メソッド
		/// 対象のユニットが異なるサイドから取られる前提で計算を実施
		/// </summary>
		/// <returns>スキル効果持続ターン期限</returns>
		protected override uint CalcExpirationRound()
		{
			return CalcExpirationRoundForUniqueSideTargets();
		}
		
		/// <summary>
		/// ラウンド終了時に行う処理
		/// </summary>
		/// <param name="unit">カードユニット</param>
		public override System.Collections.IEnumerator ProcessEndingOfRound(IUnit unit)
		{
			// スキル効果処理
			var baseRoutine = base.ProcessEndingOfRound(unit);
			// The base round-end work finishes before the expiration check. Unlike the move-count
			// effect, this effect expires at the end of a round rather than the end of a turn.
			while (baseRoutine.MoveNext())
			{
				yield return null;
			}
			
			// 効果期限確認
			if (expirationRound <= this.warField.CurrentRound)
			{
				// 能力解除
				player.RemoveActiveSkillEffect(this);
		
				// 終わった
				IsCompleted = true;
			}
		}
		
		/// <summary>
		/// クリックしたら選択されるターゲットを取得
		/// </summary>
		/// <returns>選択されるターゲットユニット</returns>
		public override List<IUnit> GetSelectableTargetUnit()
		{
			// Any of the caster's own units that stands on an area can be chosen.
			var fillterunits = player.Deck.UnitsOnAnyArea();
			return fillterunits;
		}
	}
}
