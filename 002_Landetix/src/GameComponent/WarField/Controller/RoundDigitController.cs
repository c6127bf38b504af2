/*
 * Shows one digit position of a number with NGUI sprites, one sprite per digit value, and switches
 * between them either instantly or by playing a hide clip on the old digit and a show clip on the
 * new one. Initialize must run first: it builds the lookup maps keyed by GameObject names and
 * hides every sprite. currentDigit remembers the visible digit, with empty meaning none, and each
 * switch hides that digit, shows the requested one at the given horizontal offset and records it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Controller;

namespace Landetix.GameComponent.WarField.Controller {
	public class RoundDigitController : GameBehaviour {
		//0以外は同じ横幅でないと厳しい…。現状全て詰めて表示させているので。
		static private Dictionary<string, float> validWidthMap = new Dictionary<string, float>{{"0", 52}, {"1", 48}, {"2", 52}, {"3", 52}, {"4", 52}, {"5", 52}, {"6", 52}, {"7", 52}, {"8", 52}, {"9", 52}};

		private Dictionary<string, UISprite> digitUISpriteMap;
		private Dictionary<string, Animation> animationMap;
		private string currentDigit;
		private string targetDigit;

		/// <summary>
		/// Pixel width of a single digit "0" to "9"; any other key, including the empty string,
		/// makes the dictionary indexer throw KeyNotFoundException.
		/// </summary>
		static public float DigitWidth(string number) {
			return validWidthMap[number];
		}

		public void Initialize () {
			
			//数字を描画するためのUISpriteの参照を保持
			digitUISpriteMap = new Dictionary<string, UISprite> ();
			UISprite[] DigitUISpriteList = GetComponentsInChildren<UISprite> ();
			foreach (UISprite DigitUISprite in DigitUISpriteList) {
				// Keyed by the sprite's parent name, so each sprite has to sit under a GameObject
				// named for its digit; two parents with the same name make Add throw.
				digitUISpriteMap.Add (DigitUISprite.transform.parent.gameObject.name, DigitUISprite);
			}
			
			//アニメーションの参照を保持
			animationMap = new Dictionary<string, Animation> ();
			Animation[] animationlist = GetComponentsInChildren<Animation> ();
			foreach (Animation animationa in animationlist) {
				// Clamp lets each clip stop at its end, so isPlaying turns false and the wait loop
				// in CountUpDigit can finish.
				animationa.wrapMode = WrapMode.Clamp;
				animationMap.Add (animationa.gameObject.name, animationa);
			}

			//画像を消す
			ForEachDigitUISprite ((name, digitUISprite) => {
				digitUISprite.alpha = 0;
			});
			currentDigit = string.Empty;
		}
		
		private void ForEachDigitUISprite (Action<string, UISprite> action) {
			foreach (KeyValuePair<string, UISprite> digitUISprite in digitUISpriteMap) {
				action (digitUISprite.Key, digitUISprite.Value);
			}
		}

		public IEnumerator CountUpDigit (string targetDigit, float xOffset, float time, float speed, Action callback) {
			this.targetDigit = targetDigit;

			// An unchanged digit completes at once, with no animation and without reapplying
			// xOffset.
			if (currentDigit == this.targetDigit) {
				if (callback != null) {
					callback ();
				}
				yield break;
			}
			
			UISprite currentDigitUISprite = null;
			UISprite targetDigitUISprite = null;
			Animation currentDigitAnimation = null;
			Animation targetDigitAnimation = null;

			if (currentDigit != string.Empty) {
				currentDigitUISprite = digitUISpriteMap[currentDigit];
				currentDigitAnimation = animationMap [currentDigit];
				currentDigitAnimation ["RoundDigitHideDownward"].speed = speed;
				currentDigitAnimation.Play ("RoundDigitHideDownward");
			}

			if (targetDigit == string.Empty) {
			}
			else {
				targetDigitUISprite = digitUISpriteMap[this.targetDigit];
				targetDigitAnimation = animationMap[this.targetDigit];
				targetDigitAnimation.transform.localPosition = new Vector3(xOffset, 0f, 0f);
				targetDigitAnimation ["RoundDigitShowDownward"].speed = speed;
				targetDigitAnimation.Play ("RoundDigitShowDownward");
			}

			//Updateのタイプが、NGUI4.0.4だとManual、理想は自動で同時だけど
			while (true) {
				// Each frame, the sprites whose clip is still running are marked changed so NGUI
				// redraws them. The loop ends once both clips have stopped or time, reduced by
				// Time.deltaTime each frame, reaches zero. With time already 0 it exits before
				// yielding, so the switch completes in the same frame.
				bool isPlaying = false;
				if (currentDigitAnimation != null && currentDigitAnimation.isPlaying) {
					currentDigitUISprite.MarkAsChanged();
					isPlaying = true;
				}
				if (targetDigitAnimation != null && targetDigitAnimation.isPlaying) {
					targetDigitUISprite.MarkAsChanged();
					isPlaying = true;
				}
				if (!isPlaying || time <= 0) {
					break;
				}
				time -= Time.deltaTime;
				yield return null;
			}

			// The final state is forced whether the clips finished or time ran out: the old sprite
			// becomes transparent and the new one opaque at xOffset.
			if (currentDigitAnimation != null) {
				currentDigitUISprite.alpha = 0;
				currentDigitUISprite.MarkAsChanged();
			}
			if (targetDigitAnimation != null) {
				targetDigitAnimation.transform.localPosition = new Vector3(xOffset, 0f, 0f);
				targetDigitUISprite.alpha = 1;
				targetDigitUISprite.MarkAsChanged();
			}

			currentDigit = targetDigit;

			if (callback != null) {
				callback ();
			}
			
			yield break;
		}

		public IEnumerator CountDownDigit (string targetDigit, float xOffset, float time, float speed, Action callback) {
			// Plays the same clips as counting up, so direction changes nothing at this level.
			return CountUpDigit (targetDigit, xOffset, time, speed, callback);
		}

		/// <summary>
		/// Instant variant with no clips, only alpha swaps and the position; an empty targetDigit
		/// leaves this position blank.
		/// </summary>
		public void ChangeDigit (string targetDigit, float xOffset) {
			this.targetDigit = targetDigit;

			//前回の数字を消す
			if (currentDigit != string.Empty) {
				UISprite currentDigitUISprite = digitUISpriteMap[currentDigit];
				currentDigitUISprite.alpha = 0;
				currentDigitUISprite.MarkAsChanged();
			}
			
			//新たな数字を表示
			if (this.targetDigit != string.Empty) {
				UISprite targetDigitUISprite = digitUISpriteMap[this.targetDigit];
				targetDigitUISprite.alpha = 1;
				targetDigitUISprite.MarkAsChanged();

				animationMap[this.targetDigit].transform.localPosition = new Vector3(xOffset, 0f, 0f);
			}
			currentDigit = targetDigit;
		}
	}
}
