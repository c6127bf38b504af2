/*
 * Runs the challenge war field top screen. Initialize wires up the sub-controllers, the ranking
 * and the HUD profile events. Show, hide and content routines then start transitions and count
 * their pending completion callbacks, waiting until the count reaches zero before running the
 * caller's callback. The isHidden and isContentHidden flags make a repeated show or hide finish at
 * once. Entry goes through HandleCapacityOverFixing and ShowHudEnumerator, which choose the full
 * top layout or the fixed confirmation layout. The ready and reward buttons lead to the time-gated
 * entry confirmation and to a reward view with a detail dialog and a tutorial cut scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TeldaRel.Localize;
using TeldaRel.Scene;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.CharacterBanishment;
using AutoBanishment = Landetix.GameComponent.CharacterBanishment.AutoBanishment;
using Landetix.GameComponent.CutScene.Controller;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.ChallengeWarField.Controller.Ranking;
using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
using Landetix.GameComponent.Shop;
using Landetix.Library.Resource;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.CutScene;
using Landetix.Model.Inventory;
using Landetix.Model.SceneParameter;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.ChallengeWarField.Controller {
    /// <summary>
    /// Implements IBackKeyAcceptable so it can be pushed onto HistoryManager; Back pops it and
    /// leaves through the footer's go-to-city action.
    /// </summary>
    public class ChallengeWarFieldTopController : GameBehaviour, IBackKeyAcceptable {
        const string rewardViewPrefabPath = "Prefabs/ChallengeWarField/ChallengeWarFieldRewardView";
        const string detailViewPrefabPath = "Prefabs/ChallengeWarField/ChallengeWarFieldDetailView";

        /// <summary>
        /// Cut scene ID handed to CutSceneBuilder in SetTutorialCutScene; the resulting cut scene
        /// is played from the reward and detail views' tutorial buttons.
        /// </summary>
        const uint TutorialCutSceneID = 6002;
        //
        // フィールド
        //
        [SerializeField] ChallengeWarFieldEnterConditionController enterConditionController;
        [SerializeField] ChallengePowerController challengePowerController;
        [SerializeField] ChallengeWarFieldTopRankingController topRankingController;
        [SerializeField] ChallengeWarFieldTopRankingView rankingView;

        [SerializeField] UILabel remainingTimeLabel;
        /// <summary>
        /// Format string filled in UpdateRemainingTime with three arguments in this order: days,
        /// hours, minutes.
        /// </summary>
        [SerializeField] string remainingTimeLabelFormat;

        [SerializeField] AnimatedAlpha animatedAlpha;
        [SerializeField] UIButton rewardButton;

        [SerializeField] UIWidget rankingHeaderWidget;
        [SerializeField] UIWidget enterConditionWidget;
        [SerializeField] UIWidget readyButtonContainerWidget;

        [SerializeField] UIPanel dialogPanel;
        [SerializeField] GameObject capacityOverDialogPrefab;
        [SerializeField] ChallengeWarFieldTopProfileController profileController;

        // 背景遷移制御
        [SerializeField] ChallengeWarFieldTopTransition transition;

        /// <summary>
        /// Both prefabs are loaded from Resources the first time their view is opened, then reused.
        /// </summary>
        GameObject rewardViewPrefab;
        GameObject detailViewPrefab;

        ChallengeWarFieldMasterEntry challengeWarFieldMaster;
        ChallengeWarFieldThemeModel currentThemeModel;
        ChallengeWarFieldThemeModel nextThemeModel;
        ChallengeWarFieldEnterConfirmationController enterConfirmationController;

        ChallengeWarFieldSchedule schedule;

        /// <summary>
        /// At most one detail view exists; it is created on first request, reused, and destroyed by
        /// the reward view's close callback.
        /// </summary>
        GameObject detailViewGO;

        /// <summary>
        /// isHidden covers the whole screen, isContentHidden only the content layer;
        /// isReadyButtonEnabled turns true only when a ranking show completes.
        /// </summary>
        bool isHidden = false;
        bool isContentHidden = false;
        bool isReadyButtonEnabled = false;

        [SerializeField]
        GameObject simpleCloseDialogPrefab;
        /// <summary>
        /// Points at the dialog most recently built by BuildSimpleCloseDialog; the close handlers
        /// destroy whatever it refers to when they run.
        /// </summary>
        GameObject simpleCloseDialogGO = null;

        GameObject cutScenePrefab = null;
        /// <summary>
        /// Filled by SetTutorialCutScene after the reward view finishes showing; until then
        /// cutScene and cutSceneController stay null.
        /// </summary>
        GameObject cutSceneObject = null;
        CutSceneController cutSceneController = null;
        ICutScene cutScene = null;

        /// <summary>
        /// Starts fully hidden with the ready button disabled, so the first ShowRoutine or
        /// ShowFixedContentRoutine takes its full path instead of returning early.
        /// </summary>
        public void Awake()
        {
            // 一番初めにコントロールしたくないスプライトを非表示にする
            animatedAlpha.alpha = 0f;
            isHidden = true;
            isContentHidden = true;
            isReadyButtonEnabled = false;
        }

        //
        // メソッド
        //
        public void Initialize(ChallengeWarFieldEnterConfirmationController enterConfirmationController, UserChallengeWarFieldModel userChallengeWarFieldModel, ChallengeWarFieldMasterEntry challengeWarFieldMaster, ChallengeWarFieldThemeModel currentThemeModel, ChallengeWarFieldThemeModel nextThemeModel, bool isCounting, IResourceCache resourceCache)
        {
            // These references are read later by the ready-button time checks, the reward view and
            // the detail dialog, so Initialize must run before those buttons are used.
            this.enterConfirmationController = enterConfirmationController;
            this.challengeWarFieldMaster = challengeWarFieldMaster;
            this.currentThemeModel = currentThemeModel;
            this.nextThemeModel = nextThemeModel;

            enterConditionController.Initialize(currentThemeModel.GetThemes());
            challengePowerController.Initialize(challengeWarFieldMaster, userChallengeWarFieldModel, isCounting);

            if (this.enterConfirmationController != null)
            {
                // Going back from the confirmation screen redisplays the content with fromResult
                // false and no completion callback.
                this.enterConfirmationController.BackButtonTap += delegate { ShowContent(false, null); };
            }

            // The schedule supplies CloseDate for the countdown; the update coroutine started
            // below refreshes the label once per second for as long as this behaviour runs
            // coroutines.
            schedule = new ChallengeWarFieldSchedule(challengeWarFieldMaster);

            if (schedule == null)
            {
                remainingTimeLabel.enabled = false;
            }
            else
            {
                remainingTimeLabel.enabled = true;
                StartCoroutine(UpdateRemainingTimeRoutine());
            }

            HudManager.Footer.ResetSceneParameter(Scenes.ChallengeWarField);

            topRankingController.Initialize(gameObject, new ChallengeWarFieldSakashoRankingMapper(challengeWarFieldMaster), 300, profileController);
            // The HUD header and footer are hidden while a profile is open and restored in top
            // mode when it closes.
            profileController.ProfileOpen += delegate
            {
                HudManager.HideHeader();
                HudManager.HideFooter();
            };
            profileController.ProfileClosed += delegate
            {
                HudManager.ShowHeader(HudMode.ChallengeWarFieldTop);
                HudManager.ShowFooter(HudMode.ChallengeWarFieldTop);
            };
		}

    /// <summary>
    /// Returns at once; the callback fires after the background transition completes.
    /// </summary>
    public void Show(bool fromResult, Action callback)
    {
        StartCoroutine(ShowRoutine(fromResult, callback));
    }

    public void Hide(Action callback)
    {
			StartCoroutine(HideRoutine(callback));
		}

		/// <summary>
		/// Only the background transition is counted in waitCount, while the ranking runs alongside
		/// it. The callback and the alpha change can therefore come before the ranking finishes,
		/// and the ready button stays disabled until the ranking reports completion.
		/// </summary>
		IEnumerator ShowRoutine(bool fromResult, Action callback) {
			if (!isHidden) {
				if (callback != null) {
					callback();
				}
				yield break;
			}

			isHidden = false;
			isContentHidden = false;

			// Each async step increments the counter before it starts and decrements it in its
			// completion delegate; the loop yields one frame at a time until the count is zero. If
			// a delegate fires synchronously, the loop is skipped.
			int waitCount = 0;
			// 背景画像の変更開始
			waitCount++;
			transition.Show(delegate {
				waitCount--;
			});

			// ランキングリスト表示開始
			ShowRanking(fromResult, delegate {
				isReadyButtonEnabled = true;
			});

			while (waitCount > 0) {
				// 背景表示が完了するまで待つ
				yield return null;
			}

			// ふわっと表示させる
			animatedAlpha.alpha = 1f;

			if (callback != null) {
				callback();
			}
		}

		/// <summary>
		/// Sprites are made transparent only after the background transition completes; the ranking
		/// and the ready-button flag are left untouched here.
		/// </summary>
		IEnumerator HideRoutine(Action callback) {
			if (isHidden) {
				if (callback != null) {
					callback();
				}
				yield break;
			}
			isHidden = true;
			isContentHidden = true;

			int waitCount = 0;
			// 背景画像の変更開始
			waitCount++;
			transition.Hide(delegate {
				waitCount--;
			});

			while (waitCount > 0) {
				// 背景表示が完了するまで待つ
				yield return null;
			}

			animatedAlpha.alpha = 0f;
			if (callback != null) {
				callback();
			}
		}

		void ShowContent(bool fromResult, Action callback) {
			StartCoroutine(ShowContentRoutine(fromResult, callback));
		}

		void HideContent(Action callback) {
			StartCoroutine(HideContentRoutine(callback));
		}

		/// <summary>
		/// Same pattern as ShowRoutine but uses the content-only transition and leaves
		/// animatedAlpha as it is; the ready button is re-enabled when the ranking shows.
		/// </summary>
		IEnumerator ShowContentRoutine(bool fromResult, Action callback) {
			if (!isContentHidden) {
				if (callback != null) {
					callback();
				}
				yield break;
			}
			isContentHidden = false;

			int waitCount = 0;

			waitCount++;
			// 背景画像の変更開始
			transition.ShowContent(delegate {
				waitCount--;
			});


			// ランキングリスト表示開始
			ShowRanking(fromResult, delegate {
				isReadyButtonEnabled = true;
			});

			while (waitCount > 0) {
				// 背景表示が完了するまで待つ
				yield return null;
			}

			if (callback != null) {
				callback();
			}
		}

		/// <summary>
		/// The callback waits for both the ranking hide and the content transition to report
		/// completion.
		/// </summary>
		IEnumerator HideContentRoutine(Action callback) {
			if (isContentHidden) {
				if (callback != null) {
					callback();
				}
				yield break;
			}
			isContentHidden = true;

			int waitCount = 0;

			// ランキングリスト非表示開始
			waitCount++;
			if (topRankingController != null) {
				topRankingController.HideRanking(delegate {
					waitCount--;
				});
			}

			// 背景画像の変更開始
			waitCount++;
			transition.HideContent(delegate {
				waitCount--;
			});

			HideRanking(null);

			while (waitCount > 0) {
				// 背景表示が完了するまで待つ
				yield return null;
			}

			if (callback != null) {
				callback();
			}
		}

		public void ShowFixedContent(Action callback) {
			StartCoroutine(ShowFixedContentRoutine(callback));
		}

		/// <summary>
		/// Shows the background in fixed-content mode: isHidden is cleared but isContentHidden
		/// stays true and no ranking is shown, so isReadyButtonEnabled is unchanged and a later
		/// ShowContent still takes its full path.
		/// </summary>
		IEnumerator ShowFixedContentRoutine(Action callback) {
			if (!isHidden) {
				if (callback != null) {
					callback();
				}
				yield break;
			}

			isHidden = false;
			isContentHidden = true;

			int waitCount = 0;
			// 背景画像の変更開始
			waitCount++;
			transition.ShowFixedContent(delegate {
				waitCount--;
			});

			while (waitCount > 0) {
				// 背景表示が完了するまで待つ
				yield return null;
			}

			// ふわっと表示させる
			animatedAlpha.alpha = 1f;

			if (callback != null) {
				callback();
			}
		}




		/// <summary>
		/// Checks run in order. With ClosedAt=1000, CountedAt=2000: at now=1500 the counting dialog
		/// shows; at now=2500 the out-of-time dialog shows; at now=900 the confirmation routine
		/// starts.
		/// </summary>
		public void OnReadyButtonTapped()
		{
			if (IsCounting())
			{                
                HudManager.Footer.HideImmediately();
                HudManager.Header.Hide();

                var dialogController = BuildSimpleCloseDialog();

                dialogController.Initialize(Text.Get("challenge_war_field.gate_keeper.during_counting"),Text.Get("challenge_war_field.gate_keeper.during_counting_title"));

                // Closing the counting dialog restores the HUD in top mode and destroys the dialog
                // object.
                dialogController.OnDialogClosed += delegate
                {
                    HudManager.Footer.Show(HudMode.ChallengeWarFieldTop);
                    HudManager.Header.Show(HudMode.ChallengeWarFieldTop);

                    Destroy(simpleCloseDialogGO);
                };

                challengePowerController.UpdateView(true);

                dialogController.Open();
			}
			else if (IsOutOfTime())
			{
                HudManager.Footer.HideImmediately();
                HudManager.Header.Hide();

                var dialogController = BuildSimpleCloseDialog();

                dialogController.Initialize(Text.Get("challenge_war_field.gate_keeper.out_of_time"),Text.Get("challenge_war_field.gate_keeper.out_of_time_title"));

                // Unlike the counting dialog, closing this one reloads the war field scene instead
                // of restoring the HUD.
                dialogController.OnDialogClosed += delegate
                {
                    Destroy(simpleCloseDialogGO);

                    SceneSwitcher.SwitchScene(Scenes.ChallengeWarField);
                };

                dialogController.Open();
			}
			else
			{
				StartCoroutine(OnReadyButtonTappedRoutine());
			}
		}

		/// <summary>
		/// Counting covers the half-open interval (ClosedAt, CountedAt] in seconds: exactly at
		/// ClosedAt it is false, exactly at CountedAt it is true.
		/// </summary>
		bool IsCounting() {
			var unixTime = DateUtil.UnixTime() / 1000;//secそろえ
			return challengeWarFieldMaster.ClosedAt < unixTime && challengeWarFieldMaster.CountedAt >= unixTime;
		}

		/// <summary>
		/// True only strictly after CountedAt, so it never overlaps IsCounting.
		/// </summary>
		bool IsOutOfTime() {
			var unixTime = DateUtil.UnixTime() / 1000;//secそろえ
			return challengeWarFieldMaster.CountedAt < unixTime;
		}

		/// <summary>
		/// The dialog is parented under dialogPanel but anchored to this object's parent.
		/// </summary>
		SimpleCloseDialogController BuildSimpleCloseDialog()
		{
            simpleCloseDialogGO = (GameObject)NGUITools.AddChild(dialogPanel.gameObject, simpleCloseDialogPrefab);
            simpleCloseDialogGO.GetComponent<UIWidget>().SetAnchor(gameObject.transform.parent.gameObject);

            return simpleCloseDialogGO.GetComponentInChildren<SimpleCloseDialogController>();
		}

		/// <summary>
		/// Does nothing until a ranking show has completed.
		/// </summary>
		IEnumerator OnReadyButtonTappedRoutine() {
			if (!isReadyButtonEnabled) {
				yield break;
			}

			int waitCount = 0;

			// The footer hide is awaited only when the footer is active in the hierarchy.
			if (HudManager.Footer.gameObject.activeInHierarchy)
			{
				waitCount++;
				HudManager.HideFooter(delegate{
					waitCount--;
				});
			}

			waitCount++;
			HideContent(delegate {
				waitCount--;
			});

			while (waitCount > 0) {
				yield return null;
			}

			// After both hides finish, control passes to the confirmation screen, the footer
			// switches to confirmation mode with a fresh scene parameter, and the confirmation
			// controller becomes the back-key target.
			if (enterConfirmationController != null)
			{
				enterConfirmationController.ShowContent();
			}
			HudManager.Footer.SetSceneParameter(Scenes.ChallengeWarField, new ChallengeWarFieldSceneParameter(true));
			HudManager.ShowFooter(HudMode.ChallengeWarFieldConfirmation);
			HistoryManager.PushBackableElem(enterConfirmationController);
		}

		// ゴリ押し対応；所持数超過の処理
		public void HandleCapacityOverFixing(bool fromResult = false)
		{ 
			// When over capacity, auto banishment runs first and its callback checks again: still
			// over opens the fixing window, otherwise the normal HUD path runs. The return keeps
			// ShowHudEnumerator from also starting here.
			if (InventoryModel.IsCharacterCountAboveCapacity())
			{
				HudManager.HideHeader();
				AutoBanishment.ProcessBeforeCapacityOverFixing.Execute(gameObject, gameObject.GetComponentInParent<UIRoot>().gameObject, BackgroundColorFilter.BgFilterType.WARFIELD, delegate
				{
					if (InventoryModel.IsCharacterCountAboveCapacity())
					{
						ShowCapacityOverFixingWindow();
					}
					else
					{
						StartCoroutine(ShowHudEnumerator(fromResult));
					}
				});

				return;
			}

			StartCoroutine(ShowHudEnumerator(fromResult));
		}

		void ShowCapacityOverFixingWindow()
		{
			CapacityOverFixingWindow overFixingWindow = GameDialogFactory.OpenDialog<CapacityOverFixingWindow>(GetComponentInParent<UIRoot>().gameObject, capacityOverDialogPrefab);
            overFixingWindow.BgColorFilterActive = true;
            overFixingWindow.BgColorFilterType = ShopDialog.BgFilterType.WARFIELD;

			// If the window was fixed, the HUD path runs with fromResult defaulting to false;
			// otherwise the player is sent to the city scene.
			overFixingWindow.OnDialogCloseAction += delegate
            {
                if (overFixingWindow.IsFixed)
                {
                    StartCoroutine(ShowHudEnumerator());
                }
                else
                {
                    SceneSwitcher.SwitchScene(Common.Scenes.City);
                }
            };
		}

		IEnumerator ShowHudEnumerator(bool fromResult = false)
		{
			// A null parameter, or FromDeckOrganize null or false, falls to the full top layout;
			// only an explicit true restores the confirmation layout.
			ChallengeWarFieldSceneParameter param = GetSceneParameter();
			if (param != null && false != param.FromDeckOrganize.GetValueOrDefault())
			{
				int waitCount = 0;

				waitCount++;
				// Waits for the fixed background before showing confirmation content, then shows
				// both header and footer in confirmation mode.
				ShowFixedContent(delegate {
					waitCount--;
				});

				while (waitCount > 0) {
					// 背景表示が完了するまで待つ
					yield return null;
				}

				if (enterConfirmationController != null)
				{
					enterConfirmationController.ShowContent();
				}
				HudManager.Footer.SetSceneParameter(Scenes.ChallengeWarField, new ChallengeWarFieldSceneParameter(true));
				HudManager.ShowFooter(HudMode.ChallengeWarFieldConfirmation);
				HudManager.ShowHeader (HudMode.ChallengeWarFieldConfirmation);
				HistoryManager.PushBackableElem(this);
			}
			else
			{
				// Show is not awaited; the header and footer appear immediately in top mode.
				Show(fromResult, null);
				HudManager.ResetAnchors();
				HudManager.ShowHeader(HudMode.ChallengeWarFieldTop);
				HudManager.ShowFooter(HudMode.ChallengeWarFieldTop);
				HistoryManager.PushBackableElem(this);
			}
		}

		ChallengeWarFieldSceneParameter GetSceneParameter()
		{
			return SceneSwitcher.GetAndDestroyParam<ChallengeWarFieldSceneParameter>();
		}

		// NOTE: IBackKeyAcceptable
		public void Back()
		{
			// Pops this element from the back history, then leaves through the footer's city
			// button action.
			HistoryManager.PopBackableElem();
			HudManager.Footer.OnClickGoToCityButton();
		}

		public void OnClickRewardButton()
		{
			ShowReward();
		}

		void ShowReward()
		{
			StartCoroutine(ShowRewardRoutine());
		}

		IEnumerator ShowRewardRoutine() {
			// Defaults to Friends when there is no ranking view or it has no current mode; any
			// mode other than Friends maps to the World reward mode.
			ChallengeWarFieldRankingUIMode? rankingMode = ChallengeWarFieldRankingUIMode.Friends;
			if (rankingView != null)
			{
				if (rankingView.CurrentMode != null)
				{
					rankingMode = rankingView.CurrentMode;
				}
			}
			ChallengeWarFieldRewardUIMode rewardMode = (rankingMode.Value == ChallengeWarFieldRankingUIMode.Friends ? ChallengeWarFieldRewardUIMode.Friends : ChallengeWarFieldRewardUIMode.World);
			if (rewardViewPrefab == null) {
				rewardViewPrefab = Resources.Load(rewardViewPrefabPath, typeof(GameObject)) as GameObject;
			}
			GameObject rewardViewGO = (GameObject)NGUITools.AddChild(transform.parent.gameObject, rewardViewPrefab);
			ChallengeWarFieldRewardView rewardView = rewardViewGO.GetComponent<ChallengeWarFieldRewardView>();
			// Both reward lists are components on the same object as the reward view and are
			// initialized from the same master entry.
			var rankingRewardList=rewardView.GetComponent<ChallengeWarFieldRankingRewardList>();
			var scoreRewardList=rewardView.GetComponent<ChallengeWarFieldScoreRewardList>();

			rankingRewardList.Initialize(challengeWarFieldMaster);
			scoreRewardList.Initialize(challengeWarFieldMaster);

			// The close callback restores the HUD and destroys the detail view and the cut scene
			// object, so the next opening recreates both.
			rewardView.Initialize(schedule,      delegate {
				HudManager.ShowFooter(HudMode.ChallengeWarFieldTop);
				HudManager.Header.SetMode(HudMode.NonCity);
				HudManager.ShowHeader(HudMode.ChallengeWarFieldTop);

				if (detailViewGO != null)
				{
					Destroy(detailViewGO);
				}

                if (cutSceneObject != null)
				{
					Destroy(cutSceneObject);
				}
			});
			rewardView.ClickEnterConditionDetailButton += delegate {
				ShowEnterConditionDetail(rewardView);
			};

			// Plays whatever the cutScene field holds at tap time; SetTutorialCutScene fills it
			// only after the show below completes.
			rewardView.ClickTutorialButton += delegate 
                {
                    PlayCutScene(cutScene,null);
            };


			int waitCount = 0;

			// The footer and header hides are awaited only when each is active, together with the
			// reward view's own show.
			if (HudManager.Footer.gameObject.activeInHierarchy)
			{
				waitCount++;
				HudManager.HideFooter(delegate{
					waitCount--;
				});
			}

			if (HudManager.Header.gameObject.activeInHierarchy)
			{
				waitCount++;
				HudManager.HideHeader(delegate{
					waitCount--;
				});
			}

			waitCount++;
			rewardView.Show(rewardMode, delegate {
				waitCount--;
			});

			while (waitCount > 0) {
				yield return null;
			}

            // A new cut scene object is instantiated each time the reward view finishes opening;
            // the close callback destroys it.
            SetTutorialCutScene();
		}

		void ShowEnterConditionDetail(ChallengeWarFieldRewardView rewardView) {
			StartCoroutine(ShowEnterConditionDetailRoutine(rewardView));
		}

		IEnumerator ShowEnterConditionDetailRoutine(ChallengeWarFieldRewardView rewardView) {
			// The reward view is hidden first, then the detail dialog is filled with the master
			// entry and the current and next theme lists.
			if (detailViewPrefab == null) {
				detailViewPrefab = Resources.Load(detailViewPrefabPath, typeof(GameObject)) as GameObject;
			}
			if (detailViewGO == null) {
				detailViewGO = (GameObject)NGUITools.AddChild(gameObject, detailViewPrefab);
			}

			int waitCount = 0;
			waitCount++;
			rewardView.Hide(delegate {
				waitCount--;
			});

			while (waitCount > 0) {
				yield return null;
			}

			var detailController = detailViewGO.GetComponent<ChallengeWarFieldDetailDialogController>();
			detailController.Initialize(challengeWarFieldMaster, currentThemeModel.GetThemes(), nextThemeModel.GetThemes());
			detailController.ShowFilter();
			// The reward button brings the reward view back and hides the detail filter only after
			// the reward view has finished showing.
			detailController.RewardButtonTap += delegate {
				OnEnterConditionDetailClosed(rewardView, detailController.HideFilter);
			};

			// Closing from the detail dialog destroys the cut scene object and then closes the
			// reward view through its own close action.
			detailController.CloseButtonTap += delegate{
                if (cutSceneObject != null)
				{
					Destroy(cutSceneObject);
				}

				rewardView.OnClickCloseButton();
			};


			detailController.TutorialButtonTap += delegate 
                {
                    PlayCutScene(cutScene,null);
            };

			waitCount++;
			detailController.Show(delegate {
				waitCount--;
			});

			while (waitCount > 0) {
				yield return null;
			}

		}

		void OnEnterConditionDetailClosed(ChallengeWarFieldRewardView challengeWarFieldRewardView, Action callback = null) {
			StartCoroutine(OnCloseEnterConditionDetailRoutine(challengeWarFieldRewardView, callback));
		}

		IEnumerator OnCloseEnterConditionDetailRoutine(ChallengeWarFieldRewardView challengeWarFieldRewardView, Action callback = null) {
			// The reward view's AnimatedAlpha is set fully opaque before it is shown again.
			challengeWarFieldRewardView.gameObject.GetComponent<AnimatedAlpha>().alpha = 1.0f;

			int waitCount = 0;
			waitCount++;
			challengeWarFieldRewardView.Show(delegate {
				waitCount--;
			});

			while (waitCount > 0) {
				yield return null;
			}

			if (callback != null) {
				callback();
			}

		}

		/// <summary>
		/// Forwards fromResult to the ranking controller and calls the callback only when one was
		/// given.
		/// </summary>
		void ShowRanking(bool fromResult, Action callback) {
			topRankingController.ShowRanking(delegate {
				if (callback != null) {
					callback();
				}
			}, fromResult);
		}

		void HideRanking(Action callback) {
			topRankingController.HideRanking(delegate {
				if (callback != null) {
					callback();
				}
			});
		}


		/// <summary>
		/// The prefab is cached after the first load. The cut scene object is parented to the
		/// UIRoot's parent, initialized with the Tutorial layer, and left inactive until
		/// PlayCutScene.
		/// </summary>
		void SetTutorialCutScene()
		{
            if (cutScenePrefab == null)
            {
                cutScenePrefab = Resources.Load("Prefabs/CutScene/CutScene") as GameObject;
            }

            cutSceneObject = GameObject.Instantiate(cutScenePrefab) as GameObject;
            cutSceneObject.transform.parent = gameObject.GetComponentInParent<UIRoot>().transform.parent;
            cutSceneController = cutSceneObject.GetComponent<CutSceneController>();
            cutSceneController.Initialize(LayerMask.NameToLayer("Tutorial"));
            cutSceneController.gameObject.SetActive(false);

            var builder = new CutSceneBuilder<TutorialCutSceneShotMaster, global::Landetix.Model.Tutorial.CutScene>();
            cutScene = builder.BuildCutSceneByCutSceneID(TutorialCutSceneID);
        }

        /// <summary>
        /// The cutScene parameter shadows the field of the same name. The controller is activated
        /// and set fully opaque with a zero-duration TweenAlpha, then deactivated when playback
        /// ends, before the callback runs.
        /// </summary>
        public void PlayCutScene(ICutScene cutScene,Action callback)
        {
            cutSceneController.gameObject.SetActive(true);
            TweenAlpha.Begin(cutSceneController.gameObject, 0f, 1f);

            cutSceneController.PlayCutScene(cutScene,delegate {
                cutSceneController.gameObject.SetActive(false);

                if(callback != null){
                    callback();
                }
            });

        }


		/// <summary>
		/// Loops without end; Unity stops the coroutine when this behaviour is disabled or
		/// destroyed.
		/// </summary>
		IEnumerator UpdateRemainingTimeRoutine()
		{
			while (true)
			{
				UpdateRemainingTime();
				yield return new WaitForSeconds(1);
			}
		}

		/// <summary>
		/// A close date already reached shows zeros. Otherwise, for 1 day 3 h 20 min 45 s left, the
		/// label receives 1, 3 and 20, and the seconds are dropped. Local time is used here, while
		/// the ready-button checks use Unix seconds.
		/// </summary>
		void UpdateRemainingTime()
		{
			var closeDate = this.schedule.CloseDate;
			var now = DateUtil.LocalDateTime();

			if(closeDate <= now)
			{
				remainingTimeLabel.text = string.Format(remainingTimeLabelFormat, 0, 0, 0);
			}
            else
            {
				var timeSpan = closeDate.Subtract(now);
				remainingTimeLabel.text = string.Format(remainingTimeLabelFormat, (int)timeSpan.Days, (int)timeSpan.Hours, (int)timeSpan.Minutes);
			}

		}

	}
}
