/*
 * Shows the deck name and switches between static and changeable display by playing named animator
 * takes. A press on the change control is passed outward through DeckNameChangeRequested.
 */
#region

using System;
using UnityEngine;

#endregion

namespace Landetix.GameComponent.Deck.Controller
{
	/// <summary>
	///   デッキ名
	/// </summary>
	public class DeckNameController : GameBehaviour
	{
		[SerializeField]
		private MateAnimatorExt.AnimatorData mainAnimatorData;
		[SerializeField]
		private UILabel deckNameLabel;
		[SerializeField]
		private Collider changeButtonCollider;

		private string deckName = string.Empty;

		/// <summary>
		/// This is a public field, not an event, so assigning to it replaces every earlier handler.
		/// It starts empty so OnDeckNameChange can call it without a null check.
		/// </summary>
		public System.Action DeckNameChangeRequested = () => { };

		/// <summary>
		/// The member names are passed as take names through ToString, so renaming a member changes
		/// which take is played.
		/// </summary>
		private enum MainAnimationTake
		{
			ToStaticMode,
			ToChangableMode
		}

		public Collider ChangeButtonCollider
		{
			get { return changeButtonCollider; }
		}

		public string DeckName
		{
			get { return deckName; }
			set
			{
				deckName = value;
				deckNameLabel.text = deckName;
			}
		}

		public void OnToStaticMode()
		{
			// Stops whatever is playing so the take restarts cleanly from time 0.
			mainAnimatorData.Stop();
			mainAnimatorData.PlayAtTime(MainAnimationTake.ToStaticMode.ToString(), 0f, false);
		}

		public void OnToChangableMode()
		{
			mainAnimatorData.Stop();
			mainAnimatorData.PlayAtTime(MainAnimationTake.ToChangableMode.ToString(), 0f, false);
		}

		public void OnDeckNameChange()
		{
			DeckNameChangeRequested();
		}
	}
}
