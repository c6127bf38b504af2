/*
 * Sets up the play-mode banner. In replay battles only the replay widget is turned on, and in
 * other battles both widgets stay off. The banner object stays hidden until Open activates it and
 * plays its tween.
 */
using Landetix.Model;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class PvpBattlePlayMode : GameBehaviour
	{
		[SerializeField] private UIWidget normalMode = null;
		[SerializeField] private UIWidget replayMode = null;
		[SerializeField] private UIPlayTween playTween = null;

		public void Initialize()
		{
			if(BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.IsReplay){
				normalMode.gameObject.SetActive(false);
				replayMode.gameObject.SetActive(true);
			}else{
				normalMode.gameObject.SetActive(false);
				replayMode.gameObject.SetActive(false);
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
