/*
 * Shows a grade-change badge by picking a sprite from an integer change: -1 is demotion, 0 is
 * stay, and 1 to 3 are promotion levels. Setup and ChangeImmediately swap the sprite at full
 * alpha. Change fades the badge out over 0.3 s, swaps the sprite when the fade ends, and fades it
 * back in.
 */
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcUpDownIndicatorController : GameBehaviour
	{
		[SerializeField] UISprite badgeSprite;
		/// <summary>
		/// Updated only inside ChangeSprite, so during a Change fade it still holds the old value.
		/// </summary>
		int currentGradeChange;

		public void Setup( int gradeChange )
		{
			ChangeImmediately( gradeChange );
		}

		public void Show()
		{
			TweenAlpha.Begin( badgeSprite.gameObject, 0.3f, 1f );
		}

		public void Hide()
		{
			TweenAlpha.Begin( badgeSprite.gameObject, 0.3f, 0f );
		}

		public void Change( int gradeChange )
		{
			// An equal value does nothing. Because the stored value changes only when the fade-out
			// finishes, calling again with the same new value during the fade starts another fade.
			if( gradeChange != currentGradeChange )
			{
				TweenAlpha tweenFadeOut = TweenAlpha.Begin( badgeSprite.gameObject, 0.3f, 0f );
				tweenFadeOut.AddOnFinished( () =>
				{
					ChangeSprite( gradeChange );

					Show();
				} );
			}
		}

		public void ChangeImmediately( int gradeChange )
		{
			ChangeSprite( gradeChange );
			badgeSprite.alpha = 1f;
		}

		void ChangeSprite( int gradeChange )
		{
			currentGradeChange = gradeChange;
			string newSpriteName = string.Empty;
			// Any other value logs an error and leaves the sprite name set to string.Empty.
			switch( currentGradeChange )
			{
				case -1:
					newSpriteName = "BadgeDemotion";
					break;
				case 0:
					newSpriteName = "BadgeStay";
					break;
				case 1:
					newSpriteName = "BadgePromotion1";
					break;
				case 2:
					newSpriteName = "BadgePromotion2";
					break;
				case 3:
					newSpriteName = "BadgePromotion3";
					break;
				default:
					Debug.LogError( string.Format( "Invalid GradeChange:{0}!", gradeChange ) );
					break;
			}
			badgeSprite.spriteName = newSpriteName;
		}
	}
}
