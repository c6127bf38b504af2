/*
 * Fills the switching detail label of a user-character list entry with a level line plus one
 * chosen stat. It is driven by a sibling list controller's character-set and initialized events.
 * Awake clears the label and subscribes. GetInitializer binds an optional timeline and timer. Each
 * rebuild clears the reused text list, refills it, resets the animation and defers a timing sync
 * to the end of the frame. OnDestroy removes the timeline handlers so the timeline keeps no
 * reference to the destroyed component.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;
using Landetix.Model.Animation;
using TeldaRel.Localize;

namespace Landetix.GameComponent.Character.Controller {
	[RequireComponent(typeof(ListUserCharacterController))]
	public class ListDetailedUserCharacterController : GameBehaviour {
		[SerializeField]
		UILabel detailLabel;
		[SerializeField]
		UISwitchingLabel switchingLabel;

		ListUserCharacterController listCharacterController;
		Landetix.Model.Animation.TimeLine timeLine;
		Func<SwitchingTimingInfo> detailLabelTimer;
		UserCharacterModel.Properties detailLabelTarget;
		IList<SwitchingText> switchingDetailText = new List<SwitchingText>();

		public UserCharacterModel.Properties DetailLabelTarget {
			get { return this.detailLabelTarget; }
			set {
				if ( this.detailLabelTarget != value ) {
					this.detailLabelTarget = value;
					this.UpdateDetailLabel();
				}
			}
		}

		#region Unity Events

		void Awake() {
			// Cleared at start so no serialized text shows before a character arrives.
			this.detailLabel.text = string.Empty;
			
			this.listCharacterController = this.gameObject.GetComponent<ListUserCharacterController>();
			this.listCharacterController.UserCharacterSet += new Action<IUserCharacter>( this.UserCharacterSet );
			this.listCharacterController.Initialized += new Action( this.ListCharacterControllerInitialized );
		}

		#endregion

		/// <summary>
		/// Unbinds handlers from a previously bound timeline first, then binds the new one. With a
		/// null timeline, no timeline events stop or restart the label.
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
				// Covers a timeline suspended before binding, since its Suspended event has
				// already fired.
				if ( this.timeLine.IsSuspended ) {
					this.SuspendedAnimation();
				}
			}
			yield break;
		}

		/// <summary>
		/// Detaches from the bound timeline so its events no longer call into this destroyed
		/// component.
		/// </summary>
		void OnDestroy() {
			if ( this.timeLine != null ) {
				timeLine.Suspended -= this.SuspendedAnimation;
				timeLine.Resumed -= this.ResumedAnimation;
			}
		}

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
			this.UpdateDetailLabel();
		}

		void UserCharacterSet( IUserCharacter userCharacter ) {
			this.UpdateDetailLabel();
		}

		#endregion

		#region Private Methods

		void UpdateDetailLabel() {
			// Detaches the list and calls UpdateContent so the label drops its shown text, then
			// resets the animation and empties the list. No timing sync happens in this branch.
			if ( this.listCharacterController.UserCharacter == null ) {
				this.switchingLabel.Texts = null;
				this.switchingLabel.UpdateContent();
				this.switchingLabel.ResetAnimation();
				this.switchingDetailText.Clear();
				return;
			}
			this.switchingDetailText.Clear();
			// The level line is always the first entry, so the label cycles between, say, "Lv.5"
			// and the stat. Rarity and unlisted targets leave only this entry.
			switchingDetailText.Add( new SwitchingText() {
						Text = string.Format( "Lv.{0}", this.listCharacterController.UserCharacter.CharacterLevel.ToString() ),
						Color = Color.white
			} );
			switch ( this.DetailLabelTarget ) {
				case UserCharacterModel.Properties.Rarity:				
					break;
				case UserCharacterModel.Properties.Life:
					switchingDetailText.Add( new SwitchingText() {
						Text = string.Format( "{0}", this.listCharacterController.UserCharacter.Life ),
						Color = Color.white
					} );
					
					break;
				case UserCharacterModel.Properties.Defence:
					
					switchingDetailText.Add( new SwitchingText() {
						Text = string.Format( "{0}", this.listCharacterController.UserCharacter.Defense ),
						Color = Color.white
					} );
					
					break;
				case UserCharacterModel.Properties.Cost:
					switchingDetailText.Add( new SwitchingText() {
						Text = string.Format( "{0}", this.listCharacterController.UserCharacter.Cost ),
						Color = Color.white
					} );
					break;
				case UserCharacterModel.Properties.Attack:
					
					switchingDetailText.Add( new SwitchingText() {
						Text = string.Format( "{0}", this.listCharacterController.UserCharacter.Attack ),
						Color = Color.white
					} );
					
					break;
				case UserCharacterModel.Properties.Wisdom:
					
					switchingDetailText.Add( new SwitchingText() {
						Text = string.Format( "{0}", this.listCharacterController.UserCharacter.Wisdom ),
						Color = Color.white
					} );
					
					break;
				case UserCharacterModel.Properties.BelongingTo:
					
					switchingDetailText.Add( new SwitchingText() {
						Text = string.Format( "{0}", this.listCharacterController.UserCharacter.ClanName ),
						Color = Color.white
					} );
					break;
				
				// Only Luck gets a localized prefix: the "luck" text, a space, then the value.
				case UserCharacterModel.Properties.Luck:
					
					switchingDetailText.Add( new SwitchingText() {
						Text = Text.Get("luck") + " " + this.listCharacterController.UserCharacter.Luck.ToString(),
						Color = Color.white
					} );
					break;
				default:
					break;
			}
			
			// Reassigned after refilling, then the animation restarts from the level entry and
			// timing syncs at frame end.
			this.switchingLabel.Texts = this.switchingDetailText;
			this.switchingLabel.ResetAnimation();
			this.SyncDetailLabelTiming();
		}

		/// <summary>
		/// SyncDetailLabelTiming checked detailLabelTimer for null before starting this.
		/// </summary>
		IEnumerator GetDetailLabelSynchronizer() {
			yield return new WaitForEndOfFrame();
			this.SetDetailLabelTiming( this.detailLabelTimer() );
		}

		void SuspendedAnimation() {
			this.switchingLabel.Stopped = true;
		}

		/// <summary>
		/// Restarts the label and resyncs so it resumes in step with the timer.
		/// </summary>
		void ResumedAnimation() {
			this.switchingLabel.Stopped = false;
			this.SyncDetailLabelTiming();
		}
		

		#endregion
	}
}
