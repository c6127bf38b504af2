/*
 * Base for war field commands. Initialize must run first to bind the controller, the controller's
 * war field, and the subject. Process wraps Execute, holding IsProcessing true while Execute's
 * coroutine runs. Subclasses override Execute; the default body finishes immediately.
 */
using System.Collections;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Command;
using Landetix.GameComponent.WarField.Model;
using IWarField = Landetix.GameComponent.NPCWarField.Model.IWarField;
using ModelBase = Landetix.GameComponent.NPCWarField.Model.ModelBase;

namespace Landetix.GameComponent.NPCWarField.Command
{
	public abstract class CommandBase : ModelBase, IControllerCommand
	{
		protected WarFieldController WarFieldController {get; set;}
		protected IWarField WarField {get;set;}
		public bool IsProcessing {get; private set;}
		

		public virtual void Initialize(WarFieldController controller,IModelBase subject)
		{
			this.WarFieldController = controller;
			// The war field is read once here, so a later change to controller.WarField is not
			// seen by this command.
			this.WarField = controller.WarField;
			this.SetSubject(subject);
		}
		
		/// <summary>
		/// This hook receives the subject during Initialize; the base version ignores it.
		/// </summary>
		protected virtual void SetSubject(IModelBase subject){
			
		}
		
		public virtual IEnumerator Process()
		{
			IsProcessing = true;
			// IsProcessing is cleared only after the Execute coroutine has finished.
			yield return StartCoroutine(Execute());
			IsProcessing = false;
		}
		
		public virtual IEnumerator Execute()
		{
			yield break;
		}
	}
}
