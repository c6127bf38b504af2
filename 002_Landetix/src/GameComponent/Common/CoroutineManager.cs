using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Runs coroutines on an object kept across scenes, so they go on after the object that
	/// started them is gone, and calls back when they have finished.
	/// </summary>
	public class CoroutineManager : Singleton<CoroutineManager>
	{
		public Coroutine StartCoroutine(IEnumerator routine, Action onFinish)
		{
			return StartCoroutine(RunThenCall(new List<IEnumerator> { routine }, onFinish));
		}

		/// <summary> Runs the routines side by side; the callback comes once all have ended. </summary>
		public Coroutine StartCoroutineParallelly(IEnumerable<IEnumerator> routines, Action onFinish)
		{
			return StartCoroutine(RunThenCall(routines, onFinish));
		}

		private IEnumerator RunThenCall(IEnumerable<IEnumerator> routines, Action onFinish)
		{
			List<Coroutine> running = new List<Coroutine>();
			foreach (IEnumerator routine in routines)
			{
				running.Add(StartCoroutine(routine));
			}
			foreach (Coroutine coroutine in running)
			{
				yield return coroutine;
			}
			if (onFinish != null)
			{
				onFinish();
			}
		}
	}
}
