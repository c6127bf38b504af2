/*
 * Holds the animation phase shared by all special-area icons under this object and throttles their
 * sound effects. StartAnimation and StartBlinkAnimation each start a looping linear iTween on this
 * object that moves ReferenceTime or ReferenceBlinkTime from 0 to 1 over the given clip length,
 * and each icon reads that value as its normalized time. A repeat call while a tween is running
 * starts nothing new. OnAreaTypeIconTurnedOff counts icons down and, at zero, stops both tweens
 * and clears the flags so the next icon starts them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.WarField.Controller {
    
    /// <summary>
    /// 特殊エリアのアイコン同士のアニメーションの同期、SEの管理をする。
    /// </summary>
    public class SpecialAreaIconSyncController : GameBehaviour {

    	//フェイズの遷移などをまたぐとき、Animationのnormalizedtimeが変わっちゃいそうだから同期させるために用意
		[SerializeField] public float ReferenceTime;
		[SerializeField] public float ReferenceBlinkTime;

		private bool isPlayingAnimation;
		private bool isPlayingBlinkAnimation;
		/// <summary>
		/// Only StartAnimation raises this count, and StartBlinkAnimation leaves it unchanged.
		/// </summary>
		private int animationCount;

		private Dictionary<string,Dictionary<string,long>> lastPlayTimeDict = new Dictionary<string,Dictionary<string, long>>();
		private long playSEIntervalTime = 500;//ミリ秒

		public void StartAnimation(float length){
			animationCount++;
			if(isPlayingAnimation){
				return;
			}

			isPlayingAnimation = true;

			System.Action<float> action = (val) => {
				ReferenceTime = val;
			};
			
			// With a 2-second clip, ReferenceTime reaches 0.5 after 1 second and wraps to 0 at 2
			// seconds.
			global::iTween.ValueTo(this.gameObject,global::iTween.Hash(
				"from",0.0f,
				"to",1.0f,
				"easetype",global::iTween.EaseType.linear,
				"looptype",global::iTween.LoopType.loop,
				"time",length,
				"onupdate",action
			));
		}

		public void StartBlinkAnimation(float length){

			if(isPlayingBlinkAnimation){
				return;
			}
			isPlayingBlinkAnimation = true;

			System.Action<float> action = (val) => {
				ReferenceBlinkTime = val;
			};
			
			global::iTween.ValueTo(this.gameObject,global::iTween.Hash(
				"from",0.0f,
				"to",1.0f,
				"easetype",global::iTween.EaseType.linear,
				"looptype",global::iTween.LoopType.loop,
				"time",length,
				"onupdate",action
			));
		}

		public void OnAreaTypeIconTurnedOff(){
			animationCount--;
			// The count is clamped at zero, and iTween.Stop on this object ends both the loop
			// tween and the blink tween.
			if(animationCount <= 0){
				animationCount = 0;
				isPlayingAnimation = false;
				isPlayingBlinkAnimation = false;
				
				global::iTween.Stop(this.gameObject);
			}
		}

		//同じSEの決定が同時に鳴ってたらみっともない
		public void PlaySE(string seBank, string seEvent){

			// The first play of a bank and event pair records the time and plays. A later play is
			// dropped if it falls within playSEIntervalTime of the last recorded play. For
			// example, with last=1000, a call at 1400 returns, and a call at 1600 plays and
			// records 1600.
			if(!lastPlayTimeDict.ContainsKey(seBank)){
				Dictionary<string,long> tmp = new Dictionary<string, long>{ { seEvent, global::DateUtil.UnixTime() } };
				lastPlayTimeDict.Add(seBank, tmp);
			}else if(!lastPlayTimeDict[seBank].ContainsKey(seEvent)){
				lastPlayTimeDict[seBank].Add(seEvent,global::DateUtil.UnixTime());
			}else{
				var last = lastPlayTimeDict[seBank][seEvent];
				//もし前回の再生からある程度時間が経ってたらすぐ再生、こうしないとずっと音が鳴る
				if(last + playSEIntervalTime > global::DateUtil.UnixTime()){
					return;
				}else{
					lastPlayTimeDict[seBank][seEvent] = global::DateUtil.UnixTime();	
				}
			}

			Singleton<DeALAudio>.Instance.Play(seBank,seEvent);
		}
    }
}
