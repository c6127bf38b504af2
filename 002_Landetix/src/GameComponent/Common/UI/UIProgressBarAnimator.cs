using System;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	public class UIProgressBarAnimator : GameBehaviour
	{
		/// <summary>
		/// 目標値
		/// </summary>
		private float targetValue = 1000;
		
		/// <summary>
		/// アニメーションにかかる時間
		/// </summary>
		[SerializeField]
		private float duration = 1f;

		/// <summary>
		/// 100%を超えたら終了するのか連続でループするのか
		/// </summary>
		[SerializeField]
		private bool canOverMax = true;

		/// <summary>
		/// 現在時刻かアニメーションが始まった時刻か
		/// 割合を計算する際に必要
		/// </summary>
		private float startTime = -1f;
		
		/// <summary>
		/// progressBarに渡す値
		/// </summary>
		[SerializeField]
		private float value;

		/// <summary>
		/// 満了コールバック
		/// </summary>
		private Func<bool> reachedFullCallback;

		/// <summary>
		/// Targetに達したときのコールバック
		/// </summary>
		private Action reachedTargetCallback;

		/// <summary>
		/// ProgressBarへの参照
		/// </summary>
		private UIProgressBar progressBar = null;
		
		/// <summary>
		/// 前の回の時刻のvalue
		/// </summary>
		private float prevValue = 0f;

		/// <summary>
		/// progressBarに渡す値
		/// </summary>
		public float Value { get { return value; } }

		/// <summary>
		/// バーの増減にかける時間[秒]
		/// </summary>
		public float Duration { get { return duration; } set { duration = value; } }

		/// <summary>
		/// 目標値を取得する
		/// </summary>
		/// <value>The target value.</value>
		public float TargetValue { get { return targetValue; } }

		private void Start()
		{
			progressBar = GetComponent<UIProgressBar>();
			
			// A duration of zero would divide by zero in the lerp fraction.
			if (this.Duration == 0f)
			{
				duration = 1f;
			}
		}

		/// <summary>
		/// アニメーションが必要な際にだけアニメーションさせるUpdate処理
		/// </summary>
		private void FixedUpdate()
		{
			// 目標値と前の回の値が異なるときはアニメーションが必要
			// さらにスタート時刻が渡されているときもアニメーションが必要。
			if (this.prevValue != this.targetValue && this.startTime >= 0f) 
			{
				var currentTime = Time.time;

				// 割合計算
				value = Mathf.Lerp(prevValue, targetValue, (currentTime-this.startTime) / this.Duration);

				if (this.canOverMax) 
				{
					// With canOverMax, the value can pass 1, meaning one full bar. Each time it
					// reaches 1, the bar restarts from 0 and targetValue drops by one. For
					// example, a target of 2.5 fills twice, then stops at 0.5. The remaining
					// duration is shortened by the time already used.
					if (this.targetValue-this.prevValue < (currentTime-this.startTime) / this.Duration) 
					{

						value = this.targetValue;
					}

					if (value >= 1f)
					{
						// 次の走行情報の事前セット
						this.duration = this.duration - (currentTime - this.startTime);
						value = 0f;
						this.prevValue = value;
						--this.targetValue;
						this.startTime = currentTime;

						if (this.reachedFullCallback != null) 
						{
							// startTime is set to -1 so the animation pauses until the callback
							// returns true and restarts it. Without a callback, the animation
							// restarts at once from the current time.
							this.startTime = -1f;
							var isNext = this.reachedFullCallback();

							if (isNext) 
							{
								this.StartAnim();
							}
						}
					}
				}

				this.SetProgressValue (value);
					
				// Duration is kept positive, because the restart above can subtract more than it
				// has.
				if (this.duration <= 0f) 
				{
					this.duration = 0.01f;
				}

				// Exact equality only holds once the lerp fraction reaches 1 or the target has
				// been set directly. After that, prevValue equals the target, so the animation
				// stops.
				if (value == targetValue) 
				{
					prevValue = targetValue;

					if (this.reachedTargetCallback != null) 
					{
						this.reachedTargetCallback ();
					}
				}
			}
		}

		/// <summary>
		/// UIProgressBarの値を指定された値に変更する
		/// </summary>
		/// <param name="value">Value.</param>
		private void SetProgressValue(float value)
		{
			if (this.progressBar == null)
			{
				this.progressBar = GetComponent<UIProgressBar>(); 
			}

			this.progressBar.value = value;
		}
		
		/// <summary>
		/// 新しい数値を指定して、アニメーションさせずに一気に書き換える
		/// </summary>
		/// <param name="newValue">New value.</param>
		public void SetValueWithoutAnimation(float newValue)
		{
			this.targetValue = newValue;
			this.prevValue = newValue;
			this.value = newValue;
			this.SetProgressValue (newValue);
		}

		/// <summary>
		/// targetValueを指定する
		/// </summary>
		/// <param name="newValue">New value.</param>
		/// <param name="startAnim">アニメーションを自動でスタートさせるならtrue</param>
		/// <param name="reachedFullCallback">Reached full callback.</param>
		/// <param name="reachedTargetCallback">Reached target callback.</param>
		public void SetValue(float newValue, bool startAnim = true, Func<bool> reachedFullCallback = null, Action reachedTargetCallback = null)
		{
			this.targetValue = newValue;
			// The animation resumes from the currently displayed value, not from the old target.
			this.prevValue = this.Value;
			this.reachedFullCallback = reachedFullCallback;
			this.reachedTargetCallback = reachedTargetCallback;

			if (startAnim)
			{
				SetProgressValue (this.Value);
				this.StartAnim();
			}
			else
			{
				this.startTime = -1f;
				this.SetProgressValue (this.Value);
			}
		}

		/// <summary>
		/// アニメーションをスタートさせます。
		/// </summary>
		public void StartAnim()
		{
			SetProgressValue (this.Value);
			this.startTime = Time.time;
		}
	}
}
