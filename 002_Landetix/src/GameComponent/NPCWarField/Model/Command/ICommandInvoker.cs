using System;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.NPCWarField.Model.Command
{
	/// <summary>
	/// Update should be called every frame to move queued commands forward; the callback passed
	/// with each command is how its completion is reported.
	/// </summary>
	public interface ICommandInvoker : IModelBase
	{
		/// <summary>
		/// Update処理.
		/// </summary>
		void Update();

		/// <summary>
		/// コマンドを追加する.
		/// </summary>
		/// <param name="command">コマンド</param>
		/// <param name="callback">コールバック</param>
		void AddCommand(ICommand command, Action callback);
	}
}
