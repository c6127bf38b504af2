/*
 * Relays a deck card's input callbacks (press, tap, long tap, swipe, drag, drop) to the events
 * declared by its base, passing this controller as the sender. Each event starts with an empty
 * delegate, so raising it needs no null check. LoadPrefab is a coroutine that waits until the
 * resource cache reports the card prefab loaded.
 */
using System;
using System.Collections;
using Landetix.Library.Resource;
using Landetix.Model.DeckCharacter;
using UnityEngine;

namespace Landetix.GameComponent.Deck.Controller
{
	/// <summary>
	/// A card slot of the player's own deck, showing a UserDeckCharacterViewModel.
	/// </summary>
	public class UserDeckCharacterController : AbstractDeckCharacterControllerBase<UserDeckCharacterViewModel, UserDeckCharacterController>
	{
		public const string PrefabPath = "Prefabs/Deck/UserDeckCharacter";

		public override event Action<UserDeckCharacterController, bool> Press = delegate {};
		public override event Action<UserDeckCharacterController> Tapped = delegate {};
		public override event Action<UserDeckCharacterController> LongTapped = delegate {};
		public override event Action<UserDeckCharacterController> BeginSwipe = delegate {};
		public override event Action<UserDeckCharacterController> DragStarted = delegate {};
		public override event Action<UserDeckCharacterController, Vector2> Dragging = delegate {};
		public override event Action<UserDeckCharacterController, GameObject> Dropped = delegate {};

		/// <summary>
		/// Loads the card's prefab into the resource cache, so the deck's units can be built from it.
		/// </summary>
		public static IEnumerator LoadPrefab(IResourceCache resourceCache)
		{
			bool isLoaded = false;
			// The callback only sets the flag; the loop below yields one frame at a time until it
			// has run.
			resourceCache.GetResourceAsync<GameObject>(PrefabPath, prefab => isLoaded = true);
			while (!isLoaded)
			{
				yield return null;
			}
		}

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
