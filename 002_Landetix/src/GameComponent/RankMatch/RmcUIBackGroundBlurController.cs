/*
 * Shows and hides a blurred background with the BGBlurredIn and BGBlurredOut animations.
 * Initialize anchors it and caches the Animation and root, so it must run first.
 */
using System;
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcUIBackGroundBlurController : RmcResourceUIBase
	{
		private Animation anim;
		
		private GameObject cachedGO;
		
		public void Initialize()
		{
			InitializeAnchors();
			anim = GetComponent<Animation>();
			cachedGO = gameObject;
			cachedGO.SetActive(false);
		}
		
		public void Setup()
		{
			cachedGO.SetActive(false);
		}
		
		public void Show(Action onFinish = null)
		{
			cachedGO.SetActive(true);
			StartCoroutine(anim.PlayWithCallback("BGBlurredIn", onFinish));
		}

		public void Hide(Action onFinish = null)
		{
			StartCoroutine(anim.PlayWithCallback("BGBlurredOut", () =>
			{
				// onFinish runs before the object is deactivated when the out animation ends.
				if (onFinish != null) { onFinish(); }
				cachedGO.SetActive(false);
			}));
		}
	}
}
