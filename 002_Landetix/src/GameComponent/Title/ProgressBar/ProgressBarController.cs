/*
 * Drives a progress bar from a job list notifier and plays its in and out animations. Initialize
 * replaces the notifier's UpdateProgressCount action with this controller's handler. Show and Hide
 * each start a coroutine that plays the named clip and waits until it stops playing.
 */
using System.Collections;
using UnityEngine;

using Landetix.Library;

namespace Landetix.GameComponent.Title.ProgressBar {
	public class ProgressBarController : GameBehaviour {
		/// <summary>
		/// SHOWのアニメーション名です。
		/// </summary>
		private const string showAnimationString = "ProgressIN";
		/// <summary>
		/// HIDEのアニメーション名です。
		/// </summary>
		private const string hideAnimationString = "ProgressOUT";

		private Landetix.Library.JobListProgressNotifier jobListProgressNotifier;

		[SerializeField]
		private global::UIProgressBar progressBar;
		public void Initialize(JobListProgressNotifier jobListProgressNotifier) {
			this.jobListProgressNotifier = jobListProgressNotifier;

			// Plain assignment, not +=, so any handler set on the notifier earlier is dropped.
			this.jobListProgressNotifier.UpdateProgressCount = OnUpdateProgressCount;
		}

		public void Show() {
			StartCoroutine(GetShowEnumerator());
		}
		public void Hide() {
			StartCoroutine(GetHideEnumerator());
		}

		private IEnumerator GetShowEnumerator() {
			// Showのアニメーションを再生し、終えたらリターンの制御をした後に、リターンします
			GetComponent<UnityEngine.Animation>().Play(showAnimationString);
			// Needs an Animation component on this object holding both clips; it is looked up
			// again each frame.
			while (GetComponent<UnityEngine.Animation>().IsPlaying(showAnimationString)) {
				yield return null;
			}
			yield break;
		}
		private IEnumerator GetHideEnumerator() {
			// Hideのアニメーションを再生し、終えたらリターンの制御をした後に、リターンします
			GetComponent<UnityEngine.Animation>().Play(hideAnimationString);
			while (GetComponent<UnityEngine.Animation>().IsPlaying(hideAnimationString)) {
				yield return null;
			}
			yield break;
		}

		public void OnUpdateProgressCount(uint current) {
			// The float cast avoids integer division: a count of 3 with WeightTotal 4 gives 0.75.
			// A WeightTotal of 0 gives NaN or infinity instead of throwing.
			progressBar.value = current / (float)jobListProgressNotifier.WeightTotal;
		}
	}
}
