/*
 * Sums the progress of several weighted jobs into one count and raises Start, UpdateProgressCount
 * and End. Add wraps each job in a JobProgress keyed by an increasing number and adds its weight
 * to the total. The enumerator from GetStartProgressEnumerator must run as a coroutine. Each pass
 * advances every job one step and yields while any job still steps. A change in any job's count
 * recomputes the sum.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TeldaRel;
using Landetix.GameComponent.Common;



namespace Landetix.Library {
	public class JobListProgressNotifier {
		/// <summary>
		/// 開始されたときのイベントハンドラです。
		/// </summary>
		public Action Start = () => {};
		/// <summary>
		/// 終了したときのイベントハンドラです。
		/// </summary>
		public Action End = () => {};
		/// <summary>
		/// 更新したときのイベントハンドラです。
		/// </summary>
		public Action<uint> UpdateProgressCount = (uint a) => {};

		private Dictionary<uint, JobProgress> jobs;

		/// <summary>
		/// Keys start at 1 and increase on each Add, so every key is unique.
		/// </summary>
		private uint jobNumber = 1U;

		private uint weightTotal;

		public uint WeightTotal { get { return weightTotal; } }

		public JobListProgressNotifier() {
			jobs = new Dictionary<uint, JobProgress>();
		}
		public void Add(IJob job) {
			Add(job,1U);
		}
		public void Add(IJob job, uint weight) {
			weightTotal += weight;
			JobProgress progress = new JobProgress(weight, job);
			jobs.Add(jobNumber, progress);
			progress.UpdateProgress += OnUpdateProgress;
			jobNumber++;
		}
		public IEnumerator GetStartProgressEnumerator() {
			// 開始のイベントを投げます。
			Start();

			while (true) {
				// Each pass asks each job for a fresh ProgressCurrent and moves it once, so a
				// started job gains at most one step per pass; a weight-3 job goes 1, 2 and then
				// stops stepping.
				bool isDone = true;
				// 登録された JobProgress をループして処理を行います。
				foreach (KeyValuePair<uint, JobProgress> kvp in jobs) {
					// JobProgress から  ProgressCurrent を取得します。
					IEnumerator current = kvp.Value.ProgressCurrent();
					// 終了するかどうか。
					if(current.MoveNext()) {
						isDone = false;
						// ジョブが終了していなければ、待機します。
						yield return current.Current;
					}
				}

				// 終了していれば
				if (isDone) {
					yield break;
				}
				// Waits one frame between passes.
				yield return null;
			}
		}
		public void Dispose() {
			foreach (KeyValuePair<uint, JobProgress> kvp in jobs) {
				kvp.Value.UpdateProgress -= OnUpdateProgress;
				kvp.Value.Dispose();
			}
			jobs.Clear();
			// The dictionary is released, so any later Add or progress update throws
			// NullReferenceException.
			jobs = null;

		}
		private void OnUpdateProgress(JobProgress jobProgress, uint count) {
			UpdateProgressCount(TotalProgressCount());
		}

		private uint TotalProgressCount() {
			uint result = 0;
			foreach (KeyValuePair<uint, JobProgress> kvp in jobs) {
				result += kvp.Value.Current;
			}
			// End fires from inside the sum when it equals the total; weights 1 and 3, both fully
			// done, give 4 of 4.
			if (result == weightTotal) {
				End();
			}
			return result;
		}
	}
}
