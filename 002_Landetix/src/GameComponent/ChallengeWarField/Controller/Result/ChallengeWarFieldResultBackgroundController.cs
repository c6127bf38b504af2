/*
 * Plays the result screen's background intro as a coroutine. It hides both side panels and the
 * filter, waits one second, shows the panels and fires StartBgm, plays "Init", waits another
 * second, then plays "Fadein" at 1.5x speed until the Animation stops, shows the filter and fires
 * EndAnimation. Callers subscribe to the two Action fields before starting the coroutine. Both
 * start as empty delegates, so firing one with no subscriber does nothing.
 */
using System;
using System.Collections;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Result
{
	/// <summary>
	/// レイドリザルト背景コントローラ
	/// </summary>
	public class ChallengeWarFieldResultBackgroundController : GameBehaviour
	{
		#region -Field
		[SerializeField]
		private GameObject leftGO;
		[SerializeField]
		private GameObject rightGO;
		[SerializeField]
		private GameObject filterGO;
		#endregion
		
		#region -Callback
		public Action StartBgm = () => { };
		public Action EndAnimation = () => { };
		#endregion
		
		#region -Method

		#region [MonoBehaviour] Event function
		#endregion

		#region Callback
		#endregion

		#region public method
		// アニメーション開始
		public IEnumerator StartAnimationRouint()
		{
			leftGO.SetActive(false);
			rightGO.SetActive(false);
			filterGO.SetActive(false);
			
			yield return new WaitForSeconds(1.0f);
			
			leftGO.SetActive(true);
			rightGO.SetActive(true);
			
			this.StartBgm();
			
			// 初期化
			var anim = GetComponent<Animation>();
			anim.Play("Init");
			
			yield return new WaitForSeconds(1.0f);
			
			// アニメーション再生
			var fadeinAnimState = anim["Fadein"];
			fadeinAnimState.speed = 1.5f;
			anim.Play("Fadein");
			
			// isPlaying is true while any clip on this Animation runs, so the loop waits for every
			// playing clip to end, not only Fadein.
			while(anim.isPlaying)
			{
				yield return 0;
			}
			
			filterGO.SetActive(true);
			
			this.EndAnimation();
			
			yield return 0;
		}

		#endregion

		#region private method
		#endregion

		#endregion
	}
}
