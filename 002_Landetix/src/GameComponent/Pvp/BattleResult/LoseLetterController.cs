/*
 * Plays the defeat lettering. Both letters and the offset start in their init clips, letter 1
 * enters, and letter 2 follows diffTime seconds later. The coroutine ends once both letters
 * finish, after a further waitTime and one more frame. OffsetAnimation is a separate coroutine
 * that plays the offset's move clip and waits for it to finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.BattleResult
{
	public class LoseLetterController : GameBehaviour 
    {
        // 戦未明
        [SerializeField]
        private GameObject Letter1;

        // 戦
        [SerializeField]
        private GameObject Letter2;

        // オフセット
        [SerializeField]
        private GameObject Offset;

        [SerializeField]
        private float diffTime = 0.1f;

        [SerializeField]
        private float waitTime = 0.33333334f;

        public IEnumerator StartAnimation()
        {
            var animLetter1 = Letter1.GetComponent<Animation>();
            var animLetter2 = Letter2.GetComponent<Animation>();
            var animOffset = Offset.GetComponent<Animation>();

            animOffset.Play("LoseInit");
            animLetter1.Play("LoseCharInit");
            animLetter2.Play("LoseCharInit");

            animLetter1.Play("LoseCharIn");

            // This wait staggers the second letter, by 0.1 seconds by default.
            yield return new WaitForSeconds(diffTime);

            animLetter2.Play("LoseCharIn");

            // Waiting on both letters covers the case where letter 2, which started later,
            // finishes last.
            while (animLetter1.isPlaying || animLetter2.isPlaying)
            {
                yield return null;
            }

            yield return new WaitForSeconds(waitTime);

            yield return null;
            yield break;
        }

        public IEnumerator OffsetAnimation()
        {
            var animOffset = Offset.GetComponent<Animation>();
            animOffset.Play("LoseOffset");

            while (animOffset.isPlaying)
            {
                yield return null;
            }
            yield return null;
            yield break;
        }
	}
}
