/*
 * Drives one selection tag and its button. Initialize caches the tag's own Animation and the
 * button's Animation, so it must run before any other method because each of them uses those
 * fields. The Play and Stop methods switch the tag between its "BtnDeckBlink" and
 * "BtnDeckSelecting" clips, and the button's enabled flag decides whether it takes taps.
 */
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcUnitSelectionTagController : GameBehaviour
	{
		[SerializeField]
		UIButton button;

		Animation unitSelectionTagAnim;
		Animation uiButtonAnim;

		public void Initialize ()
		{
			unitSelectionTagAnim = GetComponent<Animation>();
			uiButtonAnim = button.GetComponent<Animation>();
		}

		public void Setup()
		{
			unitSelectionTagAnim.Stop();
		}

		public void PlaySelectableAnim ()
		{
			unitSelectionTagAnim.Stop();
			unitSelectionTagAnim.Play( "BtnDeckBlink" );
		}
		public void StopSelectionTagAnim ()
		{
			unitSelectionTagAnim.SampleBegin( "BtnDeckBlink" );
			unitSelectionTagAnim.Stop();
		}

		public void PlaySelectingAnim ()
		{
			unitSelectionTagAnim.Stop();
			unitSelectionTagAnim.Play( "BtnDeckSelecting" );
		}

		public void EnableSelection ()
		{
			button.isEnabled = true;
		}

		public void DisableSelection ()
		{
			button.isEnabled = false;
		}

		public void PlayTouchOnAnimOnTopView ()
		{
			uiButtonAnim.enabled = true;
			// The button Animation is switched on only while "PressButton" plays and switched off
			// again in the completion callback.
			StartCoroutine( uiButtonAnim.PlayWithCallback( "PressButton", ()=>
			{
				uiButtonAnim.enabled = false;
			} ) );
		}
	}
}
