/*
 * A skill effect that raises each target unit's maximum move count, and the actions per turn of
 * that unit's player, by the skill's ActionCount. It takes both back at the end of a turn once the
 * expiration round is reached. InvokeInternal applies the changes and runs the optional display
 * routines. ProcessEndingOfTurn reverses the changes unit by unit and marks the effect completed.
 */
using System;
using Landetix.GameComponent.WarField.Model.Unit;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Skill.Effect
{
	/// <summary>
	/// ユニットの移動可能回数とプレイヤーの行動回数をスキルの行動数分加算する
	/// 効果期限を迎えたターン終了時に元に戻す
	/// </summary>
	public class AddUnitExtraMoveCountEffect : RequiresTargetUnitSkillEffectBase
	{
		public AddUnitExtraMoveCountEffect(uint skillEffectID, ISkill skill, IPlayer player, IWarField warField) 
			: base(skillEffectID, skill, player, warField)
		{
		}
		
		/// <summary>
		/// スキル効果メインルーチン実行前に行う処理
		/// </summary>
		/// <value>ルーチンビルドメソッド</value>
		public Func<System.Collections.IEnumerator> OnBeforeAddExtraMoveCountRoutineBuilder { get; set; }
		
		/// <summary>
		/// スキル効果適用時処理
		/// ユニット毎
		/// </summary>
		/// <value>ルーチンビルドメソッド</value>
		public Func<IUnit, System.Collections.IEnumerator> OnAddExtraMoveCountRoutineBuilder { get; set; }

		/// <summary>
		/// メイン処理のロジック
		/// </summary>
		/// <returns>ルーチン</returns>
		protected override System.Collections.IEnumerator InvokeInternal()
		{
			// Every target is changed before the collected routines are stepped, because the
			// routines only advance in the loop at the end.
			var routines = new List<System.Collections.IEnumerator>();
		
			// 効果値取得
			var actionCount = skill.WarFieldSkillMaster.ActionCount;
			
			// 効果適用前に
			if (this.OnBeforeAddExtraMoveCountRoutineBuilder != null) 
			{
				routines.Add(this.OnBeforeAddExtraMoveCountRoutineBuilder());
			}			
			
			// 対象ユニットを効果範囲から抽出
			foreach (var targetUnit in EffectedUnits)
			{
				// 行動数が増える
				this.warField.GetPlayerBySide(targetUnit.Side).AddActionCountPerTurn(actionCount);
			
				// 移動回数が増える
				targetUnit.AddMaxMoveCount(actionCount);
			
				// スキル効果を付与
				targetUnit.AddSkillEffect(this);	
				
				// 効果適用毎のイベント
				if (this.OnAddExtraMoveCountRoutineBuilder != null) 
				{
					routines.Add(this.OnAddExtraMoveCountRoutineBuilder(targetUnit));
				}				
			}
			
			// イベント後処理無いけど取りあえずnullっぽく
			this.OnBeforeAddExtraMoveCountRoutineBuilder = null;
			// The builders are cleared after one use, so a later invocation runs no callbacks
			// unless they are set again.
			this.OnAddExtraMoveCountRoutineBuilder = null;
			
			// Steps all routines side by side, once per frame: FindAll calls MoveNext on each one,
			// and the loop yields while any of them still reports true. The values the routines
			// yield are never read.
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
		/// カードの行動後
		/// </summary>
		/// <param name="unit">行動したユニット</param>
		public override System.Collections.IEnumerator ProcessEndingOfTurn(IUnit unit)
		{
			// The base end-of-turn work runs to completion before the expiration check.
			var baseRoutine = base.ProcessEndingOfTurn(unit);
			while (baseRoutine.MoveNext())
			{
				yield return null;
			}
								
			// The count was added once per target, to the player of that unit's side, so it is
			// subtracted here in the same way. The effect itself is removed from the casting
			// player's list.
			if (expirationRound <= this.warField.CurrentRound)
			{
				var actionCount = skill.WarFieldSkillMaster.ActionCount;
				unit.ChangeMaxMoveCount(unit.MaxMoveCount - actionCount);
			
				// プレイヤーの行動回数を減らす
				var player = this.warField.GetPlayerBySide(unit.Side);
				player.ChangeActionCountPerTurn(player.ActionCountPerTurn - actionCount);

				// 能力解除
				this.player.RemoveActiveSkillEffect(this);
			
				// 終わりです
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
