/*
 * Shows a character's name and one chosen stat in the labels of a list entry, driven by a sibling
 * list controller on the same object. Awake subscribes to that controller's character-set and
 * initialized events. Each event refreshes the name label and rebuilds a single-entry text list
 * for the switching label. GetInitializer binds an optional timeline, whose suspend and resume
 * events stop and restart the switching label. It also binds an optional timer, whose timing is
 * applied at the end of the frame after each rebuild or resume. The text list is one instance
 * cleared and refilled on every rebuild, so the switching label is handed the same list again
 * rather than a new one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;
using Landetix.Model.Animation;

namespace Landetix.GameComponent.Character.Controller {
	[RequireComponent(typeof(ListOriginalCharacterController))]
	public class ListDetailedOriginalCharacterController : GameBehaviour {
		[SerializeField]
		UILabel nameLabel;
		[SerializeField]
		UILabel detailLabel;
		[SerializeField]
		UISwitchingLabel switchingLabel;

		/// <summary>
		/// Fetched in Awake; RequireComponent makes sure the component is present, so the callbacks
		/// dereference it without checks.
		/// </summary>
		ListOriginalCharacterController listCharacterController;
		Landetix.Model.Animation.TimeLine timeLine;
		/// <summary>
		/// Supplies the timing to copy into the switching label; while null, SyncDetailLabelTiming
		/// does nothing.
		/// </summary>
		Func<SwitchingTimingInfo> detailLabelTimer;
		CharacterModel.Properties detailLabelTarget;
		/// <summary>
		/// Reused list: UpdateDetailLabel clears and refills it rather than replacing it.
		/// </summary>
		IList<SwitchingText> switchingDetailText = new List<SwitchingText>();

		public CharacterModel.Properties DetailLabelTarget {
			get { return this.detailLabelTarget; }
			// Only a changed value triggers a rebuild, so setting the same target again does
			// nothing.
			set {
				if ( this.detailLabelTarget != value ) {
					this.detailLabelTarget = value;
					this.UpdateDetailLabel();
				}
			}
		}

		#region Unity Events

		void Awake() {
			this.listCharacterController = this.gameObject.GetComponent<ListOriginalCharacterController>();
			this.listCharacterController.CharacterSet += new Action<CharacterModel>( this.CharacterSet );
			this.listCharacterController.Initialized += new Action( this.ListCharacterControllerInitialized );
		}

		#endregion

		/// <summary>
		/// Detaches from any previously bound timeline before binding the new one, so calling it
		/// again leaves no stale handlers, and passing null just unbinds. Being an iterator, its
		/// body runs only when enumerated, for example by StartCoroutine.
		/// </summary>
		public IEnumerator GetInitializer( TimeLine timeLine = null, Func<SwitchingTimingInfo> detailLabelTimer = null ) {
			if ( this.timeLine != null ) {
				this.timeLine.Suspended -= this.SuspendedAnimation;
				this.timeLine.Resumed -= this.ResumedAnimation;
			}
			this.timeLine = timeLine;
			this.detailLabelTimer = detailLabelTimer;

			this.switchingLabel.Texts = this.switchingDetailText;

			if ( timeLine != null ) {
				this.timeLine.Suspended += this.SuspendedAnimation;
				this.timeLine.Resumed += this.ResumedAnimation;
				// A timeline that is already suspended will not raise Suspended again, so the
				// label is stopped right away.
				if ( this.timeLine.IsSuspended ) {
					this.SuspendedAnimation();
				}
			}
			yield break;
		}

		/// <summary>
		/// Deferred through a coroutine so the timer is queried at the end of the current frame
		/// rather than immediately.
		/// </summary>
		public void SyncDetailLabelTiming() {
			if ( this.detailLabelTimer != null ) {
				this.StartCoroutine( this.GetDetailLabelSynchronizer() );
			}
		}

		public void SetDetailLabelTiming( SwitchingTimingInfo timingInfo ) {
			this.switchingLabel.SetTimingInfo( timingInfo );
		}

		#region Callbacks

		void ListCharacterControllerInitialized() {
			this.UpdateNameLabel();
			this.UpdateDetailLabel();
		}

		void CharacterSet( CharacterModel character ) {
			this.UpdateNameLabel();
			this.UpdateDetailLabel();
		}

		#endregion

		#region Private Methods

		void UpdateNameLabel() {
			if ( this.listCharacterController.Character == null ) {
				this.SetNameLabel( string.Empty );
			}
			else {
				this.SetNameLabel( this.listCharacterController.Character.Name );
			}
		}

		/// <summary>
		/// With no character, it clears the plain label, detaches the text list and resets the
		/// switching animation. It then returns before any timing sync.
		/// </summary>
		void UpdateDetailLabel() {
			if ( this.listCharacterController.Character == null ) {
				this.SetDetailLabel( string.Empty );
				this.switchingLabel.Texts = null;
				this.switchingLabel.ResetAnimation();
				return;
			}
			this.switchingDetailText.Clear();
			this.switchingLabel.Texts = this.switchingDetailText;
			// Each case adds exactly one white entry, and stats are read at level 1; for example,
			// target Life shows GetLifeOfLevel(1). Unlisted targets add an empty string, so the
			// label still has one entry.
			switch ( this.DetailLabelTarget ) {
				case CharacterModel.Properties.Rarity:
					this.switchingDetailText.Add( new SwitchingText {
						Text = string.Format( "{0}", this.listCharacterController.Character.Rarity ),
						Color = Color.white
					} );
					break;
				case CharacterModel.Properties.Life:
					this.switchingDetailText.Add( new SwitchingText {
						Text = string.Format( "{0}", this.listCharacterController.Character.GetLifeOfLevel( 1 ) ),
						Color = Color.white
					} );
					break;
				case CharacterModel.Properties.Defence:
					this.switchingDetailText.Add( new SwitchingText {
						Text = string.Format( "{0}", this.listCharacterController.Character.GetDefenseOfLevel( 1 ) ),
						Color = Color.white
					} );
					break;
				case CharacterModel.Properties.Cost:
					this.switchingDetailText.Add( new SwitchingText {
						Text = string.Format( "{0}", this.listCharacterController.Character.Cost ),
						Color = Color.white
					} );
					break;
				case CharacterModel.Properties.Attack:
					this.switchingDetailText.Add( new SwitchingText {
						Text = string.Format( "{0}", this.listCharacterController.Character.GetAtkOfLevel( 1 ) ),
						Color = Color.white
					} );
					break;
				case CharacterModel.Properties.Wisdom:
					this.switchingDetailText.Add( new SwitchingText {
						Text = string.Format( "{0}", this.listCharacterController.Character.GetWisdomOfLevel( 1 ) ),
						Color = Color.white
					} );
					break;
				case CharacterModel.Properties.BelongingTo:
					this.switchingDetailText.Add( new SwitchingText {
						Text = string.Format( "{0}", this.listCharacterController.Character.ClanName ),
						Color = Color.white
					} );
					break;
				default:
					this.switchingDetailText.Add( new SwitchingText {
						Text = string.Empty,
						Color = Color.white
					} );
					break;
			}

			// Reset after the list is refilled so the animation starts from the new content, then
			// the timing is resynced.
			this.switchingLabel.ResetAnimation();
			this.SyncDetailLabelTiming();
		}

		IEnumerator GetDetailLabelSynchronizer() {
			yield return new WaitForEndOfFrame();
			this.SetDetailLabelTiming( this.detailLabelTimer() );
		}

		void SuspendedAnimation() {
			this.switchingLabel.Stopped = true;
		}

		/// <summary>
		/// Resuming resyncs so the label picks up the timer's current timing after the pause.
		/// </summary>
		void ResumedAnimation() {
			this.switchingLabel.Stopped = false;
			this.SyncDetailLabelTiming();
		}
		
		void SetNameLabel( string name ) {
			// nameLabel is optional here; SetDetailLabel has no such check.
			if ( this.nameLabel == null ) { return; }
			this.nameLabel.text = name;
		}

		void SetDetailLabel( string detail ) {
			this.detailLabel.text = detail;
		}

		#endregion
	}
}
