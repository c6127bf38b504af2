/*
 * Base for commands that act on one area. SetSubject stores the subject as Area using an as-cast,
 * so a subject that is not an IArea leaves Area null; the derived commands read Area.ID without a
 * check.
 */
using UnityEngine;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command.AreaCommand
{
	/// <summary>
	/// エリアに関するコマンドのインターフェース
	/// </summary>
	public abstract class AreaCommandBase : CommandBase
	{
		/// <summary>
		/// 処理対象となるエリアデータ
		/// </summary>
		protected IArea Area { get; private set; }

		protected AreaCommandBase()
		{
		}

		public override void Initialize(WarFieldController controller, ModelBase subject)
		{
			base.Initialize(controller, subject);
		}

		protected override void SetSubject (ModelBase subject)
		{
			Area = subject as IArea;
		}
	}
}
