/*
 * Controls one battle-power recovery button: Show and Hide enable or disable it and play the in or
 * out animation, and UpdateDisplay writes the countdown. Initialize must come first, since it
 * fetches the Animation that both of them use.
 */
using Landetix.Model;
using Landetix.Model.RankMatch;
using UnityEngine;
using Landetix.Library;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcRecoverBattlePowerButtonController : GameBehaviour
	{
		private const string TimeFormat = "{0}:{1}";
		
		[SerializeField]
		private UILabel timeToRecoverLabel = null;
		
		[SerializeField]
		private UIButton recoverBattlePowerButton = null;
		
		private float initialAlpha;
		
		private Animation anim = null;
		
		
		public bool IsBattlePowerTickEnabled { get; set; }
		
		public bool IsVisible { get; private set; }
		
		
		public void Initialize()
		{
			anim = GetComponent<Animation>();
			
			IsBattlePowerTickEnabled = false;
		}
		
		/// <summary>
		/// Leaves the button hidden and disabled but re-enables ticks, so the next tick can show
		/// it.
		/// </summary>
		public void Setup()
		{
			ResetAnimation();
			IsVisible = false;
			recoverBattlePowerButton.isEnabled = false;
			IsBattlePowerTickEnabled = true;
		}
		
		
		public void Show()
		{
			// Returns early when the button is already visible, so repeated ticks don't restart
			// the in animation.
			if (IsVisible) {
				return;
			}
			IsVisible = true;
			
			recoverBattlePowerButton.isEnabled = true;
			
			ResetAnimation();
			
			anim.Stop();
			anim.Play("TorchUIRecoverIn");
		}
		
		public void Hide()
		{
			if (!IsVisible) {
				return;
			}
			IsVisible = false;
			
			recoverBattlePowerButton.isEnabled = false;
			anim.Stop();
			anim.Play("TorchUIRecoverOut");
		}
		
		private void ResetAnimation()
		{
			anim.SampleBegin("TorchUIRecoverIn");
		}
		
		
		public void UpdateDisplay(int remainingTimeInSec)
		{
			// Negative times are ignored; otherwise 125 s shows 02:05, and minutes cap at 99, so
			// 7000 s shows 99:40.
			if (remainingTimeInSec < 0) {return;}
			
			int minutes = remainingTimeInSec / 60;
			int seconds = remainingTimeInSec % 60;
			
			minutes = Mathf.Clamp(minutes, 0, 99);
			seconds = Mathf.Clamp(seconds, 0, 59);
			
			timeToRecoverLabel.text = string.Format(TimeFormat, minutes.ToString("D2"), seconds.ToString("D2"));
		}
	}
}
