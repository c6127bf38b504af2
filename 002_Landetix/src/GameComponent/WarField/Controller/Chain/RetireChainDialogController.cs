/*
 * Full-screen modal for retiring a chain. Initialize stores the score and end state, wires the OK
 * button and makes the dialog transparent. Show stores the OK and content callbacks, then calls
 * the inherited Show. PlayShow fills the score board and enables at most one guide label before
 * the open animation. OK or Back hides the dialog and passes the stored OK callback to Hide.
 */
using System.Collections;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Model.Score;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	public class RetireChainDialogController : FullScreenModalController
	{
		[SerializeField]
		private UINumber scoreNumber;
		[SerializeField]
		private UISprite scoreBGLeft;
		[SerializeField]
		private UISprite scoreBGRight;
		[SerializeField]
		private StaticScoreBoardSettingSO scoreBoardSetting;
		[SerializeField]
		private UISprite highScoreBadge;
		[SerializeField]
		private UILabel defeatAllGuideLabel;
		[SerializeField]
		private UILabel roundLimitGuideLabel;
		[SerializeField]
		private UILabel expiredGuideLabel;
		[SerializeField]
		private ButtonController okButtonController;
		
		private System.Action onClickOk;
		private System.Action onShowContent;
		private IWarFieldScore score;
		private uint winCondition;
		private bool isExpired;
		
		public void Initialize(IWarFieldScore score, uint winCondition, bool isExpired)
		{
			Init();
			
			this.score = score;
			this.winCondition = winCondition;
			this.isExpired = isExpired;
			
			okButtonController.Initialize(true);
			okButtonController.Click += OnClickOk;
			
			var widget = GetComponent<UIWidget>();
			// Starts fully transparent until the show animation runs.
			widget.alpha = 0f;
			widget.MarkAsChanged();
		}
		
		public override void Back()
		{
			OnClickOk();
		}
		
		private void OnClickOk()
		{
			// Clicks while input is locked are dropped, and the callback stays stored.
			if(UIRootController.IsInputLocked)
			{
				return;
			}
			
			// Takes the callback and clears it, so a second click before the hide ends passes null
			// instead of running it twice.
			var onClickOk = this.onClickOk;
			this.onClickOk = null;
			Hide(onClickOk);
		}
		
		public void Show(System.Action onClickOk, System.Action onShowContent, System.Action callback)
		{
			this.onClickOk = onClickOk;
			this.onShowContent = onShowContent;
			
			Show(callback);
		}
		// MEMO: OpenWindow
		protected override IEnumerator PlayShow()
		{
			// Same score board rules as the confirmation panel: a missing score shows 0, and the
			// badge needs a non-zero previous high score.
			var score = this.score == null ? 0 : (int)this.score.Score;
			scoreNumber.SetNumber(score, true, true, null);
			
			var isHighScore = this.score != null && this.score.Score > this.score.HighScore && this.score.HighScore != 0;
			highScoreBadge.enabled = isHighScore;
			
			var scoreLabel = scoreNumber.CountLabel;
			var scoreThreshold = scoreBoardSetting.GetThresholdSetting(score);
			if(scoreThreshold != null)
			{
				scoreLabel.bitmapFont = scoreThreshold.NumberFont;
				scoreBGLeft.spriteName = scoreThreshold.BackgroundSpriteName;
				scoreBGRight.spriteName = scoreThreshold.BackgroundSpriteName;
			}
			
			// All guide labels are hidden first. Expiry takes priority, then winCondition 2 or 3
			// each enable their own label; any other value leaves none shown.
			defeatAllGuideLabel.gameObject.SetActive(false);
			roundLimitGuideLabel.gameObject.SetActive(false);
			expiredGuideLabel.gameObject.SetActive(false);
			if(isExpired)
			{
				expiredGuideLabel.gameObject.SetActive(true);
			}
			else if(winCondition == 2)
			{
				defeatAllGuideLabel.gameObject.SetActive(true);
			}
			else if(winCondition == 3)
			{
				roundLimitGuideLabel.gameObject.SetActive(true);
			}
			
			// Runs after the content is filled and before the open animation. It is then cleared,
			// so it runs again only if Show supplies it anew.
			if(onShowContent != null)
			{
				onShowContent();
				onShowContent = null;
			}
			
			var waitCount = 1;
			// The completion callback lowers waitCount, so the routine ends when the animation
			// finishes.
			BasicDialogAnimationController.Show(DialogTransitionMode.Normal, () => waitCount--);
			
			while(waitCount > 0)
			{
				yield return null;
			}
		}
		
		// MEMO: CloseWindow
		protected override IEnumerator PlayHide()
		{
			// Waits for the close animation the same way.
			var waitCount = 1;
			BasicDialogAnimationController.Hide(DialogTransitionMode.Normal, () => waitCount--);
			
			while(waitCount > 0)
			{
				yield return null;
			}
		}
	}
}
