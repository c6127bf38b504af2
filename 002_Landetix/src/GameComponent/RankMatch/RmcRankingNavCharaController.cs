/*
 * Drives a navigation-character cut-in that has three variants: a required-point message, a
 * before-end countdown with the awake pose, or a keep-up message. Initialize caches the root
 * object and hides it, so it must run before any other call. Each Setup method turns the root on,
 * picks the pose and message children for its variant, rewinds the CutIn clip, and turns the root
 * off again. Show then moves it to the upper or lower spot and plays CutIn.
 */
using System;
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcRankingNavCharaController : GameBehaviour
	{
		public enum NavCharaType
		{
			RequiredPoint,
			BeforeEnd,
			KeepUp,
		}
		
		[SerializeField]
		private GameObject navCharaNormalGO = null;
		
		[SerializeField]
		private GameObject navCharaAwakeGO = null;
		
		[SerializeField]
		private GameObject messageRequiredPointGO = null;
		
		[SerializeField]
		private GameObject messageBeforeEndGO = null;
		
		[SerializeField]
		private GameObject messageKeepUpGO = null;
		
		[SerializeField]
		private RmcRankingRequiredPointController requiredPointCtrl = null;
		
		[SerializeField]
		private UILabel remainingMinutesLabel = null;
		
		[SerializeField]
		private Animation anim = null;
		
		[SerializeField]
		private Transform positionChangeTransform = null;
		
		
		private GameObject cachedGO = null;
		
		private Vector3 upperNavCharaPos = new Vector3(0f, 320f, 0f);
		
		private Vector3 lowerNavCharaPos = Vector3.zero;
		
		
		public void Initialize()
		{
			cachedGO = base.gameObject;
			cachedGO.SetActive(false);
		}
		
		public void SetupRequiredPointType(uint requiredPoint, int targetDiffGrade)
		{
			cachedGO.SetActive(true);
			
			requiredPointCtrl.Setup(requiredPoint, targetDiffGrade);
			
			navCharaNormalGO.SetActive(true);
			navCharaAwakeGO.SetActive(false);
			
			messageRequiredPointGO.SetActive(true);
			messageBeforeEndGO.SetActive(false);
			messageKeepUpGO.SetActive(false);
			
			ResetAnimation();
			
			cachedGO.SetActive(false);
		}
		
		public void SetupBeforeEndType(long remainingTime)
		{
			cachedGO.SetActive(true);
			
			// Rounds the remaining seconds up to whole minutes, then caps the result at 99 so the
			// label keeps two digits: 61 s gives (61 + 59) / 60 = 2, 60 s gives 1, and 0 s gives
			// 0.
			int minutes = ((int)remainingTime + 59) / 60;
			minutes = Mathf.Clamp(minutes, 0, 99);
			remainingMinutesLabel.text = minutes.ToString().ConvertNarrowNumberToWideNumber();
			
			navCharaNormalGO.SetActive(false);
			navCharaAwakeGO.SetActive(true);
			
			messageRequiredPointGO.SetActive(false);
			messageBeforeEndGO.SetActive(true);
			messageKeepUpGO.SetActive(false);
			
			ResetAnimation();
			
			cachedGO.SetActive(false);
		}
		
		public void SetupKeepUpType()
		{
			cachedGO.SetActive(true);
			
			navCharaNormalGO.SetActive(true);
			navCharaAwakeGO.SetActive(false);
			
			messageRequiredPointGO.SetActive(false);
			messageBeforeEndGO.SetActive(false);
			messageKeepUpGO.SetActive(true);
			
			ResetAnimation();
			
			cachedGO.SetActive(false);
		}
		
		public void Show(bool showUpperPos, Action onFinish = null)
		{
			if (showUpperPos) {
				positionChangeTransform.localPosition = upperNavCharaPos;
			} else {
				positionChangeTransform.localPosition = lowerNavCharaPos;
			}
			
			cachedGO.SetActive(true);
			// PlayWithCallback is given onFinish for the end of CutIn; nothing in this method
			// hides the root again, which is left to HideImmediately.
			StartCoroutine(anim.PlayWithCallback("CutIn", onFinish));
		}
		
		public void HideImmediately()
		{
			cachedGO.SetActive(false);
		}
		
		private void ResetAnimation()
		{
			// Samples the first frame of CutIn so that each variant starts from the beginning pose
			// when Show plays it.
			anim.SampleBegin("CutIn");
		}
	}
}
