using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model.Command;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.NPCWarField.Command
{
	/// <summary>
	/// A command bound to a war field controller, which is also a model itself; Initialize gives it
	/// the controller and the affected model before it is processed.
	/// </summary>
	public interface IControllerCommand : ICommand, IModelBase
	{
		/// <summary>
		/// Initialize.
		/// </summary>
		/// <param name='warFieldController'>操作対象の WarField Controller.</param>
		/// <param name='subject'>
		/// このコマンドによって影響を受ける Model (強い関連オブジェクトはここでセットしない)
		/// </param>
		void Initialize(WarFieldController warFieldController, IModelBase subject);
	}
}
