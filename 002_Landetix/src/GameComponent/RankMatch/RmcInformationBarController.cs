/*
 * Moves the rank match information bar in and out with the FrameNewsIn and FrameNewsOut clips,
 * running an optional callback when the clip finishes. Setup samples both clips to reset the pose.
 */
using Landetix.Library;
using System;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcInformationBarController : GameBehaviour
	{
		#region Serialize
		
		[SerializeField]
		private Animation anim;
		#endregion
		#region Public Function
		
		public void Initialize()
		{
		}
		
		public void Setup()
		{
			ResetAnimation();
		}
		
		public void Show(Action onFinish = null)
		{
			StartCoroutine(anim.PlayWithCallback("FrameNewsIn", onFinish));
		}
		
		public void Hide(Action onFinish = null)
		{
			StartCoroutine(anim.PlayWithCallback("FrameNewsOut", onFinish));
		}
		#endregion
		#region Private Function
		
		private void ResetAnimation()
		{
			anim.SampleBegin("FrameNewsOut");
			anim.SampleBegin("FrameNewsIn");
		}
		#endregion
	}
}
