/*
 * Puts a loading or communicating mark on screen from a prefab in Resources and takes it down
 * through three states: Opened, Closing and Closed. Every public opener goes to one private Open
 * with its own text type and anchor, and Setup sets the mask and the localized text. Close plays
 * the close animation in a coroutine, or finishes at once when the object is inactive, and Finish
 * destroys the object; InterruptClose puts a closing indicator back to Opened.
 */
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// The "loading" / "communicating" mark shown while the game waits. Open puts one up from its
	/// prefab, under the parent (at the top of the scene without one); Close plays its close
	/// animation and then removes it, and InterruptClose, during that animation, keeps it up.
	/// </summary>
	public class LoadingIndicator : GameBehaviour
	{
		private const string PrefabName = "Prefabs/Common/LoadingIndicator";

		private const string CloseAnimationName = "Close";

		[SerializeField]
		private UILabel textLabel;

		[SerializeField]
		private GameObject mask;

		public LoadingIndicatorState State { get; private set; }

		public static LoadingIndicator Open(Transform parent = null, bool showMask = false, LoadingIndicatorTextType textType = LoadingIndicatorTextType.Loading)
		{
			return Open(parent, showMask, textType, LoadingIndicatorAnchorPos.Center, null);
		}

		public static LoadingIndicator OpenBottomLeftLoadingDialog(Transform parent = null, bool showMask = false, GameObject container = null)
		{
			return Open(parent, showMask, LoadingIndicatorTextType.Loading, LoadingIndicatorAnchorPos.BottomLeft, container);
		}

		public static LoadingIndicator OpenBottomLeftCommunicatingDialog(Transform parent = null, bool showMask = false, GameObject container = null)
		{
			return Open(parent, showMask, LoadingIndicatorTextType.Communicating, LoadingIndicatorAnchorPos.BottomLeft, container);
		}

		public static LoadingIndicator OpenCenterCommunicatingDialog(Transform parent = null, bool showMask = false, GameObject container = null)
		{
			return Open(parent, showMask, LoadingIndicatorTextType.Communicating, LoadingIndicatorAnchorPos.Center, container);
		}

		private static LoadingIndicator Open(Transform parent, bool showMask, LoadingIndicatorTextType textType, LoadingIndicatorAnchorPos anchorPos, GameObject container)
		{
			GameObject prefab = Resources.Load(PrefabName, typeof(GameObject)) as GameObject;
			// Without the prefab, an empty object named LoadingIndicator is made and gets the
			// component added below, so Open still returns a working indicator.
			GameObject go = prefab != null ? NGUITools.AddChild(parent != null ? parent.gameObject : null, prefab) : new GameObject("LoadingIndicator");
			// AddChild already parents the prefab copy; only the fallback object needs its parent
			// set here.
			if (prefab == null && parent != null)
			{
				go.transform.parent = parent;
			}
			LoadingIndicator indicator = go.GetComponent<LoadingIndicator>();
			if (indicator == null)
			{
				indicator = go.AddComponent<LoadingIndicator>();
			}
			LoadingIndicatorPart part = go.GetComponentInChildren<LoadingIndicatorPart>();
			if (part != null)
			{
				// The anchor is laid out against container when one is given, or else against
				// parent.
				part.Initialize(anchorPos, container != null ? container : (parent != null ? parent.gameObject : null), Vector3.zero);
			}
			indicator.Setup(showMask, textType);
			return indicator;
		}

		private void Setup(bool showMask, LoadingIndicatorTextType textType)
		{
			State = LoadingIndicatorState.Opened;
			if (mask != null)
			{
				mask.SetActive(showMask);
			}
			if (textLabel != null)
			{
				textLabel.text = TeldaRel.Localize.Text.Get(textType == LoadingIndicatorTextType.Communicating ? "loading.communicating" : "loading.loading");
			}
		}

		public void Close()
		{
			// Only an open indicator starts closing, so repeated Close calls do nothing.
			if (State != LoadingIndicatorState.Opened)
			{
				return;
			}
			State = LoadingIndicatorState.Closing;
			// A coroutine cannot start on an inactive object, so it finishes at once instead.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(CloseRoutine());
			}
			else
			{
				Finish();
			}
		}

		/// <summary> Stops a close that is under way; the indicator stays up. </summary>
		public void InterruptClose()
		{
			if (State != LoadingIndicatorState.Closing)
			{
				return;
			}
			// Stopping the coroutine keeps Finish from running after the animation ends.
			StopAllCoroutines();
			Animation anim = GetComponent<Animation>();
			if (anim != null)
			{
				anim.Stop();
			}
			State = LoadingIndicatorState.Opened;
		}

		private IEnumerator CloseRoutine()
		{
			Animation anim = GetComponent<Animation>();
			if (anim != null && anim[CloseAnimationName] != null)
			{
				anim.Play(CloseAnimationName);
				while (anim.IsPlaying(CloseAnimationName))
				{
					yield return null;
				}
			}
			else
			{
				// Waits one frame even without the animation, so Finish never runs in the same
				// frame as Close.
				yield return null;
			}
			Finish();
		}

		private void Finish()
		{
			State = LoadingIndicatorState.Closed;
			Destroy(gameObject);
		}
	}
}
