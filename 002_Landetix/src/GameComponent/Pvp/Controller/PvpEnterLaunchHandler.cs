/*
 * Builds the PvP top screen and plays its entry sequence. Initialize runs only once. It stores the
 * resource cache and loading indicator and finds data interfaces on child components. It then
 * initializes controllers parent before child, links the two battle-power recovery item
 * controllers to each other, and deactivates the effect and preparation widgets. Execute closes
 * the loading indicator and starts the background. It then takes one of three entry paths (after
 * battle, first visit with a title cut-in, or a flag-count cut-in) and waits for that path and the
 * background. Finally it starts the header battle power and may run the opponents-updated handler,
 * all under a touch guard.
 */
using System;
using System.Collections;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Library.Resource;
using UnityEngine;
using Landetix.Model.Inventory;
using System.Linq;
using Landetix.GameComponent.Pvp.UI;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpEnterLaunchHandler : GameBehaviour, IPvpEnterLaunchHandler
	{
		private PvpUIRootController uiRootController;
		private PvpOpponentSelectionHeaderController opponentSelectionHeaderController;
		private PvpOpponentSelectionFooterController opponentSelectionFooterController;
		private PvpUserRatingGradeChangeCutInController userRatingGradeChangeCutInController;
		private PvpNextPointRangeRewardController nextPointRangeRewardController;
		private PvpNextRewardIconController nextRewardIconController;
		private PvpFlagFieldRootController flagFieldRootController;
		private PvpFlagFieldWidgetController flagFieldWidgetController;
		private PvpUserPointController userPointController;
		private PvpUserRatingController userRatingController;
		private PvpHeaderBattlePowerController headerBattlePowerController;
		private PvpVignettingController vignettingController;
		private PvpFlagCountCutInController flagCountCutInController;
		private PvpOpponentLayoutPatternCollectionController opponentLayoutPatternCollectionController;
		private LoadingIndicator loadingIndicator;
		private IResourceCache resourceCache;
		
		/// <summary>
		/// This flag is set only at the very end of Initialize. If an exception stops setup
		/// partway, the next call runs the whole setup again.
		/// </summary>
		private bool isInitialized = false;
		private readonly string touchGuardKey = "PvpEnterLaunchHandler.Execute";
		
		/// <summary>
		/// Only the first completed call takes effect: the arguments of any later call are ignored,
		/// including its resourceCache and loadingIndicator.
		/// </summary>
		public void Initialize(IResourceCache resourceCache, LoadingIndicator loadingIndicator)
		{
			if(isInitialized == true) return;
			
			//	よく参照するためにキャッシュ
			this.resourceCache = resourceCache;
			this.loadingIndicator = loadingIndicator;
			
			//	各Controller/Scriptから必要なデータのInterfaceを引っ張ってくる
			var user = GetComponentInChildren(typeof(IPvpUser)) as IPvpUser;
			var userSetting = GetComponentInChildren(typeof(IPvpUserSetting)) as IPvpUserSetting;
			var userRating = GetComponentInChildren(typeof(IPvpUserRating)) as IPvpUserRating;
			var userStatus = GetComponentInChildren(typeof(IPvpUserStatus)) as IPvpUserStatus;
			var title = GetComponentInChildren(typeof(IPvpTitle)) as IPvpTitle;
			var webViewSetting = GetComponentInChildren(typeof(IPvpWebViewSetting)) as IPvpWebViewSetting;
			
			//	各Controllerの初期化。
			//	親から子へ、同じ階層であれば上から下へ。
			//	なぜならば。独立した子が先にInitializeされれば
			//	それを親が加工してまた子に渡すような
			//	「ねずみ算式初期化」を避けられるからだ
			
			//--背景元1、演出元1--
			uiRootController = GetComponentInChildren<PvpUIRootController>();
			
			//	フラグカットイン用VFX
			flagFieldRootController = GetComponentInChildren(typeof(PvpFlagFieldRootController)) as PvpFlagFieldRootController;
			flagFieldRootController.Initialize();
			// The flag field starts out hidden here and is also deactivated in the shutdown block
			// at the end.
			flagFieldRootController.Visible = false;
			
			//	ビネッティング
			vignettingController = GetComponentInChildren(typeof(PvpVignettingController)) as PvpVignettingController;
			vignettingController.Initialize();
			vignettingController.Visible = false;
			
			//	ユーザーランクアップ演出
			userRatingGradeChangeCutInController = GetComponentInChildren<PvpUserRatingGradeChangeCutInController>();
			userRatingGradeChangeCutInController.Initialize();
			
			//	旗カットイン
			flagCountCutInController = GetComponentInChildren<PvpFlagCountCutInController>();
			
			//--背景先1--
			
			//	タイトル
			var pvpTitleController = GetComponentInChildren<PvpTitleController>();
			pvpTitleController.Initialize(title);
			
			//	戦闘力
			headerBattlePowerController = GetComponentInChildren<PvpHeaderBattlePowerController>();
			headerBattlePowerController.Initialize(user);
			
			//	バトル回数
			var battleCountController = GetComponentInChildren<PvpBattleCountController>();
			battleCountController.Initialize(userStatus);
			// The count is computed now but kept hidden. PvpEnterBattlePreparationHandler shows it
			// only when the win streak is zero.
			battleCountController.UpdateCount();
			battleCountController.Visible = false;
			
			//	連勝数
			var consecutiveWinCountController = GetComponentInChildren<PvpConsecutiveWinCountController>();
			consecutiveWinCountController.Initialize(userStatus);
			consecutiveWinCountController.UpdateCount();
			// The streak count stays hidden until PvpEnterBattlePreparationHandler plays its
			// effect.
			consecutiveWinCountController.Visible = false;
			
			//	対戦相手一覧のヘッダー
			opponentSelectionHeaderController = GetComponentInChildren<PvpOpponentSelectionHeaderController>();
			opponentSelectionHeaderController.Initialize();
			
			//	対戦相手決定ボタン
			var decideOpponentButtonController = GetComponentInChildren(typeof(PvpDecideOpponentButtonController)) as PvpDecideOpponentButtonController;
			decideOpponentButtonController.Initialize();
			
			//	対戦相手一覧のフッター
			opponentSelectionFooterController = GetComponentInChildren<PvpOpponentSelectionFooterController>();
			opponentSelectionFooterController.Initialize();

			//	PVPポイント
			userPointController = GetComponentInChildren<PvpUserPointController>();
			userPointController.Initialize(userStatus);
			
			//	ランク
			userRatingController = GetComponentInChildren<PvpUserRatingController>();
			userRatingController.Initialize(userRating, userStatus);
			
			//	次の報酬
			nextRewardIconController = GetComponentInChildren<PvpNextRewardIconController>();
			nextPointRangeRewardController = GetComponentInChildren<PvpNextPointRangeRewardController>();
			// The reward range controller takes the icon owned by nextRewardIconController, so the
			// icon controller has to be looked up first.
			nextPointRangeRewardController.Initialize(nextRewardIconController.RewardItemIcon);
			
			//	ウェブビューボタン(遊び方)
			var howToPlayWebViewCloseButtonController = GetComponentInChildren<PvpHowToPlayButtonController>();
			howToPlayWebViewCloseButtonController.Initialize(userStatus, webViewSetting.HowToPlayUrl);
			
			//	ウェブビューボタン(ランキング報酬)
			var rankingRewardsButtonController = GetComponentInChildren<PvpRankingRewardsButtonController>();
			rankingRewardsButtonController.Initialize(webViewSetting.RankingRewardsUrl);
			
			//	スキップ設定ボタン
			var battleSkipSettingButtonController = GetComponentInChildren(typeof(PvpBattleSkipSettingButtonController)) as PvpBattleSkipSettingButtonController;
			battleSkipSettingButtonController.Initialize(userSetting);
			
			//--演出先1--
			flagFieldWidgetController = GetComponentInChildren(typeof(PvpFlagFieldWidgetController)) as PvpFlagFieldWidgetController;
			flagFieldWidgetController.Initialize();
			
			//	対戦相手の選択解除ボタン
			var deselectOpponentUnitIconButtonController = GetComponentInChildren(typeof(PvpDeselectOpponentUnitIconButtonController)) as PvpDeselectOpponentUnitIconButtonController;
			deselectOpponentUnitIconButtonController.Initialize();
			
			//	ユーザーの武将アイコン
			var userUnitIconController = GetComponentInChildren(typeof(PvpUserUnitIconController)) as PvpUserUnitIconController;
			userUnitIconController.Initialize(resourceCache);
			
			//	ユーザーの武将
			var unitIconController = (user as Component).GetComponentInChildren(typeof(IPvpUnit)) as IPvpUnit;
			userUnitIconController.Setup(unitIconController);
			
			//	リザルト演出（対戦相手）
			var resultOpponentLayoutController = GetComponentInChildren(typeof(PvpResultOpponentLayoutController)) as PvpResultOpponentLayoutController;
			resultOpponentLayoutController.Initialize(resourceCache);
			
			//	対戦相手の配置パターン
			opponentLayoutPatternCollectionController = GetComponentInChildren(typeof(PvpOpponentLayoutPatternCollectionController)) as PvpOpponentLayoutPatternCollectionController;
			var opponentCollection = GetComponentInChildren(typeof(IPvpOpponentCollection)) as IPvpOpponentCollection;
			opponentLayoutPatternCollectionController.Initialize(opponentCollection, resourceCache);
			
			//	バトル準備の対戦相手
			var selectedOpponentController = GetComponentInChildren(typeof(PvpSelectedOpponentController)) as PvpSelectedOpponentController;
			selectedOpponentController.Initialize(userStatus:userStatus, resourceCache:resourceCache);
			
			//	バトル準備の自分
			var userUnitController = GetComponentInChildren(typeof(PvpUserUnitController)) as PvpUserUnitController;
			userUnitController.Initialize(user, resourceCache);
			
			//	バトル準備演出へのバトル力
			var battlePreparationBattlePowerController = GetComponentInChildren<PvpBattlePreparationBattlePowerController>();
			battlePreparationBattlePowerController.Initialize(user);
			// This panel starts out hidden, and PvpEnterBattlePreparationHandler calls Show on it.
			battlePreparationBattlePowerController.Hide();
			
			//	バトル準備演出のビジュアル
			var battlePreparationBackgroundController = GetComponentInChildren(typeof(PvpBattlePreparationBackgroundController)) as PvpBattlePreparationBackgroundController;
			battlePreparationBackgroundController.Initialize(user);

			//Battle power recover items
			var recoverBattlePowerController = GetComponentInChildren(typeof(PvpRecoverBattlePowerButtonController)) as PvpRecoverBattlePowerButtonController;
			recoverBattlePowerController.Initialize(user);
			
			// Each recovery item controller is matched to an inventory item by comparing
			// RecoverAmount. If no controller matches, Array.Find returns null and the Initialize
			// call below throws. If two controllers share an amount, the first one found is used.
			var userItemCollection = (user as Component).GetComponentInChildren(typeof(IPvpUserItemCollection)) as IPvpUserItemCollection;
			var recoverBattlePowerItemControllers = GetComponentsInChildren<PvpRecoverBattlePowerItemController>();
			var recoveryBattlePowerItem1 = userItemCollection.FindBattlePowerRecoverItemByItemType(InventoryItemType.BattlePowerRecoverItem1);
			var recoveryBattlePowerItem3 = userItemCollection.FindBattlePowerRecoverItemByItemType(InventoryItemType.BattlePowerRecoverItem3);
			var recoverBattlePowerItemController1 = Array.Find(recoverBattlePowerItemControllers, 
			                                                   eachRecoverBattlePowerItemController=>eachRecoverBattlePowerItemController.RecoverAmount == recoveryBattlePowerItem1.RecoverAmount);
			var recoverBattlePowerItemController3 = Array.Find(recoverBattlePowerItemControllers,
			                                                   eachRecoverBattlePowerItemController=>eachRecoverBattlePowerItemController.RecoverAmount == recoveryBattlePowerItem3.RecoverAmount);
			// Each item controller gets the other one as its partner, along with the shared
			// preparation battle-power controller. Because of these cross-references, both lookups
			// must finish before either Initialize call.
			recoverBattlePowerItemController1.Initialize(recoveryBattlePowerItem1, recoverBattlePowerItemController3, battlePreparationBattlePowerController);
			recoverBattlePowerItemController3.Initialize(recoveryBattlePowerItem3, recoverBattlePowerItemController1, battlePreparationBattlePowerController);
			
			// バトルボタンへパラメータを渡す
			var battleButtonControllers = GetComponentsInChildren<PvpBattleButtonController>();
			// Every battle button is given the same user.
			Array.ForEach(battleButtonControllers, 
			              (eachBattleButtonController) => eachBattleButtonController.Initialize(user));
			
			//	バトル準備のフッター
			var battlePreparationFooterController = GetComponentInChildren(typeof(PvpBattlePreparationFooterController)) as PvpBattlePreparationFooterController;
			battlePreparationFooterController.Initialize(user);
			
			//	バトルロググループのController
			var resultRootController = GetComponentInChildren(typeof(PvpBattleLogRootController)) as PvpBattleLogRootController;
			resultRootController.Initialize(resourceCache);
			
			//	演出先はオフにしておく
			flagCountCutInController.Active = false;
			flagFieldRootController.Active = false;
			opponentSelectionHeaderController.Active = false;
			opponentSelectionFooterController.Active = false;
			flagFieldWidgetController.Active = false;
			opponentLayoutPatternCollectionController.Active = false;
			selectedOpponentController.Active = false;
			userUnitController.Active = false;
			battlePreparationBackgroundController.Active = false;
			battlePreparationFooterController.Active = false;
			
			isInitialized = true;
		}

		/// <summary>
		/// Execute must follow a completed Initialize, because it relies on the cached controller
		/// fields.
		/// </summary>
		public IEnumerator Execute(IPvpUserRating userRating, bool isInitialVisit, bool isOpponentsUpdated, bool isRatingGradeChanged, bool isOpponentsExpired, bool isAfterBattle)
		{
			// Close the LoadingIndicator if it's still displayed.
			if(loadingIndicator != null)
			{
				// The reference is cleared after closing, so later Execute calls skip this block.
				loadingIndicator.Close();
				loadingIndicator = null;
			}
			TouchGuardManager.Guard(touchGuardKey);

			uiRootController.Visible = true;
			opponentSelectionHeaderController.Active = true;
			// The header and flag widget are made active but stay invisible during the entry
			// sequence.
			opponentSelectionHeaderController.Visible = false;
			flagFieldWidgetController.Active = true;
			flagFieldWidgetController.Visible = false;

			// 大陸などの背景を表示
			var backgroundUIRootController = GetComponentInChildren<PvpBackgroundUIRootController>();
			// The ShowBackground callback clears this flag, and every branch below waits on it
			// together with its own effect.
			var showingBackground = true;
			backgroundUIRootController.ShowBackground(() => showingBackground = false);
			
			// In case the user is revisiting in-game from the result screen
			if (isAfterBattle)
			{
				userPointController.ShowLastPoint();
				userRatingController.ShowLastRating();

				while (showingBackground)
					yield return null;
			}
			else
			{
				GetComponent<PvpAudioController>().PlayBgm(audioResource: "PvpBGM", assetName: "BGM");
				if (isInitialVisit)
				{
					var title = GetComponentInChildren(typeof(IPvpTitle)) as IPvpTitle;
					var cutInPrefab = Resources.Load<GameObject>("Prefabs/Pvp/PvpTitleCutIn");
					// The title cut-in is created from a Resources prefab under the UI root. The
					// loop ends when the cut-in object has been destroyed (Unity's == treats a
					// destroyed object as null) and the background has finished.
					var cutInGO = NGUITools.AddChild(uiRootController.gameObject, cutInPrefab);
					cutInGO.GetComponent<PvpTitleCutInController>().Initialize(title.TitleTexturePath, resourceCache);

					while (cutInGO != null || showingBackground)
						yield return null;
				}
				else
				{
					//	フラグをカットイン表示
					var userStatus = GetComponentInChildren(typeof(IPvpUserStatus)) as IPvpUserStatus;
					flagCountCutInController.Active = true;
					// The flag cut-in is set up with the user's current point.
					flagCountCutInController.Setup(userStatus.Point);
					var eventTopTransition = GetComponentInChildren<PvpEventTopTransition>();
					var playingFlagCutIn = true;
					eventTopTransition.FlagCountCutin(() => playingFlagCutIn = false);
					while(playingFlagCutIn || showingBackground) yield return null;
				}

				// Both non-battle paths show the current point, but only the last rating.
				userPointController.ShowCurrentPoint();
				userRatingController.ShowLastRating();
			}

			// The flag cut-in object is destroyed on every path, including the paths where it was
			// never activated.
			Destroy(flagCountCutInController.gameObject);
			headerBattlePowerController.Active = true;
			headerBattlePowerController.Visible = true;
			headerBattlePowerController.StartUpdatingBattlePower();

			//	対戦相手を更新するハンドラを呼ぶ
			if(!isInitialVisit && isOpponentsUpdated)
			{
				Debug.Log("Opponents updated");
				var handler = GetComponentInChildren(typeof(IPvpOpponentsUpdatedHandler)) as IPvpOpponentsUpdatedHandler;
				if(isRatingGradeChanged)
				{
					// Yielding on StartCoroutine makes Execute wait for the handler to finish
					// before input is released.
					yield return StartCoroutine(handler.Execute(PvpOpponentsUpdatedType.GradeChanged));
				}
				else if(isOpponentsExpired)
				{
					yield return StartCoroutine(handler.Execute(PvpOpponentsUpdatedType.Expired));
				}
				else
				{
					Debug.LogWarning("Opponents updated, but the reason was undefined!");
				}
			}
			
			// Input is released only after the entry sequence and any opponents-updated handler
			// have completed.
			TouchGuardManager.Unguard(touchGuardKey);
		}
	}
}
