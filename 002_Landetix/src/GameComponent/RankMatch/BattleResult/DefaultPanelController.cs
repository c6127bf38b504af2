/*
 * Drives the standard victory result panel: a score section whose total counts up bonus by bonus,
 * and a next-opponent section showing the following spot, its point value and the opponent's lead
 * character icon. Initialize fills the labels and icon from the model and takes the replay button
 * owned by BattleResultWinController; StartAnimation then plays the reveal during the win intro.
 * OpenAnimation and CloseAnimation fade the whole panel when the win controller switches to or
 * from the ask-to-acquire panel. The back key here takes the same route as declining the next
 * challenge.
 */
using UnityEngine;

namespace Landetix.GameComponent.RankMatch.BattleResult
{
	using System.Collections;
	using Landetix.GameComponent.UI;
	using Landetix.GameComponent.Common.Sound;
	using Landetix.GameComponent.Common.UI;
	using Landetix.Library.Resource;
	using TeldaRel.Scene;
	
	public class DefaultPanelController : GameBehaviour, IBackKeyAcceptable
	{
		/// <summary>
		/// Dictionary key of the next opponent's character shown as the icon.
		/// </summary>
		private const byte AvatarUnitNo = 1;

		[SerializeField] private GameObject ScorePanelObject;
		[SerializeField] private GameObject NextPanelObject;

		[SerializeField] private UILabel nextCharacterSpotLabel;
		[SerializeField] private UILabel nextCharacterPoint;
		[SerializeField] private UILabel nextCharacterUserName;
		[SerializeField] private PointLetterController totalScorePointLetterController;
		[SerializeField] private BonusListController bonusListController;
		[SerializeField] private GameObject iconParentGO;

		[SerializeField] private BattleResultWinController battleResultWinController;
		private RmcResultReplayButtonController replayButtonController;

		/// <summary>
		/// Pause in seconds after each bonus is counted into the total.
		/// </summary>
		[SerializeField] private float diffCountTime = 0.33333334f;
		
		/// <summary>
		/// Both sections start invisible so nothing shows before StartAnimation fades them in.
		/// </summary>
		void Awake()
		{
			this.ScorePanelObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;
			this.NextPanelObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;
		}

		public void Initialize(BattleResultWinModel winModel, IResourceCache resourceCache, RmcResultReplayButtonController replayButtonController)
		{
			this.replayButtonController = replayButtonController;

			this.totalScorePointLetterController.Initialize(winModel.CurrentPoint);
			this.bonusListController.Initialize(winModel);

			// The next-opponent labels are filled only for a default victory.
			if (!winModel.IsGeneral)
			{
				this.nextCharacterSpotLabel.text = winModel.NextOpponentSpotName;
				this.nextCharacterPoint.text = winModel.NextOpponentPoint.ToString();
				// Rival points show in plain green; other points show in white with the label's
				// gradient.
				if (winModel.NextOpponentIsRival)
				{
					this.nextCharacterPoint.color = Color.green;
					this.nextCharacterPoint.applyGradient = false;
				}
				else
				{
					this.nextCharacterPoint.color = Color.white;
					this.nextCharacterPoint.applyGradient = true;
				}
			}

			// When the next opponent or its character 1 is missing, the name and icon are left
			// unset, while the labels above are already filled.
			if (winModel == null || winModel.NextOpponentModel == null || winModel.NextOpponentModel.Characters == null ||
				!winModel.NextOpponentModel.Characters.ContainsKey(AvatarUnitNo) ||
				winModel.NextOpponentModel.Characters[AvatarUnitNo] == null)
			{
				return;
			}

			this.nextCharacterUserName.text = winModel.NextOpponentModel.Name;
			uint maxHp = winModel.NextOpponentModel.TotalMaxLife;

			Landetix.Model.RankMatch.IRmcCharacterModel characterModel = winModel.NextOpponentModel.Characters[AvatarUnitNo];
			GameObject iconThumbnailPrefab = Resources.Load<GameObject>("Prefabs/RankMatch/UI/EnemyUnitsThumbnail");
			// The icon is created under iconParentGO from a Resources prefab; its collider is
			// disabled below so the icon ignores taps.
			GameObject iconGO = NGUITools.AddChild(this.iconParentGO, iconThumbnailPrefab);
			RmcPrepareOpponentIconController iconCnt = iconGO.GetComponent<RmcPrepareOpponentIconController>();
			iconCnt.Initialize(resourceCache);
			iconCnt.Setup(
				characterModel,
				(int)maxHp);

			iconCnt.GetComponent<Collider>().enabled = false;
		}

		/// <summary>
		/// Same as pressing "No" on the next challenge: switches to the ask-to-acquire panel.
		/// </summary>
		public void Back()
		{
			this.battleResultWinController.OnClickNextChallengeNo();
		}

		public IEnumerator StartAnimation()
		{
			// Resets both sections to invisible so a rerun starts hidden.
			this.ScorePanelObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;
			this.NextPanelObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;

			Animation animScorePanel = this.ScorePanelObject.GetComponent<Animation>();
			animScorePanel.Play("Fadein");
			while (animScorePanel.isPlaying) yield return 0;
			
			int nTotalCount = this.totalScorePointLetterController.Number;

			int nBonusCount = this.bonusListController.BonusCount;
			// Each bonus is added to a running total and the letter animates up to it, e.g. a
			// total of 1000 with bonuses 200 and 300 counts to 1200, then to 1500. Each row fades
			// in with a drum sound as its count begins, without being awaited.
			for (int i = 0; i < nBonusCount; i++)
			{
				int ToCount = nTotalCount + this.bonusListController.GetBonusPoint(i);

				
				StartCoroutine( this.bonusListController.StartAnimation(i) );
				TeldaRel.Singleton<DeALAudio>.Instance.Play("Common3DSE","Drum1");
				
				yield return StartCoroutine( this.totalScorePointLetterController.AnimateExchange(ToCount) );
				
				nTotalCount = ToCount;

				yield return new WaitForSeconds(this.diffCountTime);
			}

			
			Animation animNextPanel = this.NextPanelObject.GetComponent<Animation>();
			animNextPanel.Play("Fadein");
			// The replay button starts showing about 1/6 s into the next-panel fade; the coroutine
			// ends only after both the button's callback and the fade have finished.
			yield return new WaitForSeconds(0.16666667f);
			
			// Replay Show
			bool hasShownReplayButton = false;
			this.replayButtonController.Show(()=>
			{
				hasShownReplayButton = true;
			});

			while (!hasShownReplayButton) yield return 0;

			while (animNextPanel.isPlaying) yield return 0;
			
			yield return 0;
		}

		public IEnumerator OpenAnimation()
		{
			// Fades this panel's own root, unlike StartAnimation, which fades its two sections.
			Animation anim = this.GetComponent<Animation>();
			anim.Play("Fadein");
			while (anim.isPlaying) yield return 0;
			yield return 0;
		}
		
		public IEnumerator CloseAnimation()
		{
			Animation anim = this.GetComponent<Animation>();
			anim.Play("Fadeout");
			while (anim.isPlaying) yield return 0;
			yield return 0;
		}

	}
}
