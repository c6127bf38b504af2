/*
 * Base for commands whose subject is a unit. It stores the subject passed to Initialize as an
 * IUnit in the Unit property.
 */
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;


namespace Landetix.GameComponent.WarField.Command.UnitCommand {
	public abstract class UnitCommandBase : CommandBase {
		protected IUnit Unit{
			get; private set;
		}

		protected UnitCommandBase(){
		}

		public override void Initialize(WarFieldController controller, ModelBase subject){
			base.Initialize(controller, subject);
		}

		protected override void SetSubject(ModelBase subject){
			// The as cast leaves Unit null when the subject is not an IUnit.
			Unit = subject as IUnit;
		}
	}
}
