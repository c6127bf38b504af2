/*
 * Dialog listing up to five character detail panels, which are found as children named
 * "CharacterDetail1" to "CharacterDetail5". Initialize maps each found panel by slot number and
 * makes it transparent. Show runs PlayShow, which fills each panel from the character with the
 * matching SlotID and plays the dialog and panel show animations. It finishes only when both the
 * dialog callback and every panel clip are done. Close starts the hide coroutine alongside the
 * base close.
 */
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.RankMatch.UnitStatus.UnitDetail;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch.UnitStatus
{
	public class UnitStatusController : GameDialogBase
	{
		/// <summary>
		/// Slots are numbered 1 to maxSlotID inclusive.
		/// </summary>
		static byte maxSlotID = 5;

		/// <summary>
		/// Holds only slots whose child exists and carries a CharacterDetailController, so a slot
		/// may be absent.
		/// </summary>
		Dictionary<byte, CharacterDetailController> characterDetailControllerByBySlotID;

		[SerializeField] GameObject contentRoot;
		public BasicDialogAnimationController BasicDialogAnimationController
		{
			get { return basicDialogAnimationController; }
		}
		[SerializeField] BasicDialogAnimationController basicDialogAnimationController;

		protected override void Awake()
		{
			base.Awake();

			// The dialog starts transparent when it has an AnimatedAlpha.
			var animatedAlpha = GetComponent<AnimatedAlpha>();
			if( animatedAlpha != null )
			{
				animatedAlpha.alpha = 0f;
			}
		}

		public void Initialize()
		{
			characterDetailControllerByBySlotID = new Dictionary<byte, CharacterDetailController>();

			var contentRootTransform = contentRoot.transform;
			for( byte i = 1; i <= maxSlotID; ++ i )
			{
				var characterDetailTransform = contentRootTransform.FindChild( "CharacterDetail" + i.ToString() );
				if( characterDetailTransform == null )
				{
					continue;
				}
				var characterDetailController = characterDetailTransform.GetComponent<CharacterDetailController>();
				if( characterDetailController == null )
				{
					continue;
				}
				characterDetailController.Initialize();
				characterDetailControllerByBySlotID.Add( i, characterDetailController );
				// Each panel is transparent until PlayShow makes it visible, and a found panel
				// must also carry an AnimatedAlpha.
				characterDetailController.GetComponent<AnimatedAlpha>().alpha = 0f;
			}

			BasicDialogAnimationController.TitleOrnamentShowAnimationName = "DialogSmallTitleOrnament@Show";
			BasicDialogAnimationController.TitleOrnamentHideAnimationName = "DialogSmallTitleOrnament@Hide";
		}

		public override void Back()
		{
			OnClickClose();
		}

		public void OnClickClose()
		{
			Close();
		}
		public override void Close()
		{
			StartCoroutine( PlayHide() );
			// PlayHide only starts here, so base.Close runs before the hide animation has
			// finished.
			base.Close();
		}

		public void Show( List<ICharacter> characterList, uint side )
		{
			StartCoroutine( PlayShow( characterList, side ) );
		}

		IEnumerator PlayShow( List<ICharacter> characterList, uint side )
		{
			// The panels are filled after a one-frame wait.
			yield return null;

			var characterBySlotID = new Dictionary<byte, ICharacter>();
			var characterDetailAnimations = new List<Animation>();

			characterList.ForEach( ( character ) =>
			{
				// Dictionary.Add throws when two characters share a SlotID.
				characterBySlotID.Add( character.SlotID, character );
			} );
			for( byte i = 1; i <= maxSlotID; ++ i )
			{
				if( !characterDetailControllerByBySlotID.ContainsKey( i ) )
				{
					continue;
				}

				var characterDetailController = characterDetailControllerByBySlotID[i];
				characterDetailController.GetComponent<AnimatedAlpha>().alpha = 1f;

				// Slots with no character get Setup(null, 0), which deactivates that panel, and no
				// show clip is queued for them.
				if( characterBySlotID.ContainsKey( i ) )
				{
					characterDetailController.Setup( characterBySlotID[i], side );
					characterDetailAnimations.Add( characterDetailController.GetComponent<Animation>() );
				}
				else
				{
					characterDetailController.Setup( null, 0 );
				}
			}

			// Counts the one pending dialog callback, and the wait loop below waits until it
			// reaches zero.
			int waitCount = 1;
			BasicDialogAnimationController.ShowWithoutContent( ()=>
			{
				waitCount--;
			} );

			var characterDetailAnimName = "CharacterDetail@Show";
			characterDetailAnimations.ForEach( ( animation ) =>
			{
				animation.Play( characterDetailAnimName );
			} );

			// Each frame, the loop exits once the dialog callback has fired and no enabled
			// Animation is still playing "CharacterDetail@Show". A disabled Animation counts as
			// finished.
			var isCompleted = false;
			while( !isCompleted )
			{
				isCompleted = true;
				if( waitCount > 0 )
				{
					isCompleted = false;
				}
				else
				{
					var playingCount = 0;
					characterDetailAnimations.ForEach( ( animation ) =>
					{
						if( animation.enabled && animation.IsPlaying( characterDetailAnimName ) )
						{
							playingCount++;
						}
					} );
					if( playingCount > 0 )
					{
						isCompleted = false;
					}
				}

				if( isCompleted )
				{
					break;
				}

				yield return null;
			}
		}

		IEnumerator PlayHide()
		{
			// Finishes once the dialog's Hide callback has fired.
			int waitCount = 1;
			BasicDialogAnimationController.Hide( ()=> { waitCount--; } );
			while( waitCount > 0 )
			{
				yield return null;
			}
		}
	}
}
