/*
 * Prepares the war field top screen in a coroutine while touch is blocked. It picks the field
 * entry open at the current time and the next one by opening time, starts that field's BGM, and
 * builds the theme, deck, auto-deck and help-item data. It then hands this data to the top
 * controller and the entry confirmation controller. Initialize must run before Process, because
 * ProcessRoutine uses both controllers set there. The entry, user, theme, deck and auto-deck
 * models are kept in fields so the first-visit routine can read them. The visit time is stored
 * only after that routine, so its check still sees the previous visit.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.ChallengeWarField.Controller.Result;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;
using Landetix.HadoopLogs;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.Deck;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Scene
{
	/// <summary>
	/// 合戦場初期化クラス
	/// </summary>
	public class ChallengeWarFieldInitializer : GameBehaviour
	{
		#region 定数
		/// <summary>
		/// Guard and Unguard must use this same key, or the touch block set at the start of
		/// ProcessRoutine is not released.
		/// </summary>
		private const string TouchGuardKey = "ChallengeWarFieldInitializer.Guard";
		#endregion

		#region フィールド
		private UserChallengeWarFieldModel userChallengeWarFieldModel;
		private UserDeckModel userDeckModel;
		private UserModel userModel;
		private ChallengeWarFieldMasterEntry challengeWarFieldMaster;
		private ChallengeWarFieldThemeModel currentThemeModel;
		private AutoDeckModel autoDeckModel;
		private ChallengeWarFieldTopController topController;
		private ChallengeWarFieldEnterConfirmationController enterConfirmationController;
		#endregion

		/// <summary>
		/// トップとバッグポップアートコントローラをセットする
		/// </summary>
		/// <param name="topController">トップ画面コントローラ</param>
		/// <param name="enterConfirmationController">バッグ確認ポップアップコントローラ</param>
		public void Initialize(ChallengeWarFieldTopController topController, ChallengeWarFieldEnterConfirmationController enterConfirmationController)
		{
			this.topController = topController;
			this.enterConfirmationController = enterConfirmationController;
		}

		/// <summary>
		/// 処理を実行
		/// </summary>
		/// <param name="fromResult">トップへの遷移がリザルトからきたか</param>
		/// <param name="onComplete">完了コールバック</param> 
		public void Process(bool fromResult, System.Action onComplete)
		{
			StartCoroutine(ProcessRoutine(fromResult, onComplete));
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="fromResult">トップへの遷移がリザルトからきたか</param>
		/// <param name="onComplete">終了コールバック</param>
		private IEnumerator ProcessRoutine(bool fromResult, System.Action onComplete)
		{
			TouchGuardManager.Guard(TouchGuardKey);

			// Sets up the first-time tutorial for this screen before any data is built; the
			// tutorial is advanced with TryProgress near the end of ProcessRoutine.
			TeldaRel.Singleton<TutorialDirector>.Instance.PrepareFirstTime(TutorialID.FirstChallengeWarFieldTop);

			userChallengeWarFieldModel = new UserChallengeWarFieldBuilder().Build();

			var timeType = typeof(ChallengeWarFieldMaster);
			var masterDao = HeapManager.Get(timeType.ToString()) as ChallengeWarFieldMaster;
			// The result of UnixTime is divided by 1000 to give the seconds value that every
			// master OpenedAt, ClosedAt and CountedAt below is compared with.
			var currentTimeInSec = DateUtil.UnixTime() / 1000;
			// Matches an entry with OpenedAt <= now <= CountedAt, written as !(CountedAt < now) so
			// the boundary second counts. For example, OpenedAt 100 and CountedAt 200 match at now
			// 150 and at 200, but not at 201.
			challengeWarFieldMaster =
				masterDao.GetFirstMatchedEntry<ChallengeWarFieldMasterEntry>((obj) => obj.OpenedAt <= currentTimeInSec && !(obj.CountedAt < currentTimeInSec));
			// With no entry for the current time, initialization stops here by throwing, so no
			// later step has to handle a missing field.
			if (challengeWarFieldMaster == null) { throw new System.Exception("challengeWarFieldMaster cannot be null!!!"); }
			// Candidates for the next field open strictly after the current one's CountedAt. After
			// the ascending sort on OpenedAt, the earliest one is taken: with OpenedAt 300 and
			// 250, the entry at 250 wins. If there are no candidates, the next field stays null.
			var nextChallengeWarFieldMasters = masterDao.GetAllMatchedEntry<ChallengeWarFieldMasterEntry>((obj) => obj.OpenedAt > challengeWarFieldMaster.CountedAt);
			var nextChallengeWarFieldMaster = null as ChallengeWarFieldMasterEntry;
			if (nextChallengeWarFieldMasters.Count > 0) {
				nextChallengeWarFieldMasters.Sort((entryA, entryB) => { return entryA.OpenedAt.CompareTo(entryB.OpenedAt); });
				nextChallengeWarFieldMaster = nextChallengeWarFieldMasters[0];
			}

			//	合戦場BGM取得
			var bankName = challengeWarFieldMaster.BankName;
			var eventName = challengeWarFieldMaster.EventName;
			var audioController = this.gameObject.GetComponent<ChallengeWarFieldAudioController>();
			audioController.Initialize(bankName, eventName);
			audioController.PlayBgm(null);

			currentThemeModel = new ChallengeWarFieldThemeModel(challengeWarFieldMaster);

			var nextThemeModel = null as ChallengeWarFieldThemeModel;
			if (nextChallengeWarFieldMaster != null) { nextThemeModel = new ChallengeWarFieldThemeModel(nextChallengeWarFieldMaster); }

			// True only between closing and counting, when ClosedAt < now <= CountedAt. For
			// example, with ClosedAt 180 and CountedAt 200, now 190 gives true, while now 170
			// gives false.
			var isCounting = challengeWarFieldMaster.ClosedAt < currentTimeInSec && !(challengeWarFieldMaster.CountedAt < currentTimeInSec);

			// キャッシュを取得しておく
			var resourceCache = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache;

			//	合戦場トップ初期化
			topController.Initialize(
				enterConfirmationController,
				userChallengeWarFieldModel,
				challengeWarFieldMaster,
				currentThemeModel,
				nextThemeModel,
				isCounting,
				resourceCache
			);

			//	タイムライン作成
			var timeLine = new TimeLine();

			//	ヘルプアイテムのマスタ取得
			var helpItemMasterType = typeof(ChallengeWarFieldHelpItemMaster);
			var helpItemMasterDao = HeapManager.Get(helpItemMasterType.ToString()) as ChallengeWarFieldHelpItemMaster;
			// Keeps the help items open right now (OpenedAt <= now <= ClosedAt) and orders them by
			// Type ascending before they go to the confirmation popup.
			var challengeWarFieldHelpItemMasters = helpItemMasterDao.GetAllMatchedEntry<ChallengeWarFieldHelpItemMasterEntry>((obj) => obj.OpenedAt <= currentTimeInSec && !(obj.ClosedAt < currentTimeInSec));
			challengeWarFieldHelpItemMasters.Sort(
				(entryA, entryB) => {
					return entryA.Type.CompareTo(entryB.Type);
				}
			);

			//	攻めるキャラの一覧をバッグから取得
			var userCharacters = new UserCharacterBuilder().BuildAllAllowedInDeck();

			// テーマ固有の追加情報を構築する
			yield return StartCoroutine( currentThemeModel.ExtraFeatureBuild(userCharacters, null) );

			//	ユーザデッキモデル
			userDeckModel = new UserDeckModelBuilder().BuildByID(DeckConst.ChallengeWarFieldDeckId, null);

			userModel = ModelFacade.Get<UserModel>();

			//	オートデッキ
			autoDeckModel = new AutoDeckModel(userDeckModel, userCharacters, currentThemeModel, userModel.DeckCostMax);

			//	バックポップ初期化
			enterConfirmationController.gameObject.SetActive(true);
			// The popup receives the same master, theme and resource cache as the top controller,
			// plus the auto-deck, the sorted help items and a new TimeLine.
			enterConfirmationController.Initialize(
				userChallengeWarFieldModel,
				userDeckModel,
				challengeWarFieldMaster,
				currentThemeModel,
				autoDeckModel,
				challengeWarFieldHelpItemMasters,
				resourceCache,
				timeLine,
				isCounting
			);

			//	初回の自動編成
			yield return StartCoroutine(AutoOrganizeAtFirstVisitRoutine());
			
			//訪れた時刻を記録
			userChallengeWarFieldModel.LastVisitedAt = currentTimeInSec;

			//送信ログ生成
			var log  = ChallengeWarFieldTopPageViewLog.Create(challengeWarFieldMaster);
			
			//送信
			log.Send();
			
			topController.HandleCapacityOverFixing(fromResult);
			
			TeldaRel.Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.LandetixCwfEnEnter, null);

			// onComplete runs before Unguard, so touch stays blocked while the callback executes.
			onComplete();

			TouchGuardManager.Unguard(TouchGuardKey);

			yield break;
		}

		/// <summary>
		/// 初回の自動編成を行う
		/// </summary>
		private IEnumerator AutoOrganizeAtFirstVisitRoutine()
		{
			// Reorganizes the deck automatically when the current field opened after the last
			// recorded visit, or when the deck exceeds the theme's rarity limit. With OpenedAt
			// 100, LastVisitedAt 90 triggers it; LastVisitedAt 150 triggers it only on the rarity
			// check. The popup's deck view is then refreshed to show the new deck.
			if(challengeWarFieldMaster.OpenedAt > userChallengeWarFieldModel.LastVisitedAt || currentThemeModel.IsGetCurrentDeckTotalRarityLimitOver(userDeckModel)) {
				yield return StartCoroutine(autoDeckModel.autoOrganize());
				enterConfirmationController.UpdateDeckView();
			}
			yield break;
		}
	}
}
