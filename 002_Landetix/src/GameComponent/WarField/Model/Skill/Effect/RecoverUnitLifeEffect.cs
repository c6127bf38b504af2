/*
 * A skill effect that heals every target unit by one randomly drawn rate. It can only target the
 * caster's units on an area that have a living, wounded character. It attaches nothing to the
 * units and has no expiration step, so all of its work happens in InvokeInternal.
 */
using System;
using UnityEngine;
using Landetix.GameComponent.WarField.Model.Unit;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Skill.Effect
{
	/// <summary>
	/// ユニットのHPを回復する
	/// 使用可能ユニットにない場合はスキルは使用不能
	/// 対象は自分のサイドのユニット
	/// </summary>
	public class RecoverUnitLifeEffect : RequiresTargetUnitSkillEffectBase
	{
		public RecoverUnitLifeEffect(uint skillEffectID, ISkill skill, IPlayer player, IWarField warField) 
			: base(skillEffectID, skill, player, warField)
		{
		}
		
		/// <summary>
		/// スキル効果メインルーチン実行前に行う処理
		/// </summary>
		/// <value>ルーチンビルドメソッド</value>
		public Func<System.Collections.IEnumerator> OnBeforeRecoverRoutineBuilder { get; set; }
		
		/// <summary>
		/// スキル効果適用処理
		/// </summary>
		/// <value>ルーチンビルドメソッド</value>
		public Func<IUnit, System.Collections.IEnumerator> OnRecoverRoutineBuilder { get; set; }

		/// <summary>
		/// メイン処理のロジック
		/// </summary>
		/// <returns>ルーチン</returns>
		protected override System.Collections.IEnumerator InvokeInternal()
		{
			// The rate is drawn once and shared by all targets. The int overload of Random.Range
			// excludes its upper bound, hence the +1: MinEffectRate 20 and MaxEffectRate 30 give a
			// rate from 0.20 to 0.30, both ends included.
			var routines = new List<System.Collections.IEnumerator>();
			
			// 効果値取得
			var rate = 0.01f * UnityEngine.Random.Range((int)skill.WarFieldSkillMaster.MinEffectRate, (int)skill.WarFieldSkillMaster.MaxEffectRate + 1);

			// スキル効果適用前に
			if (OnBeforeRecoverRoutineBuilder != null)
			{
				routines.Add(OnBeforeRecoverRoutineBuilder());
			}						
		
			// 対象ユニットを効果範囲から抽出
			foreach (var targetUnit in EffectedUnits)
			{
				// 回復
				targetUnit.RecoverLife(rate);

				// スキル効果適用時
				if (OnRecoverRoutineBuilder != null) 
				{
					routines.Add(OnRecoverRoutineBuilder(targetUnit));
				}				
			}
			
			// イベント後処理無いけど取りあえずnullっぽく
			OnBeforeRecoverRoutineBuilder = null;
			// The builders are cleared after one use, so a later invocation runs none of them
			// unless they are set again.
			OnRecoverRoutineBuilder = null;
			
			// Each routine is advanced once per frame until every one of them has finished.
			while (routines.FindAll((routine) => routine.MoveNext()).Count > 0)
			{
				yield return null;
			}						
		}
		
		/// <summary>
		/// クリックしたら選択されるターゲットを取得
		/// </summary>
		/// <returns>選択されるターゲットユニット</returns>
		public override List<IUnit> GetSelectableTargetUnit()
		{
			var fillterunits = player.Deck.UnitsOnAnyArea().FindAll((unit) =>
			{
				// A unit qualifies when at least one character has life above zero but below
				// EffectiveLife. Units whose characters are all either at zero or at full life are
				// left out.
				var character = unit.Characters.Find((target) => target.CurrentLife > 0 && target.CurrentLife < target.EffectiveLife);	
				return character != null;
			});
			
			return fillterunits;
		}
	}
}
