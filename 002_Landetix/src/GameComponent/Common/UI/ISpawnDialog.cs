namespace Landetix.GameComponent.Common.UI
{
	/// <summary> A dialog put up on its own for a while; IsAlive until it has gone. </summary>
	public interface ISpawnDialog
	{
		bool IsAlive { get; }
	}
}
