/*
 * Shows an area count as up to five digit sprites placed between two side objects, and can animate
 * a change from one value to another. One of the two Initialize overloads lays out the digit slots
 * and fills each slot's "Before" and "After" sprites. StartShowAnimation plays the in clips,
 * waits, plays the out clips and then flags the object so Update destroys it.
 * UpdateAnimationRoutine, which a caller runs as a coroutine, plays the in clips, the per-digit
 * count-up, the wait and the out clips in sequence. The group routines share one pattern: a local
 * counter is raised before each clip starts and lowered by that clip's callback, and the routine
 * waits until the counter is back at zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public class NPCAreaCountDialog : GameBehaviour
	{
		
		/// <summary>
		/// Number of digit slots. Together with offsetNum it sets how far the layout shifts for
		/// shorter numbers.
		/// </summary>
		private int maxDigit = 5;
		private float offsetNum = 35f;
		/// <summary>
		/// Values just below a new digit count. They are shown with a leading zero so that the
		/// extra slot the next value needs is already laid out.
		/// </summary>
		private List<uint> specialNumbers = new List<uint>{9, 99, 999};
		private float offsetPosX;
		/// <summary>
		/// Values above this are shown as "9999+".
		/// </summary>
		private uint maxAreaNum = 9999;
		
		[SerializeField] private bool isShowDebug;
		[SerializeField] private bool isCountUpDebug;
		[SerializeField] private int debugAreaCount = 1234;
		[SerializeField] private float waitTime = 1.5f;
		
		
		[SerializeField] private GameObject dai;
		[SerializeField] private GameObject jin;
		[SerializeField] private GameObject firstDigit;
		[SerializeField] private GameObject secondDigit;
		[SerializeField] private GameObject thirdDigit;
		[SerializeField] private GameObject fourthDigit;
		[SerializeField] private GameObject fifthDigit;
		
		[SerializeField] private Animation highScoreContainer;
		[SerializeField] private Animation vignettingContainer;
		[SerializeField] private Animation countSet;
		
		private List<GameObject> targetObj = new List<GameObject>();
		private bool isFinished;
		
		
		void Start()
		{
			if (isShowDebug) 
			{
				// The unchecked cast turns a negative debug value into a large uint, which then
				// shows as the capped "9999+" form.
				Initialize(unchecked((uint)debugAreaCount));
			} else if (isCountUpDebug)
			{
				Initialize(unchecked((uint)debugAreaCount), unchecked((uint)(debugAreaCount + 1)));
			}
		}
		
		void Update()
		{
			// Set by OnFinishShow at the end of StartShowAnimation's sequence.
			if (isFinished) 
			{
				Destroy(gameObject);
			}
		}
		
		public void Initialize(uint areaNumber)
		{
			string sourceNameStr;

			if (areaNumber <= maxAreaNum) 
			{
				sourceNameStr = areaNumber.ToString(); 
			} else {
				// Yields five characters. After reversal the "+" lands in firstDigit, and
				// SetNumber shows it as the "plus" sprite.
				sourceNameStr = maxAreaNum.ToString() + "+";
			}

			this.targetObj = new List<GameObject>();
			char[] sourceNameArray = sourceNameStr.ToCharArray();
			// Reversed so that index 0, and therefore firstDigit, holds the ones place.
			Array.Reverse(sourceNameArray);
			// Each missing digit shifts the layout by 35. For example, 1234 has 4 characters, so
			// the offset is (5 - 4) × 35 = 35.
			this.offsetPosX = (maxDigit - sourceNameArray.Length) * offsetNum;
			
			this.dai.SetActive(true);
			// Offsets are added to the current positions, so this expects the objects to start at
			// their authored layout.
			this.dai.transform.localPosition = new Vector3(this.dai.transform.localPosition.x + offsetPosX, this.dai.transform.localPosition.y);
			this.jin.SetActive(true);
			this.jin.transform.localPosition = new Vector3(this.jin.transform.localPosition.x - offsetPosX, this.jin.transform.localPosition.y);
			
			
			// Slots that the loop does not reach stay hidden. SetNumber re-activates each slot
			// that it fills.
			this.firstDigit.SetActive(false);
			this.secondDigit.SetActive(false);
			this.thirdDigit.SetActive(false);
			this.fourthDigit.SetActive(false);
			this.fifthDigit.SetActive(false);
			
			for (int digit = 0; digit < sourceNameArray.Length; digit++) {
				string number = sourceNameArray[digit].ToString();
				switch(digit + 1) 
				{
					case 1 : 
						SetDigitPosition(firstDigit);
						// With a single value, Before and After are the same. JinCountUpRoutine
						// then skips these slots.
						SetNumber(number, firstDigit, "Before");
						SetNumber(number, firstDigit, "After");
						targetObj.Add(firstDigit);
						break;
					case 2 : 
						SetDigitPosition(secondDigit);
						SetNumber(number, secondDigit, "Before");
						SetNumber(number, secondDigit, "After");
						targetObj.Add(secondDigit);
						break; 
					case 3 : 
						SetDigitPosition(thirdDigit);
						SetNumber(number, thirdDigit, "Before");
						SetNumber(number, thirdDigit, "After");
						targetObj.Add(thirdDigit);
						break;
					case 4 : 
						SetDigitPosition(fourthDigit);
						SetNumber(number, fourthDigit, "Before");
						SetNumber(number, fourthDigit, "After");
						targetObj.Add(fourthDigit);
						break;    
					case 5 : 
						SetDigitPosition(fifthDigit);
						SetNumber(number, fifthDigit, "Before");
						SetNumber(number, fifthDigit, "After");
						targetObj.Add(fifthDigit);
						break;
				}
			}
		}
		
		public void Initialize(uint beforeAreaNumber, uint afterAreaNumber)
		{
			string beforeNameStr;

			if (specialNumbers.Contains(beforeAreaNumber))
			{
				// For example, 99 becomes "099", which uses three slots, so a change to 100 has a
				// slot for its hundreds digit.
				beforeNameStr = "0" + beforeAreaNumber;
			} else if (beforeAreaNumber == maxAreaNum)
            {
				// The trailing space reserves a fifth slot, so a change to "9999+" has room for
				// the "+".
				beforeNameStr = beforeAreaNumber.ToString() + " ";
			} else if (beforeAreaNumber <= maxAreaNum) 
			{
				beforeNameStr = beforeAreaNumber.ToString(); 
			} else { 
				beforeNameStr = maxAreaNum.ToString() + "+"; 
			}

			this.targetObj = new List<GameObject>();
			char[] beforeNameArray = beforeNameStr.ToCharArray();
			Array.Reverse(beforeNameArray);
			// Only the before value sets the slot count and the offset. The after loop below just
			// fills the After sprites.
			this.offsetPosX = (maxDigit - beforeNameArray.Length) * offsetNum;
			
			this.dai.SetActive(true);
			this.dai.transform.localPosition = new Vector3(this.dai.transform.localPosition.x + offsetPosX, this.dai.transform.localPosition.y);
			this.jin.SetActive(true);
			this.jin.transform.localPosition = new Vector3(this.jin.transform.localPosition.x - offsetPosX, this.jin.transform.localPosition.y);
			
			
			this.firstDigit.SetActive(false);
			this.secondDigit.SetActive(false);
			this.thirdDigit.SetActive(false);
			this.fourthDigit.SetActive(false);
			this.fifthDigit.SetActive(false);
			
			for (int digit = 0; digit < beforeNameArray.Length; digit++)
			{
				string number = beforeNameArray[digit].ToString();
				switch(digit + 1)
				{
					case 1 : 
						SetDigitPosition(firstDigit);
						SetNumber(number, firstDigit, "Before");
						targetObj.Add(firstDigit);
						break;
					case 2 : 
						SetDigitPosition(secondDigit);
						SetNumber(number, secondDigit, "Before");
						targetObj.Add(secondDigit);
						break; 
					case 3 : 
						SetDigitPosition(thirdDigit);
						SetNumber(number, thirdDigit, "Before");
						targetObj.Add(thirdDigit);
						break;
					case 4 : 
						SetDigitPosition(fourthDigit);
						SetNumber(number, fourthDigit, "Before");
						targetObj.Add(fourthDigit);
						break;    
					case 5 : 
						SetDigitPosition(fifthDigit);
						SetNumber(number, fifthDigit, "Before");
						targetObj.Add(fifthDigit);
						break;
				}
			}
			
			string afterNameStr;

			// The after value is not padded. Its digits fill from the ones place upward, into the
			// slots the before value laid out.
			if (afterAreaNumber <= maxAreaNum) 
			{
				afterNameStr = afterAreaNumber.ToString(); 
			} else { 
				afterNameStr = maxAreaNum.ToString() + "+"; 
			}
			
			char[] afterNameArray = afterNameStr.ToCharArray();
			Array.Reverse(afterNameArray);
			
			for(int digit = 0; digit < afterNameArray.Length; digit++)
			{
				string number = afterNameArray[digit].ToString();
				switch(digit + 1)
				{
					case 1: 
						SetNumber(number, firstDigit, "After");
						break;
					case 2: 
						SetNumber(number, secondDigit, "After");
						break; 
					case 3: 
						SetNumber(number, thirdDigit, "After");
						break;
					case 4: 
						SetNumber(number, fourthDigit, "After");
						break;
					case 5: 
						SetNumber(number, fifthDigit, "After");
						break;
				}
			}
		}

		private void SetDigitPosition(GameObject target){
			float posX = target.transform.localPosition.x - offsetPosX;
			target.transform.localPosition = new Vector3(posX, target.transform.localPosition.y);
		}
		
		private void SetNumber(string num, GameObject target, string digitGoName){
			target.SetActive(true);
			// Searches beneath the named "Before" or "After" child, so the UISprite can sit on
			// that child or below it.
			var digitSprite = target.transform.FindChild(digitGoName).gameObject.GetComponentInChildren<UISprite>();
			
			
			//桁が最大桁の場合に"+"をつける
			if(num == "+"){
				digitSprite.spriteName = "plus";
			} else {
				digitSprite.spriteName = num;
			}
		}
		
		public void StartShowAnimation(Action callback = null)
		{
			// += appends to the caller's callback, so the caller's code runs first, then the wait,
			// then the out clips, then OnFinishShow. A null callback is replaced by this lambda
			// alone.
			callback += () => {
				Wait(waitTime, () => {
					JinCountOut(OnFinishShow);
				});
			};
			
			JinCountIn(callback);
		}
		
		public IEnumerator UpdateAnimationRoutine(Action callback)
		{
			// Each step finishes before the next starts. This path never calls OnFinishShow, so
			// Update does not destroy the object afterwards.
			yield return StartCoroutine(JinCountInRoutine(null));
			yield return StartCoroutine(JinCountUpRoutine(null));
			yield return StartCoroutine(WaitRoutine(waitTime, null));
			yield return StartCoroutine(JinCountOutRoutine(null));
			
			if (callback != null) {
				callback();
			}
		}
		
		public void OnFinishShow()
		{
			isFinished = true;
		}
		
		public void PlayAnimation(Animation animationName, string animationClipName, Action callback)
		{
			StartCoroutine(PlayAnimationRoutine(animationName, animationClipName, callback));
		}
		
		private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, Action callback)
		{
			animationName.Play(animationClipName);
			// The loop also ends early if the Animation component is disabled. A clip that is not
			// playing triggers the callback right away.
			while (animationName.enabled && animationName.IsPlaying(animationClipName))
			{
				yield return null;
			}
			
			if (callback != null)
			{
				callback();
			}
		}
		
		private void JinCountIn(Action callback)
		{
			StartCoroutine(JinCountInRoutine(callback));
		}
		
		private IEnumerator JinCountInRoutine(Action callback)
		{
			int waitCount = 0;
			// The counter is raised before each PlayAnimation call. A clip that ends at once calls
			// its callback inside StartCoroutine, and this order keeps the count from reaching
			// zero too early.
			waitCount++;
			PlayAnimation(highScoreContainer, "HighScoreIn", () => { --waitCount;});
			
			waitCount++;
			PlayAnimation(vignettingContainer, "VignettingIn", () => { --waitCount;});
			
			waitCount++;
			PlayAnimation(countSet, "JinCountIn", () => { --waitCount;});
				
			
			while (waitCount > 0)
			{
				yield return null;
			}
			
			if (callback != null)
			{
				callback();
			}
		}
		
		public void JinCountOut(Action callback)
		{
			StartCoroutine(JinCountOutRoutine(callback));
		}
		
		private IEnumerator JinCountOutRoutine(Action callback)
		{
			int waitCount = 0;
			waitCount++;
			PlayAnimation(highScoreContainer, "HighScoreOut", () => { --waitCount;});
			
			waitCount++;
			PlayAnimation(vignettingContainer, "VignettingOut", () => { --waitCount;});
			
			waitCount++;
			PlayAnimation(countSet, "JinCountOut", () => { --waitCount;});
				
			while (waitCount > 0)
			{
				yield return null;
			}
			
			if (callback != null)
			{
				callback();
			}
		}

		private void Wait(float second, Action callback)
		{
			StartCoroutine (WaitRoutine(second, callback));
		}

		private IEnumerator WaitRoutine(float second, Action callback)
		{
			yield return new WaitForSeconds(second);
			
			if (callback != null) 
			{
				callback();
			}
		}
		
		private IEnumerator JinCountUpRoutine(Action callback)
		{
			int waitCount = 0;
			
			// A digit animates only if its slot is active and its Before and After sprites differ.
			// For example, 1234 to 1235 animates only firstDigit, while "099" to 100 animates all
			// three slots.
			if (firstDigit.activeInHierarchy && firstDigit.transform.FindChild("Before").GetComponent<UISprite>().spriteName != firstDigit.transform.FindChild("After").GetComponent<UISprite>().spriteName)
			{
				waitCount++;
				PlayAnimation(firstDigit.GetComponent<Animation>(), "CountNumber", () => { --waitCount;});
			}
			
			if (secondDigit.activeInHierarchy && secondDigit.transform.FindChild("Before").GetComponent<UISprite>().spriteName != secondDigit.transform.FindChild("After").GetComponent<UISprite>().spriteName)
			{
				waitCount++;
				PlayAnimation(secondDigit.GetComponent<Animation>(), "CountNumber", () => { --waitCount;});
			}

			if (thirdDigit.activeInHierarchy && thirdDigit.transform.FindChild("Before").GetComponent<UISprite>().spriteName != thirdDigit.transform.FindChild("After").GetComponent<UISprite>().spriteName)
			{
				waitCount++;
				PlayAnimation(thirdDigit.GetComponent<Animation>(), "CountNumber", () => { --waitCount;});
			}
			
			if (fourthDigit.activeInHierarchy && fourthDigit.transform.FindChild("Before").GetComponent<UISprite>().spriteName != fourthDigit.transform.FindChild("After").GetComponent<UISprite>().spriteName)
			{
				waitCount++;
				PlayAnimation(fourthDigit.GetComponent<Animation>(), "CountNumber", () => { --waitCount;});
			}
			
			if (fifthDigit.activeInHierarchy && fifthDigit.transform.FindChild("Before").GetComponent<UISprite>().spriteName != fifthDigit.transform.FindChild("After").GetComponent<UISprite>().spriteName)
			{
				waitCount++;
				PlayAnimation(fifthDigit.GetComponent<Animation>(), "CountNumber", () => { --waitCount;});
			}
			
			// If no digit changed, the counter stays at 0 and the callback runs without waiting a
			// frame.
			while(waitCount > 0)
			{
				yield return null;
			}
			
			if (callback != null)
			{
				callback();
			}
		}
	}
}
