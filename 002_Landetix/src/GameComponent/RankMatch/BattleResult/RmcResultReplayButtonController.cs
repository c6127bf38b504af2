/*
 * Shows and hides the replay button with fade clips and reports completion through an optional
 * callback. The callback runs at once when the button is disabled, or for Hide when it is already
 * inactive.
 */
using UnityEngine;
using System;
using Landetix.Library;

namespace Landetix.GameComponent.RankMatch.BattleResult {
	public class RmcResultReplayButtonController : GameBehaviour {
		[SerializeField] private GameObject replayButtonGO;
		[SerializeField] private Animation replayButtonAnim;

		private bool replayButtonEnabled;

		public void Initialize(bool replayButtonEnabled) {
			this.replayButtonEnabled = replayButtonEnabled;
			replayButtonGO.SetActive(false);
		}

		public void Show(Action onFinish = null) {
			if (!replayButtonEnabled) {
				if (onFinish != null) {
					onFinish();
				}

				return;
			}

			replayButtonGO.SetActive(true);
			StartCoroutine(replayButtonAnim.PlayWithCallback("Fadein", onFinish));
		}

		public void Hide(Action onFinish = null) {
			if (!replayButtonEnabled || !replayButtonGO.activeInHierarchy) {
				if (onFinish != null) {
					onFinish();
				}

				return;
			}

			if (onFinish == null) {
				onFinish = () => { };
			}
			// Multicast delegates run in the order they were added, so the caller's callback runs
			// before the button is deactivated.
			onFinish += () => {
				replayButtonGO.SetActive(false);
			};
			StartCoroutine(replayButtonAnim.PlayWithCallback("Fadeout", onFinish));
		}
	}
}
