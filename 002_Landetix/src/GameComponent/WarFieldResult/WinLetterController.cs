/*
 * Sequences the win-letter animation on four child objects and plays fade clips on its own
 * Animation. StartAnimation and OffsetAnimation are iterators the caller runs to completion; the
 * fade methods only start a clip and return.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.WarFieldResult;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.WarFieldResult
{
	public class WinLetterController : GameBehaviour
	{
		[SerializeField] private GameObject Letter1;
		[SerializeField] private GameObject Letter2;
		[SerializeField] private GameObject Ougi;
		[SerializeField] private GameObject Offset;
		
		[SerializeField] private float waitTime = 0.1f;
		
		public IEnumerator StartAnimation()
		{
			// Each of the four objects needs an Animation component holding the named clips.
			var animLetter1 = Letter1.GetComponent<Animation>();
			var animLetter2 = Letter2.GetComponent<Animation>();
			var animOugi = Ougi.GetComponent<Animation>();
			var animOffset = Offset.GetComponent<Animation>();
			
			animOffset.Play("WinInit");
			animLetter1.Play("WinCharInit");
			animLetter2.Play("WinCharInit");
			animOugi.Play("OugiInit");
			
			// Init clips set the starting poses; the Ougi rotation starts after waitTime, and the
			// letters enter only after it stops playing.
			yield return new WaitForSeconds(waitTime);
			
			animOugi.Play("OugiRotation");
			
			while(animOugi.isPlaying)
			{
				yield return 0;
			}
			
			animLetter1.Play("WinCharIn");
			animLetter2.Play("WinCharIn");
			
			// Both letters play at once; the loop ends when neither is still playing.
			while(animLetter1.isPlaying || animLetter2.isPlaying)
			{
				yield return 0;
			}
			
			yield return 0;
		}

		public IEnumerator OffsetAnimation()
		{
			var animOffset = Offset.GetComponent<Animation>();
			animOffset.Play("WinOffset");

			while(animOffset.isPlaying)
			{
				yield return 0;
			}
			
			yield return 0;
		}
		
		public void Fadeout()
		{
			var anim = GetComponent<Animation>();
			anim.Play("Fadeout");
		}
		
		public void FadeoutRankup()
		{
			var anim = GetComponent<Animation>();
			anim.Play("FadeoutRankup");
		}
		
		public void FadeinRankup()
		{
			var anim = GetComponent<Animation>();
			anim.Play("FadeinRankup");
		}
	}
}
