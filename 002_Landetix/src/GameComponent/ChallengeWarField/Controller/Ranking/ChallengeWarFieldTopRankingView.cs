/*
 * Two-tab ranking screen, Friends and TopRanks, wrapping one ChallengeWarFieldRankingView created
 * in Initialize. Show, ShowFriends and Hide fade the panel in or out, tracked by isHidden, with a
 * touch guard held for each transition. Tab clicks and ShowRoutine both go through
 * ChangeModeRoutine, which disables the chosen tab and hides the list if the mode changed. It then
 * loads data from the shared ranking cache and shows it, and re-enables the other tab in a
 * callback. Awake starts the screen hidden at alpha 0, and Initialize must run before any Show
 * because it creates the list view.
 */
using System.Collections;

using UnityEngine;

using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
using Landetix.GameComponent.Common;
using Landetix.Model.Ranking;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
	public class ChallengeWarFieldTopRankingView
	: GameBehaviour
	{
		/// <summary>
		/// Empty default handlers let both events be raised without null checks; Initialize adds
		/// the handler that disables the tab being switched to.
		/// </summary>
		public event System.Action<ChallengeWarFieldRankingUIMode> ModeChanging = mode => {};
		public event System.Action<ChallengeWarFieldRankingUIMode> ModeChanged  = mode => {};

		[SerializeField] private UIPanel panel;

		[SerializeField] private UIWidget rankingViewRootWidget;

		[SerializeField] private UIButton friendsButton;

		[SerializeField] private SwitchSprite friendsButtonLabelSprite;
		[SerializeField] private SwitchSprite friendsButtonBGSprite;

		[SerializeField] private UIButton topRanksButton;

		[SerializeField] private SwitchSprite topRanksButtonLabelSprite;
		[SerializeField] private SwitchSprite topRanksButtonBGSprite;

		[SerializeField] private GameObject rankingViewPrefab;

		private ISakashoRankingMapper sakashoRankingMapper;

		private ChallengeWarFieldRankingWithCache rankingWithCache;
		private ChallengeWarFieldRankingView rankingView;

		private ChallengeWarFieldTopProfileController profileController;

		/// <summary>
		/// The player's entry from the previous visit, passed to the next friends display for the
		/// rank-change animation and cleared once any mode change completes.
		/// </summary>
		private IChallengeWarFieldRankingItemData lastSelfFrindItemData;

		public IChallengeWarFieldRankingItemData SelfFriendItemData
		{
			// Reads through to the list view made in Initialize, so it needs Initialize to have
			// run.
			get { return this.rankingView.SelfFriendItemData; }
		}

		private bool FriendsButtonEnabled
		{
			// Label sprite, background sprite and enabled state always change together; a disabled
			// tab marks the currently selected one.
			set
			{
				if (value)
				{
					this.friendsButtonLabelSprite.TurnOn();
					this.friendsButtonBGSprite.TurnOn();
					this.friendsButton.isEnabled = true;
				}
				else
				{
					this.friendsButtonLabelSprite.TurnOff();
					this.friendsButtonBGSprite.TurnOff();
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
					this.topRanksButtonLabelSprite.TurnOn();
					this.topRanksButtonBGSprite.TurnOn();
					this.topRanksButton.isEnabled = true;
				}
				else
				{
					this.topRanksButtonLabelSprite.TurnOff();
					this.topRanksButtonBGSprite.TurnOff();
					this.topRanksButton.isEnabled = false;
				}
			}
		}

		/// <summary>
		/// True from Awake until a Show starts, and again from the moment a Hide starts.
		/// ShowRoutine and HideRoutine return early when the screen is already in their target
		/// state.
		/// </summary>
		private bool isHidden;

		private string ShowTouchGuardKey
		{
			get { return "ChallengeWarFieldTopRankingView.Show." + this.GetInstanceID(); }
		}

		private string HideTouchGuardKey
		{
			get { return "ChallengeWarFieldTopRankingView.Hide." + this.GetInstanceID(); }
		}

		public ChallengeWarFieldRankingUIMode? CurrentMode { get; private set; }

		public void Awake()
		{
			this.panel.gameObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;
			this.isHidden = true;
		}

		public void Initialize(ISakashoRankingMapper sakashoRankingMapper, ChallengeWarFieldRankingWithCache rankingWithCache, ChallengeWarFieldTopProfileController profileController = null)
		{
			this.sakashoRankingMapper = sakashoRankingMapper;
			this.rankingWithCache = rankingWithCache;
			this.profileController = profileController;

			// Anchors this widget to its parent and resets the parent's anchors so the layout is
			// recomputed against it.
			this.GetComponent<UIRect>().SetAnchor(this.transform.parent);
			this.transform.parent.GetComponent<UIRect>().ResetAnchors();

			// Null means no mode has been shown yet, so the first ChangeModeRoutine always counts
			// as a change and hides the list before filling it.
			this.CurrentMode = null;

			this.ModeChanging += mode =>
			{
				if (mode == ChallengeWarFieldRankingUIMode.Friends)
				{
					this.FriendsButtonEnabled = false;
				}
				else
				{
					this.TopRanksButtonEnabled = false;
				}
			};

			var rankingGO = NGUITools.AddChild(this.rankingViewRootWidget.gameObject, this.rankingViewPrefab);
			var rankingView = rankingGO.GetComponent<ChallengeWarFieldRankingView>();
			this.rankingView = rankingView;
			rankingView.Initialize(this.sakashoRankingMapper, true);
			// Row clicks reach ShowProfile, which forwards them only when a profile controller was
			// given.
			rankingView.ItemClicked += this.ShowProfile;
		}

		public void Show(ChallengeWarFieldRankingUIMode mode, System.Action callback = null)
		{
			this.StartCoroutine(this.ShowRoutine(mode, callback));
		}

		public void ShowFriends(IChallengeWarFieldRankingItemData lastSelfFrindItemData, System.Action callback = null)
		{
			this.lastSelfFrindItemData = lastSelfFrindItemData;
			this.StartCoroutine(this.ShowRoutine(ChallengeWarFieldRankingUIMode.Friends, callback));
		}

		public void Hide(System.Action callback = null)
		{
			this.StartCoroutine(this.HideRoutine(callback));
		}

		public void OnClickFriendsButton()
		{
			this.ChangeMode(ChallengeWarFieldRankingUIMode.Friends, () =>
			{
				this.TopRanksButtonEnabled = true;
			});
		}

		public void OnClickTopRanksButton()
		{
			this.ChangeMode(ChallengeWarFieldRankingUIMode.TopRanks, () =>
			{
				this.FriendsButtonEnabled = true;
			});
		}

		private void OnDestroy()
		{
			TouchGuardManager.UnguardAllIfNecessary(this.ShowTouchGuardKey);
			TouchGuardManager.UnguardAllIfNecessary(this.HideTouchGuardKey);
		}

		private void ChangeMode(ChallengeWarFieldRankingUIMode mode, System.Action callback)
		{
			this.StartCoroutine(this.ChangeModeRoutine(mode, callback));
		}

		private IEnumerator ChangeModeRoutine(ChallengeWarFieldRankingUIMode mode, System.Action callback)
		{
			// List rows are disabled during the switch only when a profile controller exists,
			// since rows open profiles only then.
			if (this.profileController != null)
			{
				this.rankingView.EnableButton(false);
			}

			// Same mode as shown: ModeChanging and the hide step are skipped and the data is
			// simply reloaded. This happens when Show follows Hide in the mode that was last
			// active.
			if (this.CurrentMode != mode)
			{
				this.CurrentMode = mode;

				this.ModeChanging(mode);

				bool hiding = true;
				this.rankingView.Hide(() => { hiding = false; });
				while (hiding)
				{
					yield return null;
				}
			}

			bool showingRankingView = true;

			// Any mode other than TopRanks loads the friends ranking.
			switch (mode)
			{
				case ChallengeWarFieldRankingUIMode.TopRanks:
					this.rankingWithCache.GetTopRanks((topRanksResult, ranksAroundSelfResult) =>
					{
						this.rankingView.ShowTopRanks(topRanksResult, ranksAroundSelfResult, () => { showingRankingView = false; });
					});
					break;
				default:
					this.rankingWithCache.GetFriends(friendModels =>
					{
						this.rankingView.ShowFriends(friendModels, this.lastSelfFrindItemData, () => { showingRankingView = false; });
					});
					break;
			}

			while (showingRankingView)
			{
				yield return null;
			}

			// Cleared after one display, so a later switch back to Friends does not replay the
			// rank-change animation.
			this.lastSelfFrindItemData = null;
			this.ModeChanged(mode);

			if (this.profileController != null)
			{
				this.rankingView.EnableButton(true);
			}

			if (callback != null)
			{
				callback();
			}
		}

		private IEnumerator ShowRoutine(ChallengeWarFieldRankingUIMode mode, System.Action callback)
		{
			// Already visible: the callback runs at once and nothing else happens, even if a
			// different mode was requested.
			if (!this.isHidden)
			{
				if (callback != null)
				{
					callback();
				}
				yield break;
			}

			this.isHidden = false;

			string touchGuardKey = ShowTouchGuardKey;
			TouchGuardManager.Guard(touchGuardKey);

			this.panel.gameObject.GetComponent<AnimatedAlpha>().alpha = 1.0f;

			// Tab states are set before ChangeMode starts, so the selected tab is already disabled
			// while data loads.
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

			// One pending step, the mode change, whose callback brings the count to 0 and ends the
			// wait.
			int waitCount = 1;

			this.ChangeMode(mode, () => { waitCount--; });

			while (waitCount > 0)
			{
				yield return null;
			}

			TouchGuardManager.Unguard(touchGuardKey);

			if (callback != null)
			{
				callback();
			}
		}

		private IEnumerator HideRoutine(System.Action callback)
		{
			if (this.isHidden)
			{
				if (callback != null)
				{
					callback();
				}
				yield break;
			}

			this.isHidden = true;

			string touchGuardKey = this.HideTouchGuardKey;
			TouchGuardManager.Guard(touchGuardKey);

			int waitCount = 1;

			// The panel stays at full alpha while the list runs its own hide.
			this.rankingView.Hide(() => { waitCount--; });
			while (waitCount > 0)
			{
				yield return null;
			}

			// Alpha drops to zero only after the list has finished hiding, so it animates out
			// visibly, and only if no Show has started meanwhile.
			if (this.isHidden)
			{
				this.panel.gameObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;
			}

			TouchGuardManager.Unguard(touchGuardKey);

			if (callback != null)
			{
				callback();
			}
		}

		private void ShowProfile(ChallengeWarFieldRankingItemContent itemContent)
		{
			if (this.profileController != null)
			{
				this.profileController.ShowProfile(itemContent, this.CurrentMode);
			}
		}

		[System.Serializable]
		private class SwitchSprite
		{
			[SerializeField] private UISprite sprite;

			[SerializeField] private string onSpriteName;
			[SerializeField] private string offSpriteName;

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
