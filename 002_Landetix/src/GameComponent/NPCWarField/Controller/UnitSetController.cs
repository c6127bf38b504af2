/*
 * Loops the CurrentUnit animation that marks the selected unit, and stops it at the end of a
 * cycle. The loop and stop coroutines share a three-state flag.
 */
using System;
using System.Collections;
using UnityEngine;

using Landetix.Library;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// 選択ボタン下のグローエフェクトと矢印の
	/// アニメーションを制御するクラス
	/// </summary>
	public class UnitSetController : GameBehaviour
	{
		private enum AnimationState
		{
			NotCurrent,
			Current,
			StoppingCurrent
		}

		/// <summary>
		/// Starts with an empty handler so OnDestroy can raise it with no subscribers.
		/// </summary>
		event Action destroy = () => { };

		Animation anim;

		AnimationState currentAnimationState = AnimationState.NotCurrent;

		[SerializeField]
		public float CurrentAnimationRate;

		void Start()
		{
			anim = GetComponent<Animation>();
			anim["CurrentUnit"].layer = 0;
			// WrapMode.Once lets the loop see each cycle end and replay it.
			anim["CurrentUnit"].wrapMode = WrapMode.Once;
		}

		void OnDestroy()
		{
			destroy();
		}

		/// <summary>
		/// 現在選択中であることを示すアニメーションを始める
		/// </summary>
		public void ShowCurrent()
		{
			StartCoroutine(PlayCurrentLoop());
		}

		/// <summary>
		/// 現在選択中であることを示すアニメーションを中止する
		/// </summary>
		/// <param name="callback">中止完了時に呼ばれるコールバック</param>
		public void HideCurrent(Action callback)
		{
			StartCoroutine(PlayStopCurrent(callback));
		}

		public void HideCurrent()
		{
			StartCoroutine(PlayStopCurrent(null));
		}

		IEnumerator PlayCurrentLoop()
		{
			while(true)
			{
				currentAnimationState = AnimationState.Current;
				anim.Play("CurrentUnit");
				yield return null;

				while(anim.IsPlaying("CurrentUnit") &&
					currentAnimationState == AnimationState.Current)
				{
					yield return null;
				}

				// Leaves once HideCurrent has changed the state, so no new cycle starts.
				if(currentAnimationState != AnimationState.Current) break;
			}
		}

		IEnumerator PlayStopCurrent(Action callback)
		{
			if(currentAnimationState == AnimationState.NotCurrent)
			{
				if(callback != null) callback();
				yield break;
			}

			if(currentAnimationState == AnimationState.Current)
			{
				// The one-frame yield lets the loop notice the new state before this waits for the
				// current cycle to end.
				currentAnimationState = AnimationState.StoppingCurrent;
				yield return null;
			}
			else if(currentAnimationState == AnimationState.StoppingCurrent)
			{
				// A second stop request while one is pending calls back at once, without waiting
				// for the cycle.
				if(callback != null) callback();
				yield break;
			}

			while(anim.IsPlaying("CurrentUnit"))
			{
				// If ShowCurrent has set Current again in the meantime, the stop is abandoned, but
				// the callback still runs.
				if(currentAnimationState != AnimationState.StoppingCurrent)
				{
					if(callback != null) callback();
					yield break;
				}
				yield return null;
			}
			anim.Stop("CurrentUnit");
			currentAnimationState = AnimationState.NotCurrent;

			if(callback != null) callback();
		}
	}
}
