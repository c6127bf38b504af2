/*
 * Base for war-field commands: Initialize binds the controller, its war field and a subject, and
 * Process runs Execute as a nested coroutine with IsProcessing true until it returns. Subclasses
 * override Execute, and override SetSubject to keep a typed subject.
 */
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using ICommand = Landetix.GameComponent.WarField.Model.Command.ICommand;

namespace Landetix.GameComponent.WarField.Command
{
	public abstract class CommandBase : ModelBase, IControllerCommand, ICommand
	{
		protected CommandBase () { IsProcessing = false; }

		protected WarFieldController WarFieldController { get; set; }

		protected IWarField WarField { get; set; }

		public bool IsProcessing { get; private set; }

		public virtual void Initialize (WarFieldController controller, ModelBase subject)
		{
			WarFieldController = controller;
			WarField = controller.WarField;
			// The controller and war field are set before this call, so overrides can already use
			// them.
			SetSubject (subject);
		}

		protected virtual void SetSubject (ModelBase subject)
		{ }

		public virtual IEnumerator Process ()
		{
			IsProcessing = true;
			yield return StartCoroutine (Execute ());
			IsProcessing = false;
		}

		public virtual IEnumerator Execute ()
		{
			yield break;
		}

		GameObject ICommand.GetGameObject ()
		{
			return GetGameObject ();
		}
	}
}
