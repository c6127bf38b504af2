/*
 * Coordinates two selection tags plus a shared Animation that moves them in, out and into the
 * prepare position. Initialize must run first: it initializes both tags, caches the GameObject and
 * hides it. Setup then clears the tap callbacks and resets the clips. Show and Hide toggle
 * visibility around the "ChooseUnitBtnIn" and "ChooseUnitBtnOut" clips. Methods that take a unitID
 * send 1 to the first tag and 2 to the second, and throw ArgumentException for any other value.
 */
using Landetix.Library;
using System;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcUnitSelectionTagsController : RmcResourceUIBase
	{
		[SerializeField]
		RmcUnitSelectionTagController	firstTagCtrl		= null;
		[SerializeField]
		RmcUnitSelectionTagController	secondTagCtrl		= null;
		[SerializeField]
		Animation						anim				= null;
		/// <summary>
		/// Cached in Initialize, which is why Setup, Show and Hide must not run before it.
		/// </summary>
		GameObject						cachedGO;

		public Action OnTapFirstTag { get; set; }
		public Action OnTapSecondTag { get; set; }

		public void Initialize ()
		{
			InitializeAnchors();
			firstTagCtrl.Initialize();
			secondTagCtrl.Initialize();

			cachedGO = gameObject;
			cachedGO.SetActive( false );
		}

		/// <summary>
		/// The callbacks are cleared, so each caller must assign OnTapFirstTag or OnTapSecondTag
		/// again after every Setup.
		/// </summary>
		public void Setup()
		{
			OnTapFirstTag			= null;
			OnTapSecondTag			= null;
			// The object is made active only while the tags and the clips are reset, then hidden
			// again until Show.
			cachedGO.SetActive( true );

			firstTagCtrl.Setup();
			secondTagCtrl.Setup();

			ResetAnimation();
			cachedGO.SetActive( false );
		}

		public void Show( Action onFinish = null )
		{
			cachedGO.SetActive( true );
			StartCoroutine( anim.PlayWithCallback( "ChooseUnitBtnIn", onFinish ) );
		}

		/// <summary>
		/// A null onFinish becomes an empty action, and the deactivation is appended after it.
		/// Because multicast delegates run in order, the caller's callback runs before the object
		/// is hidden.
		/// </summary>
		public void Hide( Action onFinish = null )
		{
			if( onFinish == null )
			{
				onFinish = () => {};
			}

			onFinish += ()=>{ cachedGO.SetActive( false ); };
			StartCoroutine( anim.PlayWithCallback( "ChooseUnitBtnOut", onFinish ) );
		}

		public void ChangeTagsPosToPrepare( Action onFinish = null )
		{
			StartCoroutine( anim.PlayWithCallback( "ChooseUnitBtnSelect", onFinish ) );
		}

		public void PlaySelectableAnim( byte unitID )
		{
			switch( unitID )
			{
				case 1:
					firstTagCtrl.PlaySelectableAnim();
					return;

				case 2:
					secondTagCtrl.PlaySelectableAnim();
					return;

				default:
					throw new ArgumentException( string.Format( "Unhandled unitid:{0}", unitID ) );
			}
		}

		/// <summary>
		/// Selecting one tag also stops the other tag's clip. For example, unitID 2 plays the
		/// selecting clip on the second tag and stops the first.
		/// </summary>
		public void PlaySelectingAnim( byte unitID )
		{
			switch( unitID )
			{
				case 1:
					firstTagCtrl.PlaySelectingAnim();
					secondTagCtrl.StopSelectionTagAnim();
					return;

				case 2:
					secondTagCtrl.PlaySelectingAnim();
					firstTagCtrl.StopSelectionTagAnim();
					return;

				default:
					throw new ArgumentException( string.Format( "Unhandled unitid:{0}", unitID ) );
			}
		}

		public void StopSelectionTagsAnim()
		{
			firstTagCtrl.StopSelectionTagAnim();
			secondTagCtrl.StopSelectionTagAnim();
		}

		public void EnableSelection( byte unitID )
		{
			switch( unitID )
			{
				case 1:
					firstTagCtrl.EnableSelection();
					return;

				case 2:
					secondTagCtrl.EnableSelection();
					return;

				default:
					throw new ArgumentException( string.Format( "Unhandled unitid:{0}", unitID ) );
			}
		}

		public void DisableSelection( byte unitID )
		{
			switch( unitID )
			{
				case 1:
					firstTagCtrl.DisableSelection();
					return;

				case 2:
					secondTagCtrl.DisableSelection();
					return;

				default:
					throw new ArgumentException( string.Format( "Unhandled unitid:{0}", unitID ) );
			}
		}

		public void PlayTouchOnAnimOnTopView( byte unitID )
		{
			switch ( unitID )
			{
				case 1:
					firstTagCtrl.PlayTouchOnAnimOnTopView();
					return;

				case 2:
					secondTagCtrl.PlayTouchOnAnimOnTopView();
					return;

				default:
					throw new ArgumentException( string.Format( "Unhandled unitid:{0}", unitID ) );
			}
		}

		/// <summary>
		/// Tapping before a handler is assigned, or after Setup has cleared it, does nothing.
		/// </summary>
		public void OnTapFirstTagButton()
		{
			if( OnTapFirstTag == null )
			{
				return;
			}
			OnTapFirstTag();
		}

		public void OnTapSecondTagButton()
		{
			if( OnTapSecondTag == null )
			{
				return;
			}
			OnTapSecondTag();
		}

		/// <summary>
		/// Samples the start of all three clips in turn, with "ChooseUnitBtnIn" last.
		/// </summary>
		void ResetAnimation()
		{
			anim.SampleBegin( "ChooseUnitBtnSelect" );
			anim.SampleBegin( "ChooseUnitBtnOut" );
			anim.SampleBegin( "ChooseUnitBtnIn" );
		}
	}
}
