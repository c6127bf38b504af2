/*
 * Tracks one job's progress in steps up to its weight. It listens to the job's Start and End
 * events. ProgressCurrent waits for Start, then advances, and End jumps Current to the full weight
 * and records the elapsed time. Every assignment to Current raises UpdateProgress.
 */
using System;
using System.Collections;

using UnityEngine;

using TeldaRel;



namespace Landetix.Library {
	public class JobProgress {
		public Action<JobProgress, uint> UpdateProgress = (JobProgress a, uint b) => {};

		private IJob job;
		private uint weight;
		private uint current;
		private bool isStarted;
		private bool isEnded;
		private long totalTime;

		public JobProgress(uint weight, IJob job) {
			this.weight = weight;
			current = 0;
			this.job = job;
			this.job.End += OnEnd;
			this.job.Start += OnStart;
		}
		public uint Current {
			get {
				return current;
			}
			set {
				current = value;
				UpdateProgress(this, current);
			}
		}
		/// <summary>
		/// Steps only while Current + 1 stays below weight, so it holds one step short and the full
		/// weight comes from OnEnd; a weight of 1 never steps. After the job ends, the step loop
		/// stops without incrementing.
		/// </summary>
		public IEnumerator ProgressCurrent() {
			while (!isStarted) {
				yield return null;
			}

			// 目標値-1になるまで主に再生が終わるまで
			while (Current + 1U < weight) {
				// もし終了していたら、
				if (isEnded) {
					yield break;
				}
				// インクリメントして、待機。
				Current++;
				yield return null;
			}
			// ここまで来たら、終了。
			yield break;
		}

		private void OnStart(object sender, NotifyEventArgs<long> args) {
			Debug.Log("["+Time.frameCount+"]##################["+job.Name+"] StartFrame");
			isStarted =true;
		}
		private void OnEnd(object sender, NotifyEventArgs<long> args) {
			Current = weight;

			// The elapsed time is the end notice minus the job's start time, in whatever units
			// those values carry.
			totalTime =  args.Notice - job.StartTime;
			Debug.Log("["+Time.frameCount+"]##################["+job.Name+"]" + totalTime + " | " + weight);
			isEnded = true;
		}
		/// <summary>
		/// Only detaches the job handlers, so no further start or end events reach this object.
		/// </summary>
		public void Dispose() {
			Debug.Log ("Dispose");
			job.End -= OnEnd;
			job.Start -= OnStart;
		}

	}
}
