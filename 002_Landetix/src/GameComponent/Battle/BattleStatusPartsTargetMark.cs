/*
 * Shows the target marker only while both the show flag and the enable flag are true. Show, Hide
 * and SetEnable act only when their flag actually changes, then reapply visibility. Each show
 * reactivates the object and replays the tween from the start.
 */
using Landetix.Model.Battle;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class BattleStatusPartsTargetMark : GameBehaviour
	{
		[SerializeField] UIPlayTween playTweener = null;

		bool isShow   = true;
		bool isEnable = true;

		private void ShowInternal()
		{
			this.gameObject.SetActive(true);
			playTweener.Play(true);
		}
		private void HideInternal()
		{
			this.gameObject.SetActive(false);
		}

		private void UpdateDisplay()
		{
			if(isEnable && isShow){
				ShowInternal();
			}else{
				HideInternal();
			}
		}

		public void Initialize()
		{
			// Both flags are set true first so that SetEnable(false) and Hide() each see a change
			// and really deactivate the object. It ends up disabled and hidden.
			isShow = true;
			isEnable = true;
			playTweener.resetOnPlay = true;
			SetEnable(false);
			Hide();
		}

		public void Show()
		{
			if(isShow == false){
				isShow = true;
				UpdateDisplay();
			}
		}

		public void Hide()
		{
			if(isShow == true){
				isShow = false;
				UpdateDisplay();
			}
		}

		public void SetEnable(bool isEnable)
		{
			if(this.isEnable != isEnable){
				this.isEnable = isEnable;
				UpdateDisplay();
			}
		}
	}
}
