/*
 * Displays an integer across a row of RoundDigitController children named "0", "1" and so on,
 * where "0" is the ones place. SetNumber switches every position instantly. ShowNumber steps
 * through each intermediate value one at a time, runs each step's per-position animations in
 * parallel and waits for all of them before the next step. isCurrentNumberSet and currentNumber
 * carry the shown value between calls. Initialize must run before either display method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Controller;


namespace Landetix.GameComponent.WarField.Controller {
	public class RoundDigitsContainerController : GameBehaviour {
		private float digitSpacing = 2;
		private float duration = 0.5f;
		
		private int maxDigitIndex;
		private bool isCurrentNumberSet;
		private int currentNumber;
		private int targetNumber;
		private Dictionary<string, RoundDigitController> roundDigitControllerMap;
		
		public void Initialize () {
			roundDigitControllerMap = new Dictionary<string, RoundDigitController> ();
			RoundDigitController[] roundDigitControllerArray = transform.GetComponentsInChildren<RoundDigitController> ();
			foreach (RoundDigitController roundDigitController in roundDigitControllerArray) {
				roundDigitController.Initialize ();
				roundDigitControllerMap.Add (roundDigitController.gameObject.name, roundDigitController);
			}

			maxDigitIndex = 0;
			// Counts consecutive names from "0": children "0", "1" and "2" stop the loop at 3, so
			// maxDigitIndex becomes 2.
			while (roundDigitControllerMap.ContainsKey (maxDigitIndex.ToString ())) {
				maxDigitIndex++;
			}
			maxDigitIndex--;

			isCurrentNumberSet = false;
		}
		
		private void ForEachRoundDigitControllerMap (Action<string, RoundDigitController> action) {
			foreach (KeyValuePair<string, RoundDigitController> roundDigitController in roundDigitControllerMap) {
				action (roundDigitController.Key, roundDigitController.Value);
			}
		}

		public IEnumerator ShowNumber (int targetNumber, Action callback) {
			bool isCountDown = true;
			this.targetNumber = targetNumber;
			float time = duration;
			float speed = 1;
			if (isCurrentNumberSet) {
				if (currentNumber == this.targetNumber) {
					if (callback != null) {
						callback ();
					}
					yield break;
				}
				if (currentNumber < this.targetNumber) {
					isCountDown = false;
				}
				// Spreads the fixed duration over all steps. Going from 3 to 7 gives speed 4, so
				// each step gets 0.125 s and the clips play four times faster, and the whole count
				// still takes about 0.5 s. On the first call there is no known value, so one step
				// of 0.5 s at speed 1 goes straight to the target.
				speed = Mathf.Abs (currentNumber - this.targetNumber);
				time = time / speed;
			}
			
			//1フレーム分ぐらいの時間表示チェック
			float minimumDisplayDuration = 1f / Application.targetFrameRate;
			// Steps shorter than about one frame are set to 0, which makes each digit snap to its
			// final state without waiting.
			if (time <= minimumDisplayDuration) {
				time = 0;
			}
			
			while (currentNumber != this.targetNumber) {
				bool isFinishedCalcNextDigit = false;
				// The lambda captures the flag. ShowNextNumber updates currentNumber before
				// calling back, which moves the outer loop forward.
				StartCoroutine (ShowNextNumber (isCountDown, time, speed, () => {
					isFinishedCalcNextDigit = true;
				}));
				while (!isFinishedCalcNextDigit) {
					yield return null;
				}
			}

			if (callback != null) {
				callback ();
			}

			yield break;
		}

		private IEnumerator ShowNextNumber (bool isCountDown, float time, float speed, Action callback) {
			
			//今回の数字を決める
			int nextNumber = 0;
			if (isCurrentNumberSet) {
				// Moves one unit toward the target; the first display instead jumps straight to
				// targetNumber.
				nextNumber = isCountDown ? currentNumber - 1 : currentNumber + 1;
			}
			else {
				nextNumber = targetNumber;
			}

			//今回の数字を表示するために、それぞれの桁にどの数字を表示する必要があるか計算させる
			Dictionary<RoundDigitController, string> nextDigitByRoundDigitController = CalcNextDigit (nextNumber);

			int changingCount = 0;
			ForEachRoundDigitControllerMap ((name, roundDigitController) => {
				
				//次の表示数値の桁に応じて、表示する数字を取得
				string nextDigit = string.Empty;
				// Positions beyond the number's length get an empty digit, which hides them.
				if (nextDigitByRoundDigitController.ContainsKey (roundDigitController)) {
					nextDigit = nextDigitByRoundDigitController [roundDigitController];
				}

				//数字の横のズレを取得
				float xOffset = CalcXOffset(name, nextNumber, nextDigit);
				
				// Incremented before StartCoroutine because the digit coroutine can call back
				// synchronously, for an unchanged digit or zero time, before the start call
				// returns.
				changingCount++;
				if (isCountDown) {
					StartCoroutine (roundDigitController.CountDownDigit (nextDigit, xOffset, time, speed, () => {
						changingCount--;
					}));
				}
				else {
					StartCoroutine (roundDigitController.CountUpDigit (nextDigit, xOffset, time, speed, () => {
						changingCount--;
					}));
				}
			});

			//全てが終わるまで待つ
			while (changingCount > 0) {
				yield return null;
			}
			
			currentNumber = nextNumber;
			isCurrentNumberSet = true;
			
			if (callback != null) {
				callback ();
			}
			
			yield break;
		}

		public void SetNumber (int targetNumber) {
			//数字を表示するために、それぞれの桁にどの数字を表示する必要があるか計算させる
			Dictionary<RoundDigitController, string> nextDigitByRoundDigitController = CalcNextDigit (targetNumber);

			ForEachRoundDigitControllerMap ((name, roundDigitController) => {
				
				//表示する数字を取得
				string nextDigit = string.Empty;
				if (nextDigitByRoundDigitController.ContainsKey (roundDigitController)) {
					nextDigit = nextDigitByRoundDigitController [roundDigitController];
				}

				//数字の横のズレを取得
				float xOffset = CalcXOffset(name, targetNumber, nextDigit);

				//表示する数字を設定
				roundDigitController.ChangeDigit (nextDigit, xOffset);
			});
			
			currentNumber = targetNumber;
			isCurrentNumberSet = true;
		}
		
		//今回の数字を表示するために、それぞれの桁にどの数字を表示する必要があるか計算させる
		private Dictionary<RoundDigitController, string> CalcNextDigit (int targetNumber) {
			int numberBase = 10;
			int remainingNumber = targetNumber;
			int index = 0;
			Dictionary<RoundDigitController, string> nextDigitByRoundDigitController = new Dictionary<RoundDigitController, string> ();
			do {
				int mod;
				// Peels off the lowest decimal digit: 305 gives 5 for "0", then 0 for "1", then 3
				// for "2". The do-while makes 0 still show as "0", and digits beyond maxDigitIndex
				// are dropped.
				remainingNumber = Math.DivRem(remainingNumber, numberBase, out mod);
				nextDigitByRoundDigitController.Add(roundDigitControllerMap[index.ToString()], mod.ToString());
				index++;
			} while(remainingNumber > 0 && index <= maxDigitIndex);

			return nextDigitByRoundDigitController;
		}

		private float CalcXOffset (string roundDigitName, int targetNumber, string targetDigit) {
			float xOffset = 0;
			
			//一桁の場合は普通に表示
			if (targetNumber >= 10) {
				//左右の数字の位置補正
				//0の横幅をキリの良いものにしているので、少しでもズレがあると使えなくなってしまう
				if (roundDigitName == "0") {
					// With 15, position "0" showing "5" moves right by (52 + 2) * 0.5 = 27 and
					// position "1" showing "1" moves left by (48 + 2) * 0.5 = 25. Any other
					// position also shifts left by half its own digit's width, and a single-digit
					// number stays at 0.
					xOffset += (RoundDigitController.DigitWidth(targetDigit) + digitSpacing) * 0.5f;
				}
				else {
					xOffset -= (RoundDigitController.DigitWidth(targetDigit) + digitSpacing) * 0.5f;
				}
			}
			return xOffset;
		}
	}
}
