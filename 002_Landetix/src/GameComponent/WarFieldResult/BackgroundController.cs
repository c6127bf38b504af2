/*
 * Runs the background intro as one coroutine: shows both side objects, plays Init, then the
 * win-letter sequence, Fadein and the letter offset clip, each waited on in turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarFieldResult
{
	public class BackgroundController : GameBehaviour
	{
		[SerializeField] private WinLetterController winController;
		
		[SerializeField] private GameObject leftObject;
		[SerializeField] private GameObject rightObject;
		
		public IEnumerator StartAnimation()
		{
			leftObject.SetActive(true);
			rightObject.SetActive(true);
			
			var anim = GetComponent<Animation>();
			anim.Play("Init");
			
			var iLetter = winController.StartAnimation();
			// Yielded values are dropped, so each inner WaitForSeconds costs only one frame here.
			while(iLetter.MoveNext())
			{
				yield return 0;
			}
			
			anim.Play("Fadein");
			
			while(anim.isPlaying)
			{
				yield return 0;
			}

			var iOffset = winController.OffsetAnimation();
			while(iOffset.MoveNext())
			{
				yield return 0;
			}
			
			yield return 0;
		}
	}
}
