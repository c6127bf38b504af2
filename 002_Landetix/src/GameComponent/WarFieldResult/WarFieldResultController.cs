/*
 * Drives the sequence of screens shown after a won battle. ShowWinnerResult marks the model as
 * won, initializes every screen controller with it, deactivates them all and starts the splash.
 * Each step then activates its screen and fades out the previous screen if that one had contents.
 * It then either starts its own animation, with the next step hooked to its EndAnimation event, or
 * calls the next step directly when it has nothing to show. The order is splash, summary, opened
 * loots, two reward screens, limit break, gems, an optional helper request dialog and a final
 * fadeout, after which the background music stops and pushNextButton is raised.
 */
using UnityEngine;
using TeldaRel;
using Landetix.Model.WarFieldResult;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.WarFieldResult
{
	public class WarFieldResultController : GameBehaviour {

		/// <summary>
		/// Raised by GoToNext without a null check, so it needs a subscriber before the sequence
		/// ends.
		/// </summary>
		public event System.Action pushNextButton;

		[SerializeField]
		private SplashController splashController;
		[SerializeField]
		private SummaryController summaryController;
		[SerializeField]
		private LootsOpenController lootsController;
		[SerializeField]
		private RewardsController rewardsController1;
		[SerializeField]
		private RewardsController rewardsController2;
		[SerializeField]
		private LimitBreakController limitBreakController;
		[SerializeField]
		private GemsController gemsController;
		[SerializeField]
		private FadeoutController fadeoutController;

		private WarFieldResultModel warFieldResultModel;
		/// <summary>
		/// Audio event of the win music, kept so PlayBGM starts it only once and StopBGM can stop
		/// it.
		/// </summary>
		private TeldaRel.DeAL.AudioEvent aeBGM = null;

		private Landetix.GameComponent.Friend.SendRequestToHelperView sendRequestView;

		public void Initialize(WarFieldResultModel warFieldResultModel)
		{
			this.warFieldResultModel = warFieldResultModel;

			// The helper request view is built up front only when a helper is set and is not a
			// friend; otherwise sendRequestView stays null.
			if (WillShowSendRequestToHelperView())
			{
				InitializeSendRequestView();
			}
		}

		private void InitializeSendRequestView()
		{
			Landetix.Model.Friend.FriendCharacterModel model = TeldaRel.Transaction.HeapManager.Get("WarField.HelperFriendCharacterModel") as Landetix.Model.Friend.FriendCharacterModel;
			// Without the heap entry the error is logged and the view stays null, so the sequence
			// later goes straight to the fadeout.
			if (model == null)
			{
				Debug.LogError(string.Format("Found valid HelperOwnerId in WarFieldSessionData, but found no FriendCharacterModel in Heap. ID:{0}", warFieldResultModel.HelperOwnerPlayerID));
				sendRequestView = null;
				return;
			}
			GameObject asset = Resources.Load("Prefabs/Friend/SendRequestToHelperView", typeof(GameObject)) as GameObject;
			// The dialog is added as a sibling of the splash screen, under the same parent.
			GameObject parent = splashController.transform.parent.gameObject;
			GameObject instantiated = NGUITools.AddChild(parent, asset);
			
			sendRequestView = instantiated.GetComponent<Landetix.GameComponent.Friend.SendRequestToHelperView>();
			sendRequestView.Initialize(model);
		}

		public void ShowLoserResult()
		{
		}

		public void ShowWinnerResult()
		{
			warFieldResultModel.Win();
			splashController.Initialize(warFieldResultModel);
			summaryController.Initialize(warFieldResultModel);
			lootsController.Initialize(warFieldResultModel);
			rewardsController1.Initialize(warFieldResultModel, 0);
			rewardsController2.Initialize(warFieldResultModel, 1);
			limitBreakController.Initialize(warFieldResultModel);
			gemsController.Initialize(warFieldResultModel);
			fadeoutController.Initialize(warFieldResultModel);
			
			splashController.gameObject.SetActive(false);
			summaryController.gameObject.SetActive(false);
			lootsController.gameObject.SetActive(false);
			rewardsController1.gameObject.SetActive(false);
			rewardsController2.gameObject.SetActive(false);
			limitBreakController.gameObject.SetActive(false);
			gemsController.gameObject.SetActive(false);
			fadeoutController.gameObject.SetActive(false);

			ShowSplash();
		}

		public void ShowSplash()
		{
			splashController.gameObject.SetActive(true);
			// The splash decides when the music starts through its StartBGM event.
			splashController.StartBGM += this.PlayBGM;
			splashController.EndAnimation += this.ShowSummary;
			splashController.StartAnimation();
		}

		public void ShowSummary()
		{
			summaryController.gameObject.SetActive(true);
			summaryController.EndAnimation += this.ShowOpenLoots;
			summaryController.StartAnimation();
		}

		public void ShowOpenLoots()
		{
			lootsController.gameObject.SetActive(true);
			// The summary fades out as soon as the loot screen is activated, whether or not there
			// are loots to open.
			summaryController.Fadeout();
			if (lootsController.HasContents())
			{
				lootsController.EndAnimation += this.ShowRewards1;
				lootsController.StartAnimation();
			}
			else {
				this.ShowRewards1();
			}

		}

		public void ShowRewards1()
		{
			rewardsController1.gameObject.SetActive(true);
			// The loot screen is faded out only if it had contents, since only then did its
			// animation run.
			if (lootsController.HasContents())
			{
				lootsController.Fadeout();
			}
			if (rewardsController1.HasContents())
			{
				rewardsController1.EndAnimation += this.ShowRewards2;
				rewardsController1.StartAnimation();
			}
			else {
				this.ShowRewards2();
			}
		}

		public void ShowRewards2()
		{
			rewardsController2.gameObject.SetActive(true);
			if (rewardsController1.HasContents())
			{
				rewardsController1.Fadeout();
			}
			if (rewardsController2.HasContents())
			{
				rewardsController2.EndAnimation += this.ShowLimitBreak;
				rewardsController2.StartAnimation();
			}
			else {
				this.ShowLimitBreak();
			}
		}

		public void ShowLimitBreak()
		{
			limitBreakController.gameObject.SetActive(true);
			if (rewardsController2.HasContents())
			{
				rewardsController2.Fadeout();
			}
			if (limitBreakController.HasContents())
			{
				limitBreakController.EndAnimation += this.ShowGems;
				limitBreakController.StartAnimation();
			}
			else {
				this.ShowGems();
			}
		}

		public void ShowGems()
		{
			gemsController.gameObject.SetActive(true);
			if (limitBreakController.HasContents())
			{
				limitBreakController.Fadeout();
			}

			if (gemsController.HasContents())
			{
				gemsController.EndAnimation += this.ShowSendRequestToHelperView;
				gemsController.StartAnimation();
			}
			else {
				this.ShowSendRequestToHelperView();
			}
		}

		private void ShowSendRequestToHelperView()
		{
			// Goes straight to the fadeout when the helper is absent or already a friend, or when
			// the view could not be built.
			if (!WillShowSendRequestToHelperView() || sendRequestView == null)
			{
				ShowFadeout();
				return;
			}
			// The dialog's close event continues the sequence to the fadeout.
			sendRequestView.OnDialogClosed += () => {
				ShowFadeout();
			};
			sendRequestView.Open();
		}

		public void ShowFadeout()
		{
			fadeoutController.gameObject.SetActive(true);
			if (gemsController.HasContents())
			{
				gemsController.Fadeout();
			}

			fadeoutController.EndAnimation += this.GoToNext;
			fadeoutController.StartAnimation();
		}

		public void GoToNext()
		{
			StopBGM();
			pushNextButton();
		}

		#region BGM

		public void PlayBGM()
		{
			if (aeBGM == null)
			{
				aeBGM = Singleton<Landetix.GameComponent.Common.Sound.DeALAudio>.Instance.Play("WarFieldResultWinBGM", "BGM");
			}
		}

		public void StopBGM()
		{
			if (aeBGM != null)
			{
				aeBGM.Stop();
				aeBGM = null;
			}
		}

		#endregion

		/// <summary>
		/// 救援送信View表示の条件を満たしているか？
		/// 但し、HelperOwnerIdが存在 && フレンドではないこと
		/// </summary>
		/// <returns><c>true</c>条件を満たしている<c>false</c>場合これを満たしていない</returns>
		private bool WillShowSendRequestToHelperView()
		{
			// For example, a helper id of 0 returns false at once; a nonzero id returns true only
			// when IsHelperOwnerFriend is false.
			uint helperOwnerId = warFieldResultModel.HelperOwnerPlayerID;
			bool isHelperOwnerFriend = warFieldResultModel.IsHelperOwnerFriend;

			return (helperOwnerId != 0) && ! isHelperOwnerFriend;
		}
	}
}
