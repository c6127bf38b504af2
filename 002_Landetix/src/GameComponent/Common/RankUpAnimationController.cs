/*
 * Plays the rank-up banner animation and then removes itself. In Start it plays the sound, blocks
 * touches and sizes a band to the screen. It then attaches delayed tweens that make up one
 * timeline: the band slides in and grows, the texts slide in and out in a stagger, and the band
 * shrinks and slides away. The touch block is lifted either by a coroutine after 0.95 s or when
 * the last tween finishes. Whichever runs first clears the key, and the ContainsTouchManagerKey
 * check stops the other from releasing it a second time.
 */
namespace Landetix.GameComponent.Common
{
	using UnityEngine;
	using System.Collections;
	using Landetix.GameComponent.Common.Sound;

	/// <summary>
	/// ランクアップアニメーションを制御
	/// </summary>
	public class RankUpAnimationController : Landetix.GameBehaviour
	{
		private const string TouchGuardKey = "RankUpAnimationController.StateTextAnimation";
		
		[SerializeField]
		private UISprite band = null;
		[SerializeField]
		private GameObject[] texts = null;

		private TweenPosition tweenPosition;
		
		private void Start()
		{
			TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "RankUp", null);
			
			TouchGuardManager.Guard(TouchGuardKey);
			
			// The width defaults to 640. If width divided by height exceeds 2/3, it scales to 960
			// times that ratio. For example, 1136x640 gives 960 × 1.775 = 1704, while 640x960
			// gives exactly 0.667, is not greater, and stays at 640.
			int bandWidth = 640;
			//スクリーンの比率に合わせる
			if ((float)Screen.width / (float)Screen.height > 2/3f)
			{
				bandWidth = (int)(960f * Screen.width / Screen.height);
			}
			
			band.width = bandWidth;
			band.height = 2;
			band.gameObject.transform.localPosition = new Vector3(bandWidth, 0, 0);
			AddTweenPosition(band.gameObject, 0, 0.2f, new Vector3(bandWidth, 0, 0), new Vector3(0, 0, 0));
			AddTweenHeight(band.gameObject, 0.2f, 0.2f, 6, 140);
			
			float overlap = 0.05f;
			
			for (int i = 0; i < texts.Length; i++)
			{
				Vector3 localPos = texts[i].transform.localPosition;
				// The original position is saved before each text is moved off to the right by
				// bandWidth, so the tweens can bring it back there.
				texts[i].transform.localPosition += Vector3.right * bandWidth;
				
				// Text i slides in at 0.4 + 0.05i s and slides out at 1.3 + 0.05i s, each move
				// taking 0.3 s. For example, the third text enters at 0.5 s.
				AddTweenPosition(texts[i], 0.4f + i * overlap, 0.3f, localPos + Vector3.right * bandWidth, localPos);
				AddTweenPosition(texts[i], 1.3f + i * overlap, 0.3f, localPos, localPos + Vector3.left * bandWidth);
			}
			
			AddTweenHeight(band.gameObject, 1.9f, 0.2f, 140, 6);
			
			// This tween starts at 2.2 s and ends at 2.4 s, the last of the timeline, so its
			// finish callback handles the cleanup.
			tweenPosition = AddTweenPosition(band.gameObject, 2.2f, 0.2f, new Vector3(0, 0, 0), new Vector3(-bandWidth, 0, 0));
			tweenPosition.SetOnFinished(()=>
			{
				if (TouchGuardManager.ContainsTouchManagerKey(TouchGuardKey))
				{
					TouchGuardManager.Unguard(TouchGuardKey);
				}
				
				Destroy(gameObject);
			});
			
			StartCoroutine(TouchUnguard());
		}
		
		private IEnumerator TouchUnguard()
		{
			yield return new WaitForSeconds(0.95f);
			if (TouchGuardManager.ContainsTouchManagerKey(TouchGuardKey))
			{
				TouchGuardManager.Unguard(TouchGuardKey);
			}
		}

		private TweenPosition AddTweenPosition(GameObject gameObject, float startTime, float duration, Vector3 from, Vector3 to)
		{
			TweenPosition tween = gameObject.AddComponent<TweenPosition>();
			tween.duration = duration;
			tween.delay = startTime;
			tween.from = from;
			tween.to = to;
			tween.method = UITweener.Method.EaseInOut;
			
			return tween;
		}
		
		private TweenHeight AddTweenHeight(GameObject gameObject, float startTime, float duration, int from, int to)
		{
			TweenHeight tween = gameObject.AddComponent<TweenHeight>();
			tween.duration = duration;
			tween.delay = startTime;
			tween.from = from;
			tween.to = to;
			
			return tween;
		}
		
		public void OnClick()
		{
			Destroy(gameObject);
		}
	}
}
