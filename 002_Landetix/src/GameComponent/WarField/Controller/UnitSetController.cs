/*
 * Loops the "CurrentUnit" animation and stops it at the end of a play, tracking whether it is
 * looping, stopping or idle so that overlapping show and hide requests settle.
 */
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller {
public class UnitSetController : GameBehaviour {
	enum AnimationState {
		NotCurrent,
		Current,
		StoppingCurrent,
	}

	private Animation anim;
	private AnimationState currentAnimationState;

	[SerializeField]
	public float CurrentAnimationRate;

	private event System.Action destroy = () => {};

	private void Start() {
		anim = GetComponent<Animation>();
		anim["CurrentUnit"].layer = 0;
		anim["CurrentUnit"].wrapMode = WrapMode.Once;
	}

	private void OnDestroy() {
		destroy();
	}

	public void ShowCurrent() {
		StartCoroutine(PlayCurrentLoop());
	}

	public void HideCurrent(System.Action callback) {
		StartCoroutine(PlayStopCurrent(callback));
	}

	public void HideCurrent() {
		StartCoroutine(PlayStopCurrent(null));
	}

	/// <summary>
	/// Replays the clip each time it ends and exits once the state leaves Current, which is how
	/// PlayStopCurrent halts the loop.
	/// </summary>
	private IEnumerator PlayCurrentLoop() {
		while (true) {
			currentAnimationState = AnimationState.Current;
			anim.Play("CurrentUnit");
			yield return null;

			while (anim.IsPlaying("CurrentUnit") && currentAnimationState == AnimationState.Current) {
				yield return null;
			}

			if (currentAnimationState != AnimationState.Current) {
				yield break;
			}
		}
	}

	/// <summary>
	/// Calls back at once if idle or if another stop is already pending. From Current it lets the
	/// running clip finish, but if ShowCurrent sets Current again meanwhile, it calls back without
	/// stopping.
	/// </summary>
	private IEnumerator PlayStopCurrent(System.Action callback) {
		if (currentAnimationState == AnimationState.NotCurrent) {
			if (callback != null) {
				callback();
			}
			yield break;
		}
		if (currentAnimationState == AnimationState.Current) {
			currentAnimationState = AnimationState.StoppingCurrent;
			yield return null;
		} else if (currentAnimationState == AnimationState.StoppingCurrent) {
			if (callback != null) {
				callback();
			}
			yield break;
		}

		while (anim.IsPlaying("CurrentUnit")) {
			if (currentAnimationState != AnimationState.StoppingCurrent) {
				if (callback != null) {
					callback();
				}
				yield break;
			}
			yield return null;
		}

		anim.Stop("CurrentUnit");
		currentAnimationState = AnimationState.NotCurrent;

		if (callback != null) {
			callback();
		}
	}
}
}
