/*
 * Sets up a skip button whose click sets IsBattleSkip on the scene's shared BattleGameInfo. The
 * button stays hidden until Open shows it and plays its tween.
 */
using Landetix.Model;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class PvpBattleSkipButton : GameBehaviour
	{
		[SerializeField] private UIButton skipButton = null;
		[SerializeField] private UIPlayTween playTween = null;

		public void Initialize()
		{
			if(skipButton != null){
				skipButton.onClick.Add(new EventDelegate(()=>{
					BattleSceneSingletonBase<BattleGameInfo>.Instance.IsBattleSkip = true;
				}));
			}

			this.gameObject.SetActive(false);
		}

		public void Open()
		{
			this.gameObject.SetActive(true);
			playTween.Play(true);
		}
	}
}
