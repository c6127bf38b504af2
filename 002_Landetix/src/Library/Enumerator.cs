using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Library
{
	/// <summary>
	/// Joins coroutines: one after the other, side by side, or a call as a coroutine step.
	/// </summary>
	public static class Enumerator
	{
		/// <summary> Runs the coroutines one after the other. </summary>
		public static IEnumerator GetSerialized(List<IEnumerator> enumerators)
		{
			foreach (IEnumerator enumerator in enumerators)
			{
				yield return enumerator;
			}
		}

		/// <summary>
		/// Steps every coroutine once a frame (a coroutine a coroutine yields runs inside it) and ends
		/// when all have ended.
		/// </summary>
		public static IEnumerator GetParallelized(this IList<IEnumerator> enumerators)
		{
			List<Stack<IEnumerator>> running = new List<Stack<IEnumerator>>();
			foreach (IEnumerator enumerator in enumerators)
			{
				Stack<IEnumerator> stack = new Stack<IEnumerator>();
				stack.Push(enumerator);
				running.Add(stack);
			}
			while (running.Count > 0)
			{
				for (int i = running.Count - 1; i >= 0; i--)
				{
					Stack<IEnumerator> stack = running[i];
					while (stack.Count > 0)
					{
						IEnumerator top = stack.Peek();
						if (!top.MoveNext())
						{
							stack.Pop();
							continue;
						}
						IEnumerator nested = top.Current as IEnumerator;
						if (nested == null)
						{
							break;
						}
						stack.Push(nested);
					}
					if (stack.Count == 0)
					{
						running.RemoveAt(i);
					}
				}
				if (running.Count > 0)
				{
					yield return null;
				}
			}
		}

		/// <summary> A coroutine step that calls the callback. </summary>
		public static IEnumerator GetCallbackEnumerator(Action callback)
		{
			callback();
			yield break;
		}
	}
}
