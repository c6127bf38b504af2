/*
 * Provides a skip control for a cut scene. A skip fades the cut scene object to transparent over
 * about 0.13 seconds and then forces playback to finish. The back key does the same. canSkip
 * allows one skip per playback until Reset is called.
 */
using Landetix.GameComponent.CutScene.Controller;
using TeldaRel.Scene;

namespace Landetix.GameComponent.AdventCalendar.CutScene
{
	public class SkipCutSceneButtonController : GameBehaviour , IBackKeyAcceptable
	{
		private CutSceneController cutSceneController;
		private bool canSkip;

		private bool _acceptBackKey;
		public bool AcceptBackKey 
		{
			get 
			{
				return _acceptBackKey;
			}
			set 
			{
				// Registers or unregisters only when the value changes, so setting the same value
				// twice never pushes the element twice.
				if (_acceptBackKey && !value)
				{
					HistoryManager.RemoveBackableElem(this);
				}
				else if(!_acceptBackKey && value)
				{
					HistoryManager.PushBackableElem(this);
				}
				_acceptBackKey = value;
			}
		}


		public void Initialize(CutSceneController cutSceneController)
		{
			this.cutSceneController = cutSceneController;
		}

		public void Reset()
		{
			canSkip = true;
		}

		public void Skip()
		{
			// canSkip is cleared at once, so a repeated tap during the fade starts no second
			// tween.
			if(canSkip)
			{
				canSkip = false;
				TweenAlpha tweenAlpha = TweenAlpha.Begin(cutSceneController.gameObject,0.13333333333f,0.0f);
				tweenAlpha.SetOnFinished(()=>{
					// FinishPlay runs only after the fade, so the cut scene ends already
					// invisible.
					cutSceneController.FinishPlay(null);
				});
			}
		}

		public void Back()
		{
			Skip();
		}
	}
}
