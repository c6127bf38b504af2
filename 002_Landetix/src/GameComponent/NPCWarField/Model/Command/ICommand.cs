using System.Collections;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.NPCWarField.Model.Command
{
	/// <summary>
	/// Process is a coroutine, and IsProcessing reports whether it is still running.
	/// </summary>
	public interface ICommand : IModelBase
	{
		/// <summary>
		/// コマンドを処理する.
		/// </summary>
		IEnumerator Process();

		/// <summary>
		/// 処理中か否か.
		/// </summary>
		bool IsProcessing { get; }
	}
}
