/*
 * Plays the win banner: offset, letters and Ougi are reset, and the Ougi rotation starts after
 * waitTime and runs to its end. Both letters then enter together. OffsetAnimation separately plays
 * the offset clip and waits for it.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.RankMatch.BattleResult {
	public class WinLetterController : GameBehaviour {
		[SerializeField] private GameObject Letter1;
		[SerializeField] private GameObject Letter2;
		[SerializeField] private GameObject Ougi;
		[SerializeField] private GameObject Offset;

		[SerializeField] private float waitTime = 0.1f;

		public IEnumerator StartAnimation() {
			Animation animLetter1 = Letter1.GetComponent<Animation>();
			Animation animLetter2 = Letter2.GetComponent<Animation>();
			Animation animOugi = Ougi.GetComponent<Animation>();
			Animation animOffset = Offset.GetComponent<Animation>();

			animOffset.Play("WinInit");
			animLetter1.Play("WinCharInit");
			animLetter2.Play("WinCharInit");
			animOugi.Play("OugiInit");

			yield return new WaitForSeconds(waitTime);

			// The letters stay in their reset state until the rotation finishes, because the
			// coroutine waits on it first.
			animOugi.Play("OugiRotation");
			while (animOugi.isPlaying) {
				yield return 0;
			}

			animLetter1.Play("WinCharIn");
			animLetter2.Play("WinCharIn");
			while (animLetter1.isPlaying || animLetter2.isPlaying) {
				yield return 0;
			}

			yield return 0;
		}

		public IEnumerator OffsetAnimation() {
			Animation animOffset = Offset.GetComponent<Animation>();

			animOffset.Play("WinOffset");
			while (animOffset.isPlaying) {
				yield return 0;
			}

			yield return 0;
		}
	}
}
