/*
 * Runs the header's repeating VictoriesSwitch animation, which swaps the battle count and
 * consecutive win count labels. Initialize must run first; it caches both child count controllers
 * and puts the clip on animation layer 1. StartSwitchingCountLabel loops the clip until
 * StopSwitchingCountLabel clears the shared playing flag. The stop routine then fades both counts
 * out and notifies the caller.
 */
using System;
using System.Collections;
using TeldaRel.Localize;
using Landetix.GameComponent.InformationBarContents;
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpOpponentSelectionHeaderController : GameBehaviour
	{
		[SerializeField]
		private UnityEngine.Animation headerAnimation;

		[SerializeField]
		private float switchingCountLabelAnimationHideDuration = 0.2f;

		private PvpBattleCountController battleCountController;

		private PvpConsecutiveWinCountController consecutiveWinCountController;

		private bool isPlayingSwitchingCountLabel;

		private bool _active;

		private bool visible;

		public bool Active {
			get { return _active; }
			set { _active = value; gameObject.SetActive(value); }
		}

		public bool Visible {
			get { return visible; }
			set { visible = value; GetComponent<UIWidget>().alpha = value ? 1 : 0; }
		}

		public bool IsSwitchingCountLabelStartable { get; set; }

		public void Initialize()
		{
			battleCountController = GetComponentInChildren<PvpBattleCountController>();
			consecutiveWinCountController = GetComponentInChildren<PvpConsecutiveWinCountController>();

			headerAnimation["VictoriesSwitch"].layer = 1;

			IsSwitchingCountLabelStartable = true;
		}

		public void StartSwitchingCountLabel()
		{
			StartCoroutine(PlaySwitchingCountLabelRoutine());
		}

		/// <summary>
		/// StartCoroutine runs this body up to its first yield at once, so a false startable flag
		/// cancels before any play.
		/// </summary>
		private IEnumerator PlaySwitchingCountLabelRoutine()
		{
			if (!IsSwitchingCountLabelStartable) {
				global::Debug.Log("StartSwitchingCountLabel canceled.");
				yield break;
			}

			isPlayingSwitchingCountLabel = true;

			string clipName = "VictoriesSwitch";

			// Replays the clip each time it ends; the loop exits when the flag is cleared or the
			// Animation component is disabled.
			while (headerAnimation.enabled && isPlayingSwitchingCountLabel) {
				headerAnimation.Play(clipName);

				while (headerAnimation.enabled && headerAnimation.IsPlaying(clipName)) {
					yield return null;
				}
			}
		}

		public void StopSwitchingCountLabel(Action callback)
		{
			StartCoroutine(StopSwitchingCountLabelRoutine(callback));
		}

		private IEnumerator StopSwitchingCountLabelRoutine(Action callback)
		{
			isPlayingSwitchingCountLabel = false;

			headerAnimation.Stop("VictoriesSwitch");

			float duration = switchingCountLabelAnimationHideDuration;
			// Counts down once per finished Hide, so the loop below ends after both callbacks
			// fire. If a new switching loop sets the flag again, the wait ends early, and the
			// callback still runs.
			int waitCount = 2;

			battleCountController.Hide(duration, () => {
				waitCount--;
			});

			consecutiveWinCountController.Hide(duration, () => {
				waitCount--;
			});

			while (waitCount > 0) {
				if (isPlayingSwitchingCountLabel) break;
				yield return null;
			}

			if (callback != null) {
				callback();
			}
		}
	}
}
