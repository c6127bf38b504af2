/*
 * Plays a unit's attack animation as a coroutine: Play starts PlayRoutine, which waits one frame
 * and then calls the completion callback, so callers are notified on a later frame.
 */
using Landetix.GameComponent.WarField.Model;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
	public class UnitAttackAnimationController : GameBehaviour
	{
		public void Initialize(UnitController unitController, WarFieldController warFieldController)
		{
		}

		/// <summary>
		/// 攻撃のアニメーションを再生する。
		/// </summary>
		/// <param name="withZoom">ズームをするかどうか。</param>
		/// <param name="callback">アニメーション完了時に呼ぶ処理。</param>
		public void Play(bool withZoom, System.Action callback)
		{
			StartCoroutine(PlayRoutine(withZoom, callback));
		}

		private IEnumerator PlayRoutine(bool withZoom, System.Action callback)
		{
			yield return null;
			
			// コールバック（完了処理）を呼ぶ。
			if (callback != null) callback();
		}
	}
}
