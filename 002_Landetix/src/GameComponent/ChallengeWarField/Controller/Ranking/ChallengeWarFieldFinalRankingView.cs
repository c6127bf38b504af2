/*
 * Displays the final ranking screen for the challenge war field, switching between a friends list
 * and a top-ranks list. Initialize stores the mapper, cached ranking source, player name and close
 * callback, fills the term label, and instantiates a ChallengeWarFieldRankingView from a prefab.
 * Show makes the panel opaque and registers it with HistoryManager for the back key. It then fills
 * the navigator comment, plays a sound chosen by rank, and runs ChangeMode, which hides the list,
 * fetches data from the cache and shows it. Hide and the close button reverse this. Touch input is
 * guarded with per-instance keys while either transition runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Ranking;
using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
using Landetix.Model.Ranking;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
	public class ChallengeWarFieldFinalRankingView : GameBehaviour, IBackKeyAcceptable
	{
		/// <summary>
		/// Filled from termLabelFormat with six arguments: start year, month, day, then end year,
		/// month, day as indices 0 to 5.
		/// </summary>
		[SerializeField] private UILabel termLabel = null;
		[SerializeField] private string termLabelFormat = "";
		[SerializeField] private UIPanel panel = null;
		[SerializeField] private GameObject rankingViewRoot = null;

		[SerializeField] private UIButton friendsButton = null;
		[SerializeField] private SwitchSprite friendsButtonLabelSprite = null;
		[SerializeField] private SwitchSprite friendsButtonBGSprite = null;

		[SerializeField] private UIButton topRanksButton = null;
		[SerializeField] private SwitchSprite topRanksButtonLabelSprite = null;
		[SerializeField] private SwitchSprite topRanksButtonBGSprite = null;

		[SerializeField] private GameObject rankingViewPrefab = null;

		[SerializeField] private UIButton closeButton = null;


		[SerializeField] private UISprite navImage = null;
		[SerializeField] private UISprite navEye = null;
		[SerializeField] private UISprite navMouth = null;

		[SerializeField] private UILabel navComment = null;

		/// <summary>
		/// Ranks at or below this value get the stronger appearance sound in Show.
		/// </summary>
		[SerializeField] private int rankSEBorder = 100;

		[SerializeField] private ChallengeWarFieldTopProfileController profileController = null;

		[SerializeField] private ChallengeWarFieldFinalRankingTransition transition = null;

		private ISakashoRankingMapper sakashoRankingMapper = null;
		private ChallengeWarFieldRankingWithCache rankingWithCache = null;
		private ChallengeWarFieldRankingView rankingView = null;

		/// <summary>
		/// Both events start with an empty handler, so they can be raised without a null check.
		/// </summary>
		public event System.Action<ChallengeWarFieldRankingUIMode> ModeChanging = (mode) => { };
		public event System.Action<ChallengeWarFieldRankingUIMode> ModeChanged = (mode) => { };

		private string playerName = null;
		private System.Action onClosed = null;

		public ChallengeWarFieldRankingUIMode? CurrentMode { get; private set; }

		/// <summary>
		/// Set-only: swaps the label and background sprites and toggles the button together, so
		/// their look always matches the clickable state.
		/// </summary>
		private bool FriendsButtonEnabled
		{
			set
			{
				if (value)
				{
					this.friendsButtonLabelSprite.TurnOn ();
					this.friendsButtonBGSprite.TurnOn ();

					this.friendsButton.isEnabled = true;
				}
				else
				{
					this.friendsButtonLabelSprite.TurnOff ();
					this.friendsButtonBGSprite.TurnOff ();

					this.friendsButton.isEnabled = false;
				}
			}
		}

		private bool TopRanksButtonEnabled
		{
			set
			{
				if (value)
				{
					this.topRanksButtonLabelSprite.TurnOn ();
					this.topRanksButtonBGSprite.TurnOn ();

					this.topRanksButton.isEnabled = true;
				}
				else
				{
					this.topRanksButtonLabelSprite.TurnOff ();
					this.topRanksButtonBGSprite.TurnOff ();

					this.topRanksButton.isEnabled = false;
				}
			}
		}





		/// <summary>
		/// Starts transparent and marks the view hidden, so the first Show passes its isHidden
		/// check.
		/// </summary>
		public void Awake()
		{

			this.panel.GetComponent<AnimatedAlpha> ().alpha = 0f;

			isHidden = true;
		}

		public void Initialize(ChallengeWarFieldSchedule schedule, ISakashoRankingMapper sakashoRankingMapper, ChallengeWarFieldRankingWithCache rankingWithCache, string playerName, System.Action onClosed = null)
		{
			this.sakashoRankingMapper = sakashoRankingMapper;

			this.rankingWithCache = rankingWithCache;

			this.playerName = playerName;
			this.onClosed = onClosed;

			// A null schedule hides the term label instead of formatting dates.
			if(schedule == null)
			{
				termLabel.enabled = false;
			}else{
				termLabel.enabled = true;
				DateTime start = schedule.OpenDate;
				DateTime end = schedule.CloseDate;

				this.termLabel.text = String.Format (termLabelFormat, start.Year, start.Month, start.Day, end.Year, end.Month, end.Day);
			}

			// Anchors this widget to its parent, then resets the parent's anchors so the layout
			// takes effect.
			this.GetComponent<UIRect>().SetAnchor(this.transform.parent);
			this.transform.parent.GetComponent<UIRect>().ResetAnchors();

			this.CurrentMode = null;
			// Disables the button of the mode being entered; the other button is re-enabled by the
			// click handlers' completion callbacks. Each Initialize call adds another handler.
			this.ModeChanging += (mode) =>
			{
				if(mode == ChallengeWarFieldRankingUIMode.Friends)
				{
					this.FriendsButtonEnabled = false;
				}else{
					this.TopRanksButtonEnabled = false;
				}
			};

			GameObject rankingViewObject = this.rankingViewRoot.gameObject.AddChild (this.rankingViewPrefab);
			ChallengeWarFieldRankingView rankingView = rankingViewObject.GetComponent<ChallengeWarFieldRankingView> ();
			this.rankingView = rankingView;
			// The ranking view is created per Initialize call under rankingViewRoot; item clicks
			// open the profile.
			rankingView.Initialize (this.sakashoRankingMapper, true);
			rankingView.ItemClicked += this.ShowProfile;
		}

		public void Show(ChallengeWarFieldRankingUIMode mode, int? playerRank, IChallengeWarFieldNavCommentData navCommentData, System.Action callback = null)
		{
			this.StartCoroutine (ShowRoutine (mode, playerRank, navCommentData, callback));
		}

		public void Hide(System.Action callback = null)
		{
			this.StartCoroutine (HideRoutine (callback));
		}

		/// <summary>
		/// If Friends is already current, ModeChanging is not raised, so the Friends button is not
		/// disabled again, but the list is still refreshed and TopRanks re-enabled.
		/// </summary>
		public void OnClickFriendsButton()
		{
			this.ChangeMode (ChallengeWarFieldRankingUIMode.Friends, () => {
				this.TopRanksButtonEnabled = true;
			});
		}

		public void OnClickTopRanksButton()
		{
			this.ChangeMode (ChallengeWarFieldRankingUIMode.TopRanks, () => {
				this.FriendsButtonEnabled = true;
			});
		}

		/// <summary>
		/// Order matters: the hide animation finishes before the view leaves the back-key history,
		/// onClosed runs, and the object is destroyed.
		/// </summary>
		public void OnClickCloseButton()
		{
			this.Hide (() => {
				HistoryManager.RemoveBackableElem(this);
				if(this.onClosed != null) this.onClosed();
				if(this.gameObject != null) GameObject.Destroy(this.gameObject);
			});
		}

		public void Back()
		{
			this.OnClickCloseButton();
		}



		private void ChangeMode(ChallengeWarFieldRankingUIMode mode, System.Action callback)
		{
			this.StartCoroutine (this.ChangeModeRoutine (mode, callback));
		}

		private IEnumerator ChangeModeRoutine(ChallengeWarFieldRankingUIMode mode, System.Action callback)
		{
			// List buttons stay disabled until the new data is shown, blocking clicks during the
			// switch.
			this.rankingView.EnableButton (false);

			// Only a real mode change, or the first one when CurrentMode is null, hides the list
			// and raises ModeChanging; choosing the current mode skips straight to reloading.
			if (!this.CurrentMode.HasValue || this.CurrentMode.Value != mode)
			{
				this.CurrentMode = mode;

				this.ModeChanging (mode);

				bool hiding = true;

				this.rankingView.Hide (() => hiding = false);

				while (hiding)
				{
					yield return null;
				}
			}

			bool showingRankingView = true;

			// Any mode other than TopRanks loads the friends list.
			switch (mode)
			{
				case ChallengeWarFieldRankingUIMode.TopRanks:
				{
					this.rankingWithCache.GetTopRanks ((topRanksResult, ranksAroundSelfResult) => {
						this.rankingView.ShowTopRanks (topRanksResult, ranksAroundSelfResult, () => showingRankingView = false);
					});
				}
					break;

				default:
				{
					this.rankingWithCache.GetFriends ((friendModels) => {
						this.rankingView.ShowFriends (friendModels, () => showingRankingView = false);
					});
				}
					break;
			}

			// The flag clears only when the ranking view finishes showing, after the cache has
			// returned data.
			while (showingRankingView)
			{
				yield return null;
			}

			this.ModeChanged (mode);
			this.rankingView.EnableButton (true);

			if (callback != null) callback ();

			yield break;
		}

		/// <summary>
		/// Awake sets this to true before any Show, overriding the initializer.
		/// </summary>
		private bool isHidden = false;
		private IEnumerator ShowRoutine(ChallengeWarFieldRankingUIMode mode, int? playerRank, IChallengeWarFieldNavCommentData navCommentData, System.Action callback)
		{
			// Already visible: the callback runs at once and nothing is replayed.
			if (!this.isHidden)
			{
				if (callback != null) callback ();
				yield break;
			}

			HistoryManager.PushBackableElem(this);

			// Marked visible before any waiting, so a second Show during this transition returns
			// immediately.
			this.isHidden = false;

			// The key includes the instance ID, so two views never release each other's guard.
			var guardKey = this.ShowTouchGuardKey;

			TouchGuardManager.Guard (guardKey);

			this.panel.GetComponent<AnimatedAlpha> ().alpha = 1f;

			// Navigator parts are reset first so missing data does not leave the previous comment
			// or sprites.
			this.navComment.text = string.Empty;
			this.navEye.enabled = false;
			this.navMouth.enabled = false;

			if (navCommentData != null)
			{
				if (navCommentData.Eye != null)
				{
					this.navEye.enabled = true;
					this.navEye.spriteName = navCommentData.Eye;
				}

				if (navCommentData.Mouth != null)
				{
					this.navMouth.enabled = true;
					this.navMouth.spriteName = navCommentData.Mouth;
				}

				// The content string is a format whose first argument is the player name, or an
				// empty string when none was given.
				this.navComment.text = string.Format (navCommentData.Content, playerName ?? string.Empty);


			}

			// Sets the initial button pair; on the first show ChangeMode then raises ModeChanging,
			// which disables the chosen mode's button again.
			if (mode == ChallengeWarFieldRankingUIMode.Friends)
			{
				this.FriendsButtonEnabled = false;

				this.TopRanksButtonEnabled = true;
			}
			else
			{
				this.FriendsButtonEnabled = true;

				this.TopRanksButtonEnabled = false;
			}

			// Example with rankSEBorder 100: rank 100 gives "UltraRareCharacterAppear", while rank
			// 101 or no rank gives "SuperRareCharacterAppear".
			string eventName = (playerRank.HasValue && playerRank.Value <= rankSEBorder) ? "UltraRareCharacterAppear" : "SuperRareCharacterAppear";
			Singleton<DeALAudio>.Instance.Play ("GachaCutSE", eventName);

			int waitCount = 1;
			this.ChangeMode (mode, () => {
				waitCount--;
			});


			while (waitCount > 0)
				yield return null;


			// Touch input returns only after the list has loaded and finished showing.
			TouchGuardManager.Unguard (guardKey);

			if (callback != null) callback ();

			yield break;
		}

		private IEnumerator HideRoutine(System.Action callback)
		{
			// Hiding an already hidden view just runs the callback.
			if (this.isHidden)
			{
				if (callback != null) callback ();
				yield break;
			}

			this.isHidden = true;

			var guardKey = this.HideTouchGuardKey;

			TouchGuardManager.Guard (guardKey);

			int waitCount = 1;

			this.rankingView.Hide (() => waitCount--);

			while (waitCount > 0)
				yield return null;

			// The panel turns transparent only after the ranking list finishes its hide.
			this.panel.GetComponent<AnimatedAlpha> ().alpha = 0f;

			TouchGuardManager.Unguard (guardKey);
			if (callback != null) callback ();
			yield break;
		}

		/// <summary>
		/// Separate show and hide keys let OnDestroy release either guard independently.
		/// </summary>
		private string ShowTouchGuardKey
		{
			get
			{
				return "ChallengeWarFieldFinalRankingView.Show." + this.GetInstanceID ();
			}
		}

		private string HideTouchGuardKey
		{
			get
			{
				return "ChallengeWarFieldFinalRankingView.Hide." + this.GetInstanceID ();
			}
		}

		private void ShowProfile(ChallengeWarFieldRankingItemContent itemContent)
		{
			// CurrentMode is passed as is and may be null before the first mode change.
			this.profileController.ShowProfile (itemContent, this.CurrentMode);
		}

		/// <summary>
		/// Releases any guard still held, for example when the object is destroyed mid-transition.
		/// </summary>
		void OnDestroy()
		{
			TouchGuardManager.UnguardAllIfNecessary (this.ShowTouchGuardKey);
			TouchGuardManager.UnguardAllIfNecessary (this.HideTouchGuardKey);
		}

		[Serializable]
		private class SwitchSprite
		{
			[SerializeField] private UISprite sprite = null;
			[SerializeField] private string onSpriteName = "";
			[SerializeField] private string offSpriteName = "";

			public void TurnOn()
			{
				this.sprite.spriteName = this.onSpriteName;
			}

			public void TurnOff()
			{
				this.sprite.spriteName = this.offSpriteName;
			}
		}
	}
}
