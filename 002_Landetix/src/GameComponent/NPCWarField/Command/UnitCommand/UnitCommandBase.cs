/*
 * Base for commands whose subject is a unit. SetSubject stores the subject cast to IUnit, so Unit
 * is null when the subject is some other model.
 */
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.WarField.Model;
using IUnit = Landetix.GameComponent.NPCWarField.Model.IUnit;

namespace Landetix.GameComponent.NPCWarField.Command.UnitCommand {
	public abstract class UnitCommandBase : CommandBase {
		protected IUnit Unit { get; private set; }
		protected UnitCommandBase() : base() {
		}
		public override void Initialize(WarFieldController controller, IModelBase subject) {
			base.Initialize(controller, subject);
		}
		protected override void SetSubject(IModelBase subject) {
			this.Unit = subject as IUnit;
		}
	}
}
