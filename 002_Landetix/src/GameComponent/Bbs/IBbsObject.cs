namespace Landetix.GameComponent.Bbs
{
	/// <summary>
	/// A screen object of the bulletin board (BbsObject is the base of all of them).
	/// </summary>
	public interface IBbsObject
	{
		void Initialize();

		void Close();
	}
}
