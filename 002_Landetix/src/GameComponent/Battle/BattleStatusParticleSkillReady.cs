/*
 * Drives the particle effects of a status frame when a character is chosen to use a skill: a
 * normal or super skill effect, plus a separate seal effect. currentEffect remembers which skill
 * effect is showing, so Show can swap between the two, fading the old one out in 0.2 seconds, and
 * Hide can stop whichever one is active. The seal effect is independent of currentEffect and is
 * optional, since it is null-checked.
 */
using UnityEngine;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;
using TeldaRel;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトル結合・スキル発動時パーティクルの挙動
	/// </summary>
	public class BattleStatusParticleSkillReady : GameBehaviour
	{
		[SerializeField] private BattleUIParticlePlayer normalSkill;
		[SerializeField] private BattleUIParticlePlayer superSkill;
		[SerializeField] private BattleUIParticlePlayer skillBlock;

		private BattleUIParticlePlayer currentEffect;

		/// <summary>
		/// 引数に応じたハンドラを取得する
		/// </summary>
		/// <param name="isSuperSkill"></param>
		BattleUIParticlePlayer GetEffectPlayer(bool isSuperSkill)
		{
			return isSuperSkill ? superSkill : normalSkill;
		}

		/// <summary>
		/// スキル発動元が選択されたとき
		/// </summary>
		/// <param name="isSuperSkill"></param>
		public void Show(bool isSuperSkill)
		{
			BattleUIParticlePlayer nextEffect = GetEffectPlayer(isSuperSkill);

			// 既にエフェクトを再生中の場合
			if (currentEffect != null)
			{
				// 同じなら何もせずにreturn
				if (currentEffect == nextEffect) { return; }

				// 違う場合は前のエフェクトを止める。
				currentEffect.Hide(0.2f);
			}
			nextEffect.Show(false);
			currentEffect = nextEffect;
		}

		/// <summary>
		/// スキル選択が解除された時
		/// </summary>
		public void Hide()
		{
			if (currentEffect != null)
			{
				currentEffect.Hide(0.2f);
				// Cleared so the next Show always starts an effect.
				currentEffect = null;
			}
		}

		/// <summary>
		/// 拘束状態のエフェクト表示
		/// </summary>
		public void ShowSlealed()
		{
			if (skillBlock != null)
			{
				skillBlock.Show(false);
			}
		}

		/// <summary>
		/// 拘束状態のエフェクト非表示
		/// </summary>
		public void HideSlealed()
		{
			if (skillBlock != null)
			{
				skillBlock.Hide(0.2f);
			}
		}
	}
}
