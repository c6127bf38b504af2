/*
 * Plays the two-letter lose banner. StartAnimation resets the offset and both letters and starts
 * the letters on a stagger. It returns only after both letters finish and a further pause.
 * OffsetAnimation then plays the offset clip and ends when that clip stops. Both are coroutines,
 * so callers either yield on them or start them with StartCoroutine.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.NPCWarField.BattleResult
{

    public class LoseLetterController : GameBehaviour
    {
        [SerializeField]
        private GameObject Letter1;
        
        [SerializeField]
        private GameObject Letter2;

        [SerializeField]
        private GameObject Offset;

		[SerializeField]
		private float diffTime = 0.1f;

        [SerializeField]
        private float waitTime = 1.0f / 3f;

        /// <summary>
        /// アニメーションスタート
        /// </summary>
		public IEnumerator StartAnimation()
		{
            var animLetter1 = Letter1.GetComponent<Animation>();
            var animLetter2 = Letter2.GetComponent<Animation>();
            var animOffset = Offset.GetComponent<Animation>();

            animOffset.Play("LoseInit");
            animLetter1.Play("LoseCharInit");
            animLetter2.Play("LoseCharInit");

            animLetter1.Play("LoseCharIn");
            
            // Letter2 starts diffTime seconds after letter1 (0.1 by default), which gives the
            // staggered entry.
            yield return new WaitForSeconds(diffTime); 
            
            animLetter2.Play("LoseCharIn");
            
            while(animLetter1.isPlaying || animLetter2.isPlaying)
            {
                yield return 0;
            }

            // Extra hold of waitTime seconds (one third by default) before the caller continues.
            yield return new WaitForSeconds(waitTime);
            
		    yield return 0;
		}

        /// <summary>
        /// オフセットアニメーションスタート
        /// </summary>
        public IEnumerator OffsetAnimation()
        {
            var animOffset = Offset.GetComponent<Animation>();
            
            animOffset.Play("LoseOffset");

            while (animOffset.isPlaying)
            {
                yield return 0;
            }

			yield return 0;
		}
    }
}
