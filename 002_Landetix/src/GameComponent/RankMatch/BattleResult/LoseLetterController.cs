/*
 * Plays the lose banner: both letters are reset, then enter staggered by diffTime, and
 * StartAnimation ends waitTime after both finish. OffsetAnimation is a separate step that plays
 * the offset clip and waits for it.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.RankMatch.BattleResult {
	public class LoseLetterController : GameBehaviour {
		[SerializeField] private GameObject Letter1;
		[SerializeField] private GameObject Letter2;
		[SerializeField] private GameObject Offset;

		[SerializeField] private float diffTime = 0.1f;
		[SerializeField] private float waitTime = 0.33333334f;

		public IEnumerator StartAnimation() {
			Animation animLetter1 = Letter1.GetComponent<Animation>();
			Animation animLetter2 = Letter2.GetComponent<Animation>();
			Animation animOffset = Offset.GetComponent<Animation>();

			animOffset.Play("LoseInit");
			animLetter1.Play("LoseCharInit");
			animLetter2.Play("LoseCharInit");

			animLetter1.Play("LoseCharIn");
			// Letter2 stays in its reset state during this delay, so the two letters enter one
			// after the other.
			yield return new WaitForSeconds(diffTime);
			animLetter2.Play("LoseCharIn");

			while (animLetter1.isPlaying || animLetter2.isPlaying) {
				yield return 0;
			}

			yield return new WaitForSeconds(waitTime);

			yield return 0;
		}

		public IEnumerator OffsetAnimation() {
			Animation animOffset = Offset.GetComponent<Animation>();

			animOffset.Play("LoseOffset");
			while (animOffset.isPlaying) {
				yield return 0;
			}

			yield return 0;
		}
	}
}
