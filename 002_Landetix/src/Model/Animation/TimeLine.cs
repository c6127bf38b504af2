namespace Landetix.Model.Animation
{
	/// <summary>
	/// 時間管理モデル: one clock shared by the list cells of a scene, so that their blinking
	/// labels run in step from BaseTime and stop and start together.
	/// </summary>
	public class TimeLine
	{
		public event System.Action Suspended = () => { };
		public event System.Action Resumed = () => { };

		/// <summary>
		/// The time the shared animations count from.
		/// </summary>
		public float BaseTime { get; set; }

		public bool IsSuspended { get; private set; }

		/// <summary>
		/// The server's time now (Unix seconds).
		/// </summary>
		public long CurrentServerTime { get { return TeldaRel.Transaction.ServerTime.Timestamp; } }

		/// <summary>
		/// Raises Suspended only on the change, so a second call does nothing.
		/// </summary>
		public void Suspend()
		{
			if (IsSuspended) { return; }
			IsSuspended = true;
			Suspended();
		}

		public void Resume()
		{
			if (!IsSuspended) { return; }
			IsSuspended = false;
			Resumed();
		}
	}
}
