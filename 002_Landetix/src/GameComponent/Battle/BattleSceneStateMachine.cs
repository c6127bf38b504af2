/*
 * State machine for the battle scene that also handles tap-to-speed-up. Screen tap events from
 * BattleEventHandler set isScreenTapped. While EnableTapSpeedUp is on, a press raises pawn attack
 * speed to BattleTapSpeedupUtil.TapSpeedupScale and a release puts it back to 1.0. Initialize
 * resets the flags, subscribes the tap listener and then enters the "init" state.
 * WaitIfNotScreenIsTapped gives callers a wait that ends early on a tap.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// 戦闘状態のステートポインタ
	/// </summary>
	public class BattleSceneStateMachine : BattleStateMachine {
		private bool isScreenTapped = false;
		private bool enableTapSpeedUp = false;
		private bool isSpeedUpping = false;

		public bool EnableTapSpeedUp{
			set{
				this.enableTapSpeedUp = value;

				// Turning speed-up off while a tap is held puts the speed back to normal straight
				// away, instead of waiting for the release.
				if(!value)this.SetGameSpeedNormal();
			}
			get{return this.enableTapSpeedUp;}
		}

		protected override void Start(){}
		
		public override void Initialize(){
			this.isScreenTapped		= false;
			this.enableTapSpeedUp	= false;
			this.isSpeedUpping		= false;
			
			this.InitScreenTapFastFoward();

			base.Initialize();

			this.Goto("init");
		}

		private void SetGameSpeedUp()
		{
			// isSpeedUpping makes both setters act only on a change, so repeated presses do not
			// reapply the scale.
			if(!this.isSpeedUpping){
				this.isSpeedUpping = true;
				if(BattleMainSceneRoot.DoseExist){
					BattleMainSceneRoot.Instance.SetPawnAttackSpeed(BattleTapSpeedupUtil.TapSpeedupScale);
				}
			}
		}

		private void SetGameSpeedNormal()
		{
			if(this.isSpeedUpping){
				this.isSpeedUpping = false;
				if(BattleMainSceneRoot.DoseExist){
					BattleMainSceneRoot.Instance.SetPawnAttackSpeed(1.0f);
				}
			}
		}

		/// <summary>
		/// スクリーンタップリスナ
		/// </summary>
		private void InitScreenTapFastFoward(){
			BattleEventHandler.Instance.EventScreenTapListener += this.OnTappedScreenFastFoward;
		}
		/// <summary>
		/// スクリーンタップイベント処理
		/// </summary>
		private void OnTappedScreenFastFoward(BattleScreenTapEvent tapEvent){
			// Unity's overloaded == makes this true once the component is destroyed, so a
			// subscription that outlives the component does nothing.
			if(this == null || this.gameObject == null)return;

			if(tapEvent == BattleScreenTapEvent.RELEASE){
				this.isScreenTapped = false;

				if(this.EnableTapSpeedUp){
					this.SetGameSpeedNormal();
				}
			}else{
				this.isScreenTapped = true;

				if(this.EnableTapSpeedUp){
					this.SetGameSpeedUp();
				}
			}
		}


		private bool CheckScreenTapped(){
			return isScreenTapped;
		}

		public Coroutine WaitIfNotScreenIsTapped(float waitTime){
			return this.StartCoroutine(WaitIfNotScreenIsTappedJob(waitTime, CheckScreenTapped));
		}

		public static IEnumerator WaitIfNotScreenIsTappedJob(float waitTime, Func<bool> checkSreenTapped){
			float elapsedTime = 0.0f;

			// A waitTime of 0 or less ends at once. For 0.5 at 60 fps the loop runs about 30
			// frames, unless a tap ends it sooner.
			while(elapsedTime < waitTime) {
				if(checkSreenTapped()){
					// 画面がタップされた
					break;
				}

				elapsedTime += Time.deltaTime;
				yield return null;
			}
		}
	}
}
