/*
 * Plays the WIN lettering. StartAnimation resets the offset, both letters and the Ougi object,
 * waits waitTime, plays the Ougi rotation to its end, then brings both letters in together.
 * OffsetAnimation plays the offset clip once and ends when it stops.
 */
using UnityEngine;
using System.Collections;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using TeldaRel.Localize;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Pvp.Controller;

namespace Landetix.GameComponent.Pvp.BattleResult{	
	public class WinLetterController : GameBehaviour
	{
		[SerializeField]
		private GameObject Letter1;

		[SerializeField]
		private GameObject Letter2;

		[SerializeField]
		private GameObject Ougi;

		[SerializeField]
		private GameObject Offset;

		[SerializeField]
		private float waitTime = 0.1f;

		public IEnumerator StartAnimation()
		{
			Animation animLetter1 = Letter1.GetComponent<Animation>();
			Animation animLetter2 = Letter2.GetComponent<Animation>();
			Animation animOugi = Ougi.GetComponent<Animation>();
			Animation animOffset = Offset.GetComponent<Animation>();
			// Init clips play first so every part starts from its initial pose before waitTime
			// passes.
			animOffset.Play("WinInit");
			animLetter1.Play("WinCharInit");
			animLetter2.Play("WinCharInit");
			animOugi.Play("OugiInit");

			yield return new WaitForSeconds(waitTime);

			//---
			animOugi.Play("OugiRotation");
			while(animOugi.isPlaying){
				yield return 0;
			}

			//---
			animLetter1.Play("WinCharIn");
			animLetter2.Play("WinCharIn");
			// Waits until both letter clips have stopped, whichever runs longer.
			while(animLetter1.isPlaying || animLetter2.isPlaying){
				yield return 0;
			}
		
			//---
			yield return 0;
		}

		public IEnumerator OffsetAnimation()
		{
			Animation animOffset = Offset.GetComponent<Animation>();
			animOffset.Play("WinOffset");
			while(animOffset.isPlaying){
				yield return 0;
			}
			
			yield return 0;
		}
	}
}
