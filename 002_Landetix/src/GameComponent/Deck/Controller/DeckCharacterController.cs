/*
 * Card controller for the deck-building screen, typed on DeckCharacterViewModel through its
 * generic base. It overrides the base's touch events so each carries this concrete controller
 * type. Every On* method forwards its argument to the matching event with this controller as
 * sender.
 */
using System;
using Landetix.GameComponent.Character;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.DeckCharacter;
using UnityEngine;

namespace Landetix.GameComponent.Deck.Controller
{
	/// <summary>
	///   デッキ編成画面でのデッキ編成_下_中 or デッキ編成_下_左_上を表すコントローラ
	/// </summary>
	public class DeckCharacterController : AbstractDeckCharacterControllerBase<Landetix.Model.DeckCharacter.DeckCharacterViewModel, DeckCharacterController>
	{
		/// <summary>
		/// Each event starts with an empty delegate, so the On* methods can raise it when nobody
		/// has subscribed.
		/// </summary>
		public override event System.Action<Landetix.GameComponent.Deck.Controller.DeckCharacterController, bool> Press = (delegate {});
		public override event System.Action<Landetix.GameComponent.Deck.Controller.DeckCharacterController> Tapped = (delegate {});
		public override event System.Action<Landetix.GameComponent.Deck.Controller.DeckCharacterController> LongTapped = (delegate {});
		public override event System.Action<Landetix.GameComponent.Deck.Controller.DeckCharacterController> BeginSwipe = (delegate {});
		public override event System.Action<Landetix.GameComponent.Deck.Controller.DeckCharacterController> DragStarted = (delegate {});
		public override event System.Action<Landetix.GameComponent.Deck.Controller.DeckCharacterController, UnityEngine.Vector2> Dragging = (delegate {});
		public override event System.Action<Landetix.GameComponent.Deck.Controller.DeckCharacterController, UnityEngine.GameObject> Dropped = (delegate {});

		public void OnPress(bool isPress)
		{
			this.Press(this, isPress);
		}

		public void OnTap()
		{
			this.Tapped(this);
		}

		public void OnLongTap()
		{
			this.LongTapped(this);
		}

		public void OnBeginSwipe()
		{
			this.BeginSwipe(this);
		}

		public void OnDragStarted()
		{
			this.DragStarted(this);
		}

		public void OnDragging(Vector2 delta)
		{
			this.Dragging(this, delta);
		}

		public void OnDropped(GameObject target)
		{
			this.Dropped(this, target);
		}
	}
}
