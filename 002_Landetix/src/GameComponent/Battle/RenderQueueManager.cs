namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// Render queue values named after the engine's queues, for materials that the battle's
	/// render queue manager copies with a fixed queue.
	/// </summary>
	public static class RenderQueueManager
	{
		public static class RenderQueue
		{
			/// <summary>The last queue of opaque geometry (the engine's GeometryLast).</summary>
			public const int GeometryLast = 2500;
		}
	}
}
