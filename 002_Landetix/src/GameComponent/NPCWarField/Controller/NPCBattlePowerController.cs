/*
 * Drives three fire particles (left, center, right) that stand for a battle power of 0 to 3. It
 * keeps a numeric label in step with the value and places a countdown timer over the next fire to
 * light. OnActivate must run before the gauge or burn-out coroutines, because it resolves the
 * three particle controllers they use. BattlePowerGaugeUpdater lights or puts out fires by
 * comparing against lastBattlePowerValue, while BurnOut handles spending a given amount. Timer
 * text is built from localized full-width digits, and Start keeps all three fire objects active.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.NPCWarField.Controller {

	/// <summary>
	/// クリソウミ用バトルパワー
	/// </summary>
	public class NPCBattlePowerController : UIBattlePower
	{
		/// <summary>
		/// バトルパワーのタイマー
		/// </summary>
		[SerializeField]
		private UIWidget timerLabelWidget;

		/// <summary>
		/// 左側のパーティクル
		/// </summary>	
		private BattlePowerParticleController leftParticle;

		/// <summary>
		/// 真ん中側のパーティクル
		/// </summary>
		private BattlePowerParticleController centerParticle;

		/// <summary>
		/// 右側のパーティクル
		/// </summary>	
		private BattlePowerParticleController rightParticle;

		/// <summary>
		/// バトルパワー表示用のラベル
		/// </summary>
		[SerializeField]
		private UILabel bpNumLabel;

		protected override void OnActivate()
		{
			// Base activation runs first. The three fires are then found in children of LeftFire,
			// CenterFire and RightFire, and activation throws if any is missing, so a mis-built
			// prefab fails here rather than later at a null particle.
			base.OnActivate();

		    leftParticle = LeftFire.GetComponentInChildren<BattlePowerParticleController>();
		    centerParticle = CenterFire.GetComponentInChildren<BattlePowerParticleController>();
		    rightParticle = RightFire.GetComponentInChildren<BattlePowerParticleController>();

			if(leftParticle == null ||
			   centerParticle == null ||
			   rightParticle == null) {
				throw new Exception("BattlePowerParticleController has to be attached in child gameobject!");
			}

		}		

        /// <summary>
        /// BPを消費する
        /// </summary>
        /// <param name="beforeValue">消費前の値</param>
        /// <param name="useBP">消費するBP</param>
        public IEnumerator BurnOut(int beforeValue, int useBP)
		{
			// Inactivate is called before the amount check, so it runs even when the check below
			// throws.
			Inactivate();
			
			if(beforeValue < useBP) {
				throw new Exception("invalid BattlePower");	
			}
			int afterValue = beforeValue - useBP;
			
			// Only fires whose threshold is crossed go out. Example: before 3 and use 2 give after
			// 1; center (2 ≤ 3, 1 < 2) and right (3 ≤ 3, 1 < 3) burn out, and left stays lit. A
			// useBP of 0 skips every effect but still rewrites the label.
			if(beforeValue > afterValue) { //BpTimerから使ってない時やレベルアップ時とかに発動させたくないから
				if(1 <= beforeValue &&
				   afterValue < 1) {
					leftParticle.BurnOut();
				}
				if(2 <= beforeValue &&
				   afterValue < 2) {
					centerParticle.BurnOut();
				}
				if(3 <= beforeValue &&
				   afterValue < 3) {
					rightParticle.BurnOut();
				}
			}
			
		    bpNumLabel.text = afterValue.ToString();
			
			// Holds the coroutine for one second, so callers that yield on it wait for the
			// burn-out effect.
			yield return new WaitForSeconds(1);
			
			yield break;
		}

		/// <summary>
		/// UIBattlePowerのオーバーライド。タイマー値を全角に直す
		/// </summary>
		/// <param name="battlePower">bp.</param>
		protected override void UpdateBattlePowerTimer(BattlePower battlePower)
		{
			if(timerLabel == null) {
				return;
			}
			
			// The timer is moved over the fire that will light next before its text is set.
			UpdateTimerPosition(battlePower.Value);
			
			long rawDispSecond = battlePower.TimeToNextReocover;
			
			// A negative time to recovery clears the text.
			if(rawDispSecond < 0) 
			{
				timerLabel.text = string.Empty;
			} 
			else 
			{
				// Example: 125 seconds gives minute 2 and second 5, which are passed to the
				// wide_timer text as "02" and "05" in full-width digits.
				long dispSecond = rawDispSecond % 60; // 秒
				long rawDispMinute = rawDispSecond / 60; // 分
				
				timerLabel.text = TeldaRel.Localize.Text.Get(
					"wide_timer",
					FormatWideNumber(rawDispMinute, "{0:00}"),
					FormatWideNumber(dispSecond, "{0:00}"));
			}
		}
		
		protected string FormatWideNumber(long n, string format = "{0}") {
			var sb = new System.Text.StringBuilder();
			// Each character of the formatted number is looked up on its own as
			// wide_number.<char>; for n = 5 with "{0:00}" the keys are wide_number.0 and
			// wide_number.5.
			foreach (var c in string.Format(format, n)) {
				sb.Append(TeldaRel.Localize.Text.Get(string.Format("wide_number.{0}", c.ToString())));
			}
			return sb.ToString();
		}

		/// <summary>
		/// 一個ずつ炎をつけたり消えたりさせるアニメーション
		/// </summary>
		/// <returns>The gauge updater.</returns>
		protected override IEnumerator BattlePowerGaugeUpdater(BattlePower battlePower)
		{
			int currentValue = battlePower.Value;
			float waitTime = 0.05f;

			if(currentValue != lastBattlePowerValue) 
			{
				bpNumLabel.text = currentValue.ToString();
			}

			// A rising value lights fires from left to right up to currentValue, pausing 0.05
			// seconds after each. lastBattlePowerValue is set after the steps, so the next call
			// compares against this value.
			if (lastBattlePowerValue < currentValue)
			{
				if (currentValue > 0)
				{
					leftParticle.CatchFire();
					yield return new WaitForSeconds(waitTime);
				}
				if (currentValue > 1)
				{
					centerParticle.CatchFire();
					yield return new WaitForSeconds(waitTime);
				}
				if (currentValue > 2)
				{
					rightParticle.CatchFire();
					yield return new WaitForSeconds(waitTime);
				}
				lastBattlePowerValue = currentValue;
			}
			else if(lastBattlePowerValue > currentValue) 
			{
				// A falling value puts out each fire whose index is at or above currentValue; for
				// a drop to 1, center and right burn out.
				if(currentValue < 1)
				{
					leftParticle.BurnOut();
					yield return new WaitForSeconds(waitTime);
				}
				if(currentValue < 2)
				{
					centerParticle.BurnOut();
				}
				if(currentValue < 3)
				{
					rightParticle.BurnOut();
					yield return new WaitForSeconds(waitTime);
				}
				
				lastBattlePowerValue = currentValue;
			}

			yield break;
		}
		
		///
		/// 次に点く炎の位置にタイマーを合わせる
		/// 
        private void UpdateTimerPosition(int value)
		{
			// Value 0 puts the timer over left, 1 over center and 2 over right. A value of 3 or
			// more, or a negative value, hides the timer because no fire is left to light.
			switch(value) {
				case 0:
					SetTimerPosition(leftParticle.transform);
					break;
				case 1:
					SetTimerPosition(centerParticle.transform);
					break;
				case 2:
					SetTimerPosition(rightParticle.transform);
					break;
				default:
					timerLabelWidget.gameObject.SetActive(false);
					break;
			}
		}
		
		private void SetTimerPosition(Transform parent)
		{
			// Moves the timer to the fire's world position, shows it, and puts the widget's parent
			// on the 2DUI_Front layer.
			timerLabelWidget.transform.position = parent.position;
			timerLabelWidget.gameObject.SetActive(true);
			
            NGUITools.SetLayer(timerLabelWidget.transform.parent.gameObject, LayerMask.NameToLayer("2DUI_Front"));
		}

	    /// <summary>
	    /// バトルパワータイマーの表示
	    /// </summary>
	    public void ShowTimerLabel()
	    {
	        // Changes only alpha, so it does not undo the SetActive(false) that
	        // UpdateTimerPosition applies at full power.
	        timerLabelWidget.alpha = 1;
	    }

        /// <summary>
        /// バトルパワータイマーの非表示
        /// </summary>
        public void HideTimerLabel()
        {
            timerLabelWidget.alpha = 0;
        }

        #region クリソウミ用に炎を常に表示しておくよう変更

        protected override void Start()
		{
			// Replaces the base Start without calling it. All three fire objects stay active, so
			// their lit state comes only from the particle controllers, and Activate runs only
			// when activatesOnStart is set.
			LeftFire.SetActive(true);
			CenterFire.SetActive(true);
			RightFire.SetActive(true);
			
			if(activatesOnStart) {
				Activate();
			}
		}

    	#endregion
		
	}
}
