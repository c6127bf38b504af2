/*
 * Shows and toggles a character's protection lock on the character detail screen. Initialize reads
 * IsProtected from the user character to set the starting state and the lock button sprite, and
 * sets the banner's alpha to 0. Each OnClick then flips the state, swaps the sprites, replays the
 * banner fade, writes the new flag back to the model and marks cached data dirty. Initialize must
 * run before OnClick, because OnClick writes to the model stored by Initialize.
 */
using UnityEngine;
using Landetix.Model.Character;
using Landetix.GameComponent.Common;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.CharacterDetail
{
	public class CharacterProtectionController : GameBehaviour
	{
		public enum State
		{
			Locked,
			Unlocked,
		}
		
		const string TouchGuardKey = "CharacterDetail.CharacterLockController.OnClick";
		
		[SerializeField] private UISprite lockSprite;
		[SerializeField] private UISprite bunnerSprite;

		private IUserCharacter characterModel;
		/// <summary>
		/// After Initialize this mirrors characterModel.IsProtected. OnClick branches on this
		/// field, not on the model.
		/// </summary>
		private State state = State.Unlocked;

		public void Initialize(IUserCharacter characterModel)
		{
			this.characterModel = characterModel;

			// state.Init
			if (this.characterModel.IsProtected == true)
			{
				state = State.Locked;
				lockSprite.GetComponent<UIButton>().normalSprite = "key_locked";
			}
			else
			{
				state = State.Unlocked;
				lockSprite.GetComponent<UIButton>().normalSprite = "key_cancel";
			}

			// alpha.Init
			bunnerSprite.GetComponent<AnimatedAlpha>().alpha = 0;
		}

		public void OnClick()
		{
			// tap guard
			TouchGuardManager.Guard(TouchGuardKey);

			// The model flag is written after the visuals change, so the model and the screen end
			// up in the same state.
			if (state == State.Locked)
			{
				Unlock();
				characterModel.IsProtected = false;
			}
			else
			{
				Lock();
				characterModel.IsProtected = true;
			}
			
			// 鍵ON/OFF設定Character詳細⇔アタッチメント装着などの相手にスキル・ステータスの合成かどうかの判定をしているので、
			// 画面表示に依存しないダーティーフラグを立ててもらう。		
			HeapManager.UpdateDirtyDao(false, null, true);
			
			// unLock tup guard
			TouchGuardManager.Unguard(TouchGuardKey);
		}

		private void Lock()
		{
            Animation anim = bunnerSprite.GetComponent<Animation>();
			// Stopping first lets a second tap during a fade restart Fadein with the new banner
			// sprite.
			anim.Stop();

            lockSprite.GetComponent<UIButton>().normalSprite = "key_locked";
            bunnerSprite.spriteName = "protection_btn";
			// Resizes the banner to the native size of the sprite just set.
			bunnerSprite.MakePixelPerfect();
            anim.Play("Fadein");

			state = State.Locked;
		}

		private void Unlock()
		{
            Animation anim = bunnerSprite.GetComponent<Animation>();
			anim.Stop();
		
            lockSprite.GetComponent<UIButton>().normalSprite = "key_cancel";
            bunnerSprite.spriteName = "protection_non";
			bunnerSprite.MakePixelPerfect();
            anim.Play("Fadein");

			state = State.Unlocked;
		}

		public State GetState()
		{
			return state;
		}
	}
}
