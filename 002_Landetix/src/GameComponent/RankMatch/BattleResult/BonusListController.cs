/*
 * Sets up and animates the bonus rows of the victory score panel. Initialize picks the
 * defeat-bonus text sprite from the spot, loads each row's point value and hides the rows. The
 * caller then walks indexes 0 to BonusCount-1, reading each bonus with GetBonusPoint and fading
 * its row in with StartAnimation. Index 0 is the defeat bonus, 1 the rival bonus and 2 the
 * final-opponent bonus, which is used only when its sprite is assigned.
 */
using UnityEngine;

namespace Landetix.GameComponent.RankMatch.BattleResult
{
	using System.Collections;
	using Landetix.Model.RankMatch;

	public class BonusListController : GameBehaviour
	{
		[SerializeField] private UISprite defeatBonusSprite;
		[SerializeField] private UISprite rivalBonusSprite;
		[SerializeField] private UISprite defeatFinalOpponentBonusSprite;
		[SerializeField] private PointLetterController defeatBonusPointController;
		[SerializeField] private PointLetterController rivalBonusPointController;
		[SerializeField] private PointLetterController defeatFinalOpponentBonusPointController;

		/// <summary>
		/// Two rows unless a final-opponent sprite is assigned; Initialize sets the count again in
		/// either case.
		/// </summary>
		private int countBonus = 2;
		public int BonusCount
		{
			get
			{
				return this.countBonus;
			}
		}

		/// <summary>
		/// Indexed by spot minus one; see GetDefeatBonusSpriteName.
		/// </summary>
		private readonly string[] DefeatBonusSpriteNames = new string[]
		{
			"TextSenpouGekiha", "TextJihouGekiha", "TextChukenGekiha", "TextFukushouGekiha", "TextTaishouGekiha"
		};

		public void Initialize(BattleResultWinModel winModel)
		{			
			this.defeatBonusSprite.spriteName = this.GetDefeatBonusSpriteName((int)winModel.SpotID);
			// A prefab without the final-opponent sprite has no third row, so only two rows get
			// values and are hidden.
			if (this.defeatFinalOpponentBonusSprite == null)
			{
				this.countBonus = 2;
				this.defeatBonusPointController.Initialize(winModel.DefeatBonus);
				this.rivalBonusPointController.Initialize(winModel.RivalBonus);
				// Alpha 0 hides the points until StartAnimaionIter fades them in.
				defeatBonusPointController.GetComponent<AnimatedAlpha>().alpha = 0f;
				rivalBonusPointController.GetComponent<AnimatedAlpha>().alpha = 0f;
			}
			else
			{
				this.countBonus = 3;
				this.defeatBonusPointController.Initialize(winModel.DefeatBonus);
				this.rivalBonusPointController.Initialize(winModel.RivalBonus);
				this.defeatFinalOpponentBonusPointController.Initialize(winModel.DefeatFinalOpponentBonus);
				this.defeatBonusPointController.GetComponent<AnimatedAlpha>().alpha = 0f;
				this.rivalBonusPointController.GetComponent<AnimatedAlpha>().alpha = 0f;
				this.defeatFinalOpponentBonusPointController.GetComponent<AnimatedAlpha>().alpha = 0f;
			}
		}

		/// <summary>
		/// Indexes outside 0–2 add nothing to the running total.
		/// </summary>
		public int GetBonusPoint(int nBonus)
		{
			switch(nBonus)
			{
				case 0:
					return this.defeatBonusPointController.Number;
				case 1:
					return this.rivalBonusPointController.Number;
				case 2:
					return this.defeatFinalOpponentBonusPointController.Number;
				default:
					return 0;
			}
		}
		
		/// <summary>
		/// Returns null for indexes outside 0–2.
		/// </summary>
		public IEnumerator StartAnimation(int nBonus)
		{
			switch(nBonus)
			{
				case 0:
					return this.StartAnimaionIter(this.defeatBonusPointController);
				case 1:
					return this.StartAnimaionIter(this.rivalBonusPointController);
				case 2:
					return this.StartAnimaionIter(this.defeatFinalOpponentBonusPointController);
				default:
					return null;
			}
		}

		private IEnumerator StartAnimaionIter(PointLetterController pointLetterController)
		{
			Animation anim = pointLetterController.GetComponent<Animation>();
			anim.Play("Fadein");
			while (anim.isPlaying) yield return 0;
		}
		
		/// <summary>
		/// The clamp keeps any spot in range: spot 1 gives the first name, spot 0 (index −1) also
		/// gives the first, and spot 9 gives the fifth. A uint SpotID beyond int range turns
		/// negative in the cast and also clamps to the first.
		/// </summary>
		private string GetDefeatBonusSpriteName(int spotID)
		{
			return DefeatBonusSpriteNames[Mathf.Clamp(spotID - 1, 0, DefeatBonusSpriteNames.Length - 1)];
		}
	}
}
