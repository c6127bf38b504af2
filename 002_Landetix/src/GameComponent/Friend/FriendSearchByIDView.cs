/*
 * Lets the player type a nine-digit player ID, checks it when the input loses focus, asks the
 * friend agent to search for it, and shows the found player as a single list cell. Tapping that
 * cell opens the send-request screen. The typed text is kept in friendAgent.InputPlayerIDString,
 * so PrepareOpen can restore an earlier result if the agent still reports Available and the input
 * is still nine characters. Each frame, Update moves mainRoot toward the upper or lower target
 * chosen by isTargetUpper. Touch guards keyed by method name block input during waits and
 * animations, and canSearch is false while a search or alert dialog is active.
 */
using TeldaRel;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Animation;
using Landetix.Model.Friend;
using System;
using System.Collections;
using UnityEngine;
using Localize = TeldaRel.Localize;

namespace Landetix.GameComponent.Friend
{
	public class FriendSearchByIDView : FriendViewBase
	{
		[SerializeField] private UILabel myCharacterIDLabel;
		[SerializeField] private UIInput idInput;
		[SerializeField] private FriendButtonAnimRoot goBackButtonAnimRoot;
		[SerializeField] private FriendButtonAnimRoot goToSearchAutoButtonAnimRoot;
		[SerializeField] private FriendListCell cellPrefab;
		[SerializeField] private Transform cellParent;
		[SerializeField] private Transform mainRoot;
		/// <summary>
		/// Holds the single result cell. RemoveCurrentCell clears this field before the cell's hide
		/// animation ends, so a new search can assign a new cell at once.
		/// </summary>
		private FriendListCell currentCell;

		[SerializeField] private Transform upperTarget;
		[SerializeField] private Transform lowerTarget;
		/// <summary>
		/// True moves the panel up to make room for typing or a result, false moves it back down.
		/// Update eases toward whichever target is chosen.
		/// </summary>
		private bool isTargetUpper;

		private bool __canSearch;
		private bool canSearch {
			get {
				return __canSearch;
			}
			set {
				__canSearch = value;
			}
		}

		public override void Initialize(FriendWindow friendWindow)
		{
			base.Initialize(friendWindow);

			InitializeInput();
			InitializeButtons();

			// "D9" zero-pads to nine digits, so 12345 becomes "000012345". This matches the length
			// check in IsInputIDValid and the comparison in CheckIfInputIDIsMine.
			var characterID = SakashoLoginSetting.PlayerId.ToString("D9");
			myCharacterIDLabel.text = Localize.Text.Get("friend.your_id", characterID);
			canSearch = true;
		}

		private void InitializeInput()
		{
			// Restores the ID typed on an earlier visit, kept on the agent.
			if (string.IsNullOrEmpty(friendAgent.InputPlayerIDString))
			{
				idInput.value = string.Empty;
			}
			else
			{
				idInput.value = friendAgent.InputPlayerIDString;
			}
			idInput.onSelect.Add(new EventDelegate(() =>
			{
				OnInputSelect();
			}));
			idInput.onChange.Add(new EventDelegate(() =>
			{
				OnInputChange();
			}));
			idInput.onDeselect.Add(new EventDelegate(() =>
			{
				OnDeselect();
			}));
		}

		private void InitializeButtons()
		{
			goBackButtonAnimRoot.Button.onClick.Add(new EventDelegate(() =>
			{
				friendWindow.GoBack();
			}));
			goToSearchAutoButtonAnimRoot.Button.onClick.Add(new EventDelegate(() =>
			{
				friendWindow.GoToSearchAuto();
			}));
		}

		private void Update()
		{
			// The factor Time.deltaTime * 10 gives an ease-out: at 60 fps each frame covers about
			// 0.167 of the remaining distance.
			mainRoot.localPosition = Vector3.Lerp(mainRoot.localPosition, isTargetUpper ? upperTarget.localPosition : lowerTarget.localPosition, Time.deltaTime * 10.0f);
		}

		protected override void PrepareOpen()
		{
			base.PrepareOpen();

			// The fade variants are used when arriving from SearchAuto, just as PrepareClose fades
			// when leaving for SearchAuto.
			if (friendWindow.IsPrevState(FriendWindowState.SearchAuto))
			{
				goToSearchAutoButtonAnimRoot.Show("ShowButtonFade");
				goBackButtonAnimRoot.Show("ShowButtonFade");
			}
			else
			{
				goToSearchAutoButtonAnimRoot.Show();
				goBackButtonAnimRoot.Show();
			}
			StartCoroutine(ShowCellIfSearchResultReady());
		}

		protected override void PrepareClose()
		{
			base.PrepareClose();


			if (friendWindow.IsCurrentState(FriendWindowState.SearchAuto))
			{
				goToSearchAutoButtonAnimRoot.Hide("HideButtonFade");
				goBackButtonAnimRoot.Hide("HideButtonFade");

			}
			else
			{
				goToSearchAutoButtonAnimRoot.Hide();
				goBackButtonAnimRoot.Hide();
			}
		}

		private IEnumerator ShowCellIfSearchResultReady()
		{
			TouchGuardManager.Guard("FriendSearchByIDView.ShowCellIfSearchResultReady");
			// Waits one frame before reading the search state, with touches guarded in the
			// meantime.
			yield return null;

			// A still-available result is shown again, with the panel snapped straight to the
			// upper position instead of eased there.
			if (friendAgent.IDSearchedPlayerCondition == SearchedPlayerCondition.Available && IsInputIDValid())
			{
				isTargetUpper = true;
				mainRoot.localPosition = upperTarget.localPosition;
				StartCoroutine(RefreshIDSearchedPlayer());
			}
			else
			{
				isTargetUpper = false;
				mainRoot.localPosition = lowerTarget.localPosition;
			}

			TouchGuardManager.Unguard("FriendSearchByIDView.ShowCellIfSearchResultReady");
		}

		private bool IsInputIDValid()
		{
			// Only the length is checked here, not whether the characters are digits.
			return (!string.IsNullOrEmpty(friendAgent.InputPlayerIDString) && friendAgent.InputPlayerIDString.Length == 9);
		}

		private void OnInputSelect()
		{
			//下画面をガードしていたらInputを受け付けない
			if (TouchGuardManager.IsNGUIGuarded)
			{
				return;
			}

			isTargetUpper = true;

			DeALAudio.Instance.Play("CommonUISE", "Select_Normal");
			StartCoroutine(TouchGuardAfterInputSelect());
			// Any shown result is removed because the ID is about to be edited.
			RemoveCurrentCell();
		}

		private void RemoveCurrentCell()
		{
			if (currentCell != null)
			{
				TouchGuardManager.Guard("FriendSearchByIDView.RemoveCurrentCell");
				// Copies the cell to a local so the callback destroys this cell even if
				// currentCell is reassigned before the hide animation finishes.
				FriendListCell tmpCurrentCell = currentCell;
				currentCell = null;

				tmpCurrentCell.PlayAnimation(FriendListCell.AnimType.Hide, () =>
				{
					Destroy(tmpCurrentCell.gameObject);
					TouchGuardManager.Unguard("FriendSearchByIDView.RemoveCurrentCell");
				});
			}
		}

		private IEnumerator TouchGuardAfterInputSelect()
		{
			//連打された時用に保険を入れておく
			TouchGuardManager.Guard("FriendSearchByIDView.InputSelect");
			yield return new WaitForSeconds(0.5f);
			TouchGuardManager.Unguard("FriendSearchByIDView.InputSelect");
		}

		private void OnInputChange()
		{
			// Text starting with "-" is cleared entirely. Every change is copied to the agent,
			// which IsInputIDValid and PrepareOpen read later.
			if (idInput.value.StartsWith("-"))
			{
				idInput.value = string.Empty;
			}
			friendAgent.InputPlayerIDString = idInput.value;
		}

		private void OnDeselect()
		{
			//すでに通信中だったり、
			if (!canSearch)
			{
				return;
			}
			//閉じていたらここに来ない設計にしてあるが、念のため
			if (!IsOpen)
			{
				return;
			}

			//入力勧誘文が何も入力されていない場合
			if (string.IsNullOrEmpty(friendAgent.InputPlayerIDString))
			{
				// Empty input cancels: the panel lowers and no search or alert happens.
				DeALAudio.Instance.Play("CommonUISE", "Cancel");
				LowerTarget();
				return;
			}

			DeALAudio.Instance.Play("CommonUISE", "Okay");

			//9文字じゃない場合
			if (!IsInputIDValid())
			{
				// The alert's OK and close callbacks both call LowerTarget, so an invalid entry
				// drops the panel and removes any result.
				OpenAlertDialog(Localize.Text.Get("friend.id_search_input_not_9_characters"));
				return;
			}
			//自分のIDだった場合
			if (CheckIfInputIDIsMine())
			{
				OpenAlertDialog(Localize.Text.Get("friend.id_search_input_your_own_id", friendAgent.InputPlayerIDString));
				return;
			}

			// Starts the search on the agent. RefreshIDSearchedPlayer then polls
			// IDSearchedPlayerCondition for the outcome.
			friendAgent.SearchPlayerDataByID();
			StartCoroutine(RefreshIDSearchedPlayer());
		}

		private void LowerTarget()
		{
			RemoveCurrentCell();
			isTargetUpper = false;
		}

		private bool CheckIfInputIDIsMine()
		{
			var playerID = SakashoLoginSetting.PlayerId.ToString("D9");
			if (friendAgent.InputPlayerIDString == playerID)
			{
				return true;
			}

			return false;
		}

		private IEnumerator RefreshIDSearchedPlayer()
		{
			TouchGuardManager.Guard("FriendSearchByIDView.RefreshIDSearchedPlayer");

			LoadingIndicator loadingIndicator = null;
			// Stays false until onFinish runs, so deselect events during polling start no second
			// search.
			canSearch = false;
			Action onFinish = () =>
			{
				TouchGuardManager.Unguard("FriendSearchByIDView.RefreshIDSearchedPlayer");
				if (loadingIndicator != null)
				{
					loadingIndicator.Close();
				}
				canSearch = true;
			};
			bool isDone = false;
			// Initialized and Waiting wait one frame each and open the indicator only once.
			// Available leaves the loop, while the error and Swallowd cases end the coroutine
			// after onFinish.
			while (!isDone)
			{
				switch (friendAgent.IDSearchedPlayerCondition)
				{
				case SearchedPlayerCondition.Initialized:
				case SearchedPlayerCondition.Waiting:
					if (loadingIndicator == null)
					{
						loadingIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
					}
					yield return null;
					break;

				case SearchedPlayerCondition.Available:
					isDone = true;
					onFinish();
					break;

				case SearchedPlayerCondition.ErrorInvalidUserData:
					onFinish();
					OpenAlertDialog(Localize.Text.Get("SakashoError.SakashoPlayer_GetPlayerData.PLAYER_ID_NOT_FOUND"));
					yield break;

				case SearchedPlayerCondition.Swallowd:
					LowerTarget();
					onFinish();
					yield break;
				}
			}

			// The guard is already released by onFinish, so this early exit leaves no guard held.
			if (null == friendAgent.IDSearchedPlayerModel)
			{
				Debug.LogError("idSearchedPlayerModel is not yet set.");
				yield break;
			}

			RemoveCurrentCell();

			//ちょっと遅らせる
			yield return null;

			// DateUtil.UnixTime() is divided by 1000 to give the seconds value passed to the cell.
			long currentTimeInSec = DateUtil.UnixTime() / 1000;
			currentCell = FriendUtil.InstantiateChildUI<FriendListCell>(cellParent, cellPrefab);
			currentCell.Initialize(
				friendAgent.ResourceCache,
				friendAgent.IDSearchedPlayerModel,
				currentTimeInSec,
				friendSearchedPlayerModelOfThisCell =>
				{
					// Tapping the cell opens the send-request view with that cell's model.
					friendWindow.GoToSendRequest(friendSearchedPlayerModelOfThisCell);
				},
				false,
				new TimeLine(),
				null);
			currentCell.PlayAnimation(FriendListCell.AnimType.Show);
		}

		private void OpenAlertDialog(string description)
		{
			// canSearch stays false while the dialog is open and returns to true on close, so
			// deselect cannot start a search behind the dialog.
			AlertDialog dialog = AlertDialog.OpenOk(transform, string.Empty, description, LowerTarget, true, LowerTarget);
			canSearch = false;
			dialog.OnDialogClosed += () =>
			{
				canSearch = true;
			};
		}
	}
}
