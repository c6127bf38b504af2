/*
 * Wraps a prefab object that holds a RemoveCharacterController as a grid entry with no character
 * behind it. Every stat getter returns zero, an empty string or false, and UnitID discards writes.
 * The constructor connects the controller's Press and Tapped events to this entry's events of the
 * same names. It then runs the controller's initializer to completion. HasOriginalContent is true
 * and OriginalContent returns the wrapped object, while Initialize and BeforeDetach throw whenever
 * called.
 */
using System;
using UnityEngine;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.Model.User;
using Landetix.Model.Deck;
using Landetix.Library;

namespace Landetix.GameComponent.Character.Controller {
	public class ListedRemoveCharacter:CharacterScrollableGridContent<SpecialFeatureUserCharacterModel> {
		#region events
		public event System.Action<RemoveCharacterController, bool> Press = delegate {
		};
		public event System.Action<RemoveCharacterController> Tapped = delegate {
		};
		#endregion
		
		#region gameobjects and components
		private UnityEngine.GameObject gameObject; 
		private RemoveCharacterController removeCharacterController;
		#endregion

		#region constructor
		public ListedRemoveCharacter (UnityEngine.GameObject gameObject)
		{
			this.gameObject = gameObject;
			removeCharacterController = this.gameObject.GetComponent<RemoveCharacterController> ();
			removeCharacterController.Press += RemoveCharacterPress;
			removeCharacterController.Tapped += RemoveCharacterTapped;
			// Drained synchronously with MoveNext. Anything the initializer yields is skipped
			// without waiting, so the controller is set up before the constructor returns.
			var initializer = removeCharacterController.GetInitializer ();
			while (initializer.MoveNext())
				;
		}
		#endregion

		public override bool HasOriginalContent {
			get {
				return true;
			}
		}

		public override UnityEngine.GameObject OriginalContent {
			get {
				return gameObject;
			}
		}

		public override uint CharacterID {
			get {
				return 0;
			}
		}

		/// <summary>
		/// Getter always returns null; the setter ignores its value.
		/// </summary>
		public override System.Nullable<byte> UnitID {
			get {
				return null;
			}
			set {
			}
		}

		public override long Date {
			get {
				return 0;
			}
		}

		public override uint Rarity {
			get {
				return 0;
			}
		}

		public override uint Life {
			get {
				return 0;
			}
		}

		public override uint Defense {
			get {
				return 0;
			}
		}

		public override uint Cost {
			get {
				return 0;
			}
		}

		public override string ClanName {
			get {
				return string.Empty;
			}
		}

		public override uint CharacterLevel {
			get {
				return 0;
			}
		}

		public override uint AttributeID {
			get {
				return 0;
			}
		}
		
		public override uint Attack {
			get {
				return 0;
			}
		}

		public override uint Wisdom {
			get {
				return 0;
			}
		}

		public override string Kana {
			get {
				return string.Empty;
			}
		}

		public override uint Luck {
			get {
				return 0;
			}
		}

		public override uint CharacterTypeID {
			get {
				return 0;
			}
		}
		
		public override bool IsProtected {
			get {
				return false;
			}
		}

		public override uint EnhancementMaturity {
			get {
				return 0;
			}
		}

		#region implemented abstract members

		/// <summary>
		/// Throws for any call; this entry's content comes only from OriginalContent.
		/// </summary>
		public override void Initialize (GameObject gameObject)
		{
			throw new Exception ("Impossible");
		}

		public override void BeforeDetach (GameObject gameObject)
		{
			throw new Exception ("Impossible");
		}

		#endregion

		#region EventHandler
		/// <summary>
		/// Re-raises the event with the controller, not this wrapper, as the sender.
		/// </summary>
		private void RemoveCharacterPress (RemoveCharacterController removeCharacterController, bool isPressed)
		{
			Press (removeCharacterController, isPressed);
		}
		
		private void RemoveCharacterTapped (RemoveCharacterController removeCharacterController)
		{
			Tapped (removeCharacterController);
		}
		#endregion
	}
}
