/*
 * Fills the retire-confirmation panel. Initialize formats the guide text with the surrender rate.
 * UpdateScoreBoard shows the current score and the high-score badge. It also applies the font and
 * background that the score board setting picks for that score.
 */
using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Model.Score;
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	public class RetireChainConfirmationController : GameBehaviour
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
		private UILabel guideLabel;
		[SerializeField, Multiline]
		private string guideFormat;
		[SerializeField]
		private Vector3 lootWidgetOffset;
		public Vector3 LootWidgetOffset {
			get {
				return lootWidgetOffset;
			}
		}
		
		private IWarFieldScore score;
		
		public void Initialize(IWarFieldScore warFieldScore)
		{
			score = warFieldScore;
			
			// The rate is truncated to an int, its digits converted by
			// ConvertNarrowNumberToWideNumber, then formatted into guideFormat.
			guideLabel.text = string.Format(guideFormat, ((int)PointResultConst.SurrenderRate).ToString().ConvertNarrowNumberToWideNumber());
		}
		
		public void UpdateScoreBoard()
		{
			// A missing score shows as 0.
			var scoreValue = score == null ? 0 : (int)score.Score;
			scoreNumber.SetNumber(scoreValue, true, true, null);
			
			// The badge needs a previous non-zero high score, so a player's first score never
			// shows it.
			var isHighScore = score != null && score.Score > score.HighScore && score.HighScore != 0;
			highScoreBadge.enabled = isHighScore;
			
			var scoreLabel = scoreNumber.CountLabel;
			var scoreThreshold = scoreBoardSetting.GetThresholdSetting(scoreValue);
			// Without a matching threshold, the font and background keep their earlier values.
			if(scoreThreshold != null)
			{
				scoreLabel.bitmapFont = scoreThreshold.NumberFont;
				scoreBGLeft.spriteName = scoreThreshold.BackgroundSpriteName;
				scoreBGRight.spriteName = scoreThreshold.BackgroundSpriteName;
			}
		}
	}
}
