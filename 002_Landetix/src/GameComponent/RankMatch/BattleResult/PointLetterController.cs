/*
 * Shows a number of up to three digits, with two sprite layers per digit: a static one and an
 * incoming one. Sprite names are numberPrefix followed by the digit, and a leading zero shows the
 * bare prefix instead. Initialize sets the value at once, while AnimateExchange plays a roll and
 * then calls Initialize, so the static layer holds the new value and the incoming layer is hidden
 * again.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.RankMatch.BattleResult {
	/// <summary>
	/// ExecuteInEditMode makes Start run in the editor too, so the inspector number is drawn
	/// without entering play mode.
	/// </summary>
	[ExecuteInEditMode]
	public class PointLetterController : GameBehaviour {
		[SerializeField] private UISprite numSprite0;
		[SerializeField] private UISprite numSprite1;
		[SerializeField] private UISprite numSprite2;

		[SerializeField] private UISprite numSpriteAnim0;
		[SerializeField] private UISprite numSpriteAnim1;
		[SerializeField] private UISprite numSpriteAnim2;

		[SerializeField, Range(0, 999)] private int number = 0;
		[SerializeField] private string numberPrefix = string.Empty;
		[SerializeField] private float diffTime = 0.2f;

		public int Number {
			get { return number; }
		}

		private void Start() {
			Initialize(number);
		}

		public void Initialize(int num) {
			// Values wrap to three digits, so 1234 shows as 234. For 7, hundreds and tens both
			// show the bare prefix; for 70 only hundreds does, then 7 and 0 follow.
			int n = num % 1000;
			int n0 = (n / 100) % 10;
			int n1 = (n / 10) % 10;
			int n2 = n % 10;

			if (n0 != 0) {
				numSprite0.spriteName = numberPrefix + n0;
				numSpriteAnim0.spriteName = numberPrefix + n0;
			}
			else {
				numSprite0.spriteName = numberPrefix;
				numSpriteAnim0.spriteName = numberPrefix;
			}
			if (n0 != 0 || n1 != 0) {
				numSprite1.spriteName = numberPrefix + n1;
				numSpriteAnim1.spriteName = numberPrefix + n1;
			}
			else {
				numSprite1.spriteName = numberPrefix;
				numSpriteAnim1.spriteName = numberPrefix;
			}
			if (numSprite2 != null) {
				numSprite2.spriteName = numberPrefix + n2;
				numSpriteAnim2.spriteName = numberPrefix + n2;
			}

			numSprite0.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			numSprite1.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			numSprite0.GetComponent<AnimatedAlpha>().alpha = 1.0f;
			numSprite1.GetComponent<AnimatedAlpha>().alpha = 1.0f;
			numSpriteAnim0.GetComponent<AnimatedAlpha>().alpha = 0.0f;
			numSpriteAnim1.GetComponent<AnimatedAlpha>().alpha = 0.0f;

			// Stores the wrapped value, not num, so Number reports what is drawn.
			number = n;
		}

		public IEnumerator AnimateExchange(int num) {
			int n =num % 1000;

			int n0 = (n / 100) % 10;
			int n1 = (n / 10) % 10;
			int n2 = n % 10;

			if (n != number) {
				int nx = number % 1000;

				int nx0 = (nx / 100) % 10;
				int nx1 = (nx / 10) % 10;

				// Direction picks the clip pair: incoming sprites play the first name and the
				// outgoing static ones play the second.
				bool bUpper = ((num > number) ? true : false);

				string[] animNames = GetSpriteAnimationName(bUpper);

				if (n0 != 0) {
					numSpriteAnim0.spriteName = numberPrefix + n0;
				}
				else {
					numSpriteAnim0.spriteName = numberPrefix;
				}
				
				if (n0 != 0 || n1 != 0) {
					numSpriteAnim1.spriteName = numberPrefix + n1;
				}
				else {
					numSpriteAnim1.spriteName = numberPrefix;
				}
				numSpriteAnim2.spriteName = numberPrefix + n2;
	
				numSpriteAnim0.GetComponent<AnimatedAlpha>().alpha = 0.0f;
				numSpriteAnim1.GetComponent<AnimatedAlpha>().alpha = 0.0f;
				numSpriteAnim2.GetComponent<AnimatedAlpha>().alpha = 0.0f;

				Animation animT2 = numSpriteAnim2.GetComponent<Animation>();
				Animation animS2 = numSprite2.GetComponent<Animation>();
				// Ones always roll. Tens and then hundreds start diffTime apart, and only when
				// their digit changes. Example: 195 to 203 rolls all three digits, while 150 to
				// 155 rolls only the ones.
				animT2.Play(animNames[0]);
				animS2.Play(animNames[1]);
				yield return new WaitForSeconds(diffTime);

				Animation animT1 = numSpriteAnim1.GetComponent<Animation>();
				Animation animS1 = numSprite1.GetComponent<Animation>();
				if (n1 != nx1) {
					animT1.Play(animNames[0]);
					animS1.Play(animNames[1]);
				}
				
				yield return new WaitForSeconds(diffTime);
				Animation animT0 = numSpriteAnim0.GetComponent<Animation>();
				Animation animS0 = numSprite0.GetComponent<Animation>();
				if (n0 != nx0) {
					animT0.Play(animNames[0]);
					animS0.Play(animNames[1]);
				}
				// Waits for all six clips before Initialize swaps the static sprites to the new
				// value.
				while (animT0.isPlaying || animS0.isPlaying ||
					   animT1.isPlaying || animS1.isPlaying ||
					   animT2.isPlaying || animS2.isPlaying) {

					yield return null;
				}
			}
			
			Initialize(n);
		}

		private string[] GetSpriteAnimationName(bool bUpper) {
			if (bUpper) {
				return new string[] { "BottomToMiddle", "MiddleToTop" };
			}
			else {
				return new string[] { "TopToMiddle", "MiddleToBottom" };
			}
		}
	}
}
