using System;

namespace UniRx
{
	/// <summary>
	/// for ThreadPoolScheduler
	/// </summary>
	public interface ISchedulerLongRunning
	{
		/// <summary>
		/// The action gets an ICancelable, so it can poll IsDisposed and stop early.
		/// </summary>
		IDisposable ScheduleLongRunning(Action<ICancelable> action);
	}
}
