/*
 * Runs the full-screen dialog shown between chains. It asks the player whether to go on to the
 * next chain or exit, plays the matching cut scene, and then hands control back through the
 * callbacks given to Show. Initialize must run first: it stores the score, life, round and chain
 * data and fills the character icons. Show stores the two choice callbacks and passes on to the
 * base Show, and PlayShow hands the stored data to the transition component and waits for its
 * intro. Button handlers and the Back override move between the chain question, the exit question
 * and the two cut scenes by swapping the onBack and onClickClose delegates. Each delegate is
 * cleared before it runs, so a repeated tap or back press is ignored until a new handler is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Score;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	/// <summary>
	/// Chain確認ダイアログControllerクラスです。
	/// </summary>
	public class ChainConfirmationDialogController : FullScreenModalController
	{
		#region DelegateVariables

		/// <summary>
		/// 次のチェインへ行くときに呼ばれるコールバック設定変数です。
		/// </summary>
		private System.Action onGoToNextChain = null;

		/// <summary>
		/// Exitするときに呼ばれるコールバック設定変数です。
		/// </summary>
		private System.Action onExit = null;

		/// <summary>
		/// 戻るときに呼ばれるコールバック設定変数です。
		/// </summary>
		private System.Action onBack = null;

		/// <summary>
		/// 閉じるときに呼ばれるコールバック設定変数です。
		/// </summary>
		private System.Action onClickClose = null;

		/// <summary>
		/// 隠しのトランジションコールバック設定変数です。
		/// </summary>
		private System.Action<System.Action> hideTransition = null;

		#endregion // DelegateVariables

		#region Variables

		#region SerializeFields

		/// <summary>
		/// 結果ユニットキャラクターアイコンControllerリストです。
		/// </summary>
		[SerializeField]
		private List<ResultUnitCharacterIconController> resultUnitCharacterIconControllers = null;

		/// <summary>
		/// はいButtonControllerです。
		/// </summary>
		[SerializeField]
		private ButtonController yesButtonController = null;

		/// <summary>
		/// いいえButtonControllerです。
		/// </summary>
		[SerializeField]
		private ButtonController noButtonController = null;

		/// <summary>
		/// ExitButtonControllerです。
		/// </summary>
		[SerializeField]
		private ButtonController exitButtonController = null;

		/// <summary>
		/// ExitキャンセルButtonControllerです。
		/// </summary>
		[SerializeField]
		private ButtonController cancelExitButtonController = null;

		/// <summary>
		/// チェインConfirmationDialogTransitionです。
		/// </summary>
		[SerializeField]
		private ChainConfirmationDialogTransition chainConfirmationDialogTransition = null;

		#endregion // SerializeFields

		#region Privates

		/// <summary>
		/// IWarFieldインターフェース変数です。
		/// </summary>
		private IWarField warField = null;
		
		/// <summary>
		/// WarFieldControllerです。
		/// </summary>
		private WarFieldController warFieldController = null;

		/// <summary>
		/// IWarFieldScoreインターフェース変数です。
		/// </summary>
		private IWarFieldScore score = null;
		
		/// <summary>
		/// 回復前のスロットID別ライフディクショナリです。
		/// </summary>
		private Dictionary<byte, uint> lifeBeforeRecoveryBySlotID = null;

		/// <summary>
		/// 回復後のスロットID別ライフディクショナリです。
		/// </summary>
		private Dictionary<byte, uint> lifeAfterRecoveryBySlotID = null;

		/// <summary>
		/// 現在のラウンドです。
		/// </summary>
		private uint currentRemainingRound = 0;

		/// <summary>
		/// 次回のラウンドです。
		/// </summary>
		private uint nextRemainingRound = 0;

		/// <summary>
		/// IWarFieldChainSettingインターフェース変数です。
		/// </summary>
		private IWarFieldChainSetting chainSetting = null;

		/// <summary>
		/// チェインカウントです。
		/// </summary>
		private uint chainCount = 0;

		/// <summary>
		/// チェイン等級です。
		/// </summary>
		private uint chainLevel = 0;

		/// <summary>
		/// チェインでも最後のレベルであるかどうかです。
		/// </summary>
		private bool isLastChainLevel = false;

		#endregion // Privates

		#endregion // Variables

		#region Properties

		/// <summary>
		/// 確認_要求チェインタッチGuardキープロパティです。
		/// このプロパティが表しているキーでタッチGuardをしておけば、
		/// この画面が強制終了のため消える時にタッチGuardが解除されます。
		/// </summary>
		private string ShowChainConfirmationTouchGuardKey {
			get {
				// GetInstanceID makes the key unique to this dialog instance, so guards held by
				// two dialogs never release each other. All four keys follow this pattern and are
				// released together in OnDestroy.
				return "ChainConfirmationDialogController.ShowConfirmation." + GetInstanceID();
			}
		}

		/// <summary>
		/// 確認_要求ExitチェインタッチGuardキープロパティです。
		/// このプロパティが表しているキーでタッチGuardをしておけば、
		/// この画面が強制終了のため消える時にタッチGuardが解除されます。
		/// </summary>
		private string ShowExitChainConfirmationTouchGuardKey {
			get {
				return "ChainConfirmationDialogController.ShowExitChainConfirmation." + GetInstanceID();
			}
		}

		/// <summary>
		/// 確認_要求チェインCutSceneタッチGuardキープロパティです。
		/// このプロパティが表しているキーでタッチGuardをしておけば、
		/// この画面が強制終了のため消える時にタッチGuardが解除されます。
		/// </summary>
		private string PlayChainCutSceneTouchGuardKey {
			get {
				return "ChainConfirmationDialogController.PlayChainCutSceneConfirmation." + GetInstanceID();
			}
		}

		/// <summary>
		/// 確認_要求Exit_CutSceneタッチGuardキープロパティです。
		/// このプロパティが表しているキーでタッチGuardをしておけば、
		/// この画面が強制終了のため消える時にタッチGuardが解除されます。
		/// </summary>
		private string PlayExitCutSceneTouchGuardKey {
			get {
				return "ChainConfirmationDialogController.PlayExitCutSceneConfirmation." + GetInstanceID();
			}
		}
		
		#endregion // Properties
		
		#region Methods

		/// <summary>
		/// 初期化を行います。
		/// </summary>
		/// <param name="userPlayer">IPlayerインターフェース</param>
		/// <param name="score">IWarFieldScoreインターフェース</param>
		/// <param name="lifeBeforeRecoveryBySlotID">回復前のスロットID別ライフディクショナリ</param>
		/// <param name="lifeAfterRecoveryBySlotID">回復後のスロットID別ライフディクショナリ</param>
		/// <param name="currentRemainingRound">現在のラウンド</param>
		/// <param name="nextRemainingRound">次回のラウンド</param>
		/// <param name="chainSetting">IWarFieldChainSettingインターフェース</param>
		/// <param name="chainCount">チェインカウント</param>
		/// <param name="chainLevel">チェイン等級</param>
		/// <param name="isLastChainLevel">チェインでも最後のレベルであるかどうか</param>
		/// <param name="resourceCache">IResourceCacheインターフェース</param>
		public void Initialize(
			IPlayer userPlayer,
			IWarFieldScore score,
			Dictionary<byte, uint> lifeBeforeRecoveryBySlotID,
			Dictionary<byte, uint> lifeAfterRecoveryBySlotID,
			uint currentRemainingRound,
			uint nextRemainingRound,
			IWarFieldChainSetting chainSetting,
			uint chainCount,
			uint chainLevel,
			bool isLastChainLevel,
			IResourceCache resourceCache)
		{
			Init();

			//縦も横にフルスクリーンにする
			var uiRectangle = GetComponent<UIRect>();
			// Anchors all four edges to the UIRoot with zero pixel offsets: relative 0 for left
			// and bottom, 1 for right and top. The widget therefore covers the whole root at any
			// resolution.
			uiRectangle.SetAnchor(GetComponentInParent<UIRoot>().transform);
			uiRectangle.leftAnchor.Set(0, 0);
			uiRectangle.rightAnchor.Set(1, 0);
			uiRectangle.bottomAnchor.Set(0, 0);
			uiRectangle.topAnchor.Set(1, 0);
			uiRectangle.UpdateAnchors();

			// These values are only stored here; nothing is drawn from them until PlayShow passes
			// them to the transition's Setup.
			this.score = score;
			this.lifeBeforeRecoveryBySlotID = lifeBeforeRecoveryBySlotID;
			this.lifeAfterRecoveryBySlotID = lifeAfterRecoveryBySlotID;
			this.currentRemainingRound = currentRemainingRound;
			this.nextRemainingRound = nextRemainingRound;
			this.chainSetting = chainSetting;
			this.chainCount = chainCount;
			this.chainLevel = chainLevel;
			this.isLastChainLevel = isLastChainLevel;

			UIWidget selfWidget = GetComponent<UIWidget>();
			// The dialog starts fully transparent. PlayShow raises alpha to 1 when showing begins,
			// and PlayHide returns it to 0 at the end.
			selfWidget.alpha = 0;
			selfWidget.MarkAsChanged();

			yesButtonController.Initialize(true);

			yesButtonController.Click += this.OnClickYes;
			noButtonController.Click += this.OnClickNo;
			exitButtonController.Click += this.OnClickExit;
			cancelExitButtonController.Click += this.OnClickCancelExit;

			// With both delegates cleared, the close button does nothing and PlayHide plays no
			// hide animation until the yes or exit path sets them.
			onClickClose = null;
			hideTransition = null;

			Dictionary<byte, IUnit> unitByUnitID = new Dictionary<byte, IUnit>();
			// Units are keyed by UnitID, and Dictionary.Add throws if two deck units share an ID.
			userPlayer.Deck.Units.ForEach(unit => unitByUnitID.Add(unit.UnitID, unit));

			IUnit userUnit = null;
			// Unit 1 is preferred, and unit 2 is used otherwise. If the deck holds neither, the
			// indexer throws KeyNotFoundException.
			if (unitByUnitID.ContainsKey(1)) {
				userUnit = unitByUnitID[1];

			} else {
				userUnit = unitByUnitID[2];
			}

			Dictionary<byte, ICharacter> characterBySlotID = new Dictionary<byte, ICharacter>();
			// Characters are keyed by SlotID, so two characters with the same slot make Add throw.
			userUnit.Characters.ForEach(character => characterBySlotID.Add(character.SlotID, character));

			resultUnitCharacterIconControllers.ForEach(
				characterIconController => 
				characterIconController.Initialize(resourceCache));

			// Icons are matched to slots by list position: the first icon shows slot 1, the second
			// slot 2, and so on. A slot with no character gets Setup(null). With three icons and
			// characters only in slots 1 and 3, the middle icon is set up empty.
			byte slotID = 1;
			resultUnitCharacterIconControllers.ForEach(
				characterIconController => {
					if (characterBySlotID.ContainsKey(slotID)) {
						characterIconController.Setup(characterBySlotID[slotID]);

					} else {
						characterIconController.Setup(null);
					}

					slotID++;
				});

			// Initializes the transition's round digits here, before PlayShow calls Setup to give
			// them a number.
			chainConfirmationDialogTransition.Initialize();
		}

		/// <summary>
		/// 破棄する直前に呼ばれるUnityMessageです。
		/// </summary>
		protected override void OnDestroy()
		{
			// Coroutines stop when the object is destroyed, so a routine interrupted mid-wait
			// never reaches its Unguard. Releasing all four keys here covers whichever routine was
			// running.
			TouchGuardManager.UnguardAllIfNecessary(this.ShowChainConfirmationTouchGuardKey);
			TouchGuardManager.UnguardAllIfNecessary(this.ShowExitChainConfirmationTouchGuardKey);
			TouchGuardManager.UnguardAllIfNecessary(this.PlayChainCutSceneTouchGuardKey);
			TouchGuardManager.UnguardAllIfNecessary(this.PlayExitCutSceneTouchGuardKey);
			
			base.OnDestroy();
		}
		
		/// <summary>
		/// 戻るデリゲートの実体です。
		/// </summary>
		public override void Back()
		{
			if (onBack != null) {
				// Clearing onBack before the call stops a second back press from running the same
				// handler. The handler may install a new onBack; for example, OnClickNo leads to
				// the exit panel, which sets OnClickCancelExit.
				System.Action action = onBack;
				onBack = null;
				action();
			}
		}

		/// <summary>
		/// はいボタンを押すときに呼ばれるコールバックメソッドです。
		/// </summary>
		private void OnClickYes()
		{
			// Every click handler here returns at once while the root input lock is set.
			if (UIRootController.IsInputLocked)
			{
				return;
			}

			// Yes is disabled on the last chain level by PlayShow and
			// ShowChainConfirmationRoutine, so no next-chain path can start there.
			if (yesButtonController.Enabled) {
				// The close action is built now but runs only when OnClickClose fires after the
				// cut scene. It sets the base hide flags, takes onGoToNextChain once, and selects
				// the chain-side hide animation for PlayHide. It then calls Hide with the callback
				// it took.
				this.onClickClose = delegate() {
					this.HideBackgroundOnHide = true;
					this.ShowHudAfterHide = false;
					this.ShowFooterAfterHide = false;

					System.Action action = onGoToNextChain;
					onGoToNextChain = null;

					this.hideTransition = delegate(System.Action callback) {
						this.chainConfirmationDialogTransition.HideAfterChainCutScene(callback);
					};
					this.Hide(action);
				};
				// Back does nothing while the cut scene plays. Once the scene ends, back maps to
				// OnClickClose and so acts like the close button.
				this.onBack = null;

				StartCoroutine(
					this.PlayChainCutSceneRoutine(
						delegate () {
							this.onBack = this.OnClickClose;
					}));
			}
		}

		/// <summary>
		/// いいえボタンを押すときに呼ばれるコールバックメソッドです。
		/// </summary>
		private void OnClickNo()
		{
			if (UIRootController.IsInputLocked)
			{
				return;
			}
			
			System.Action callback = delegate () {
			};
			// The no path only swaps panels, so the callback is empty.
			// ShowExitChainConfirmationRoutine rewires back to OnClickCancelExit itself.
			StartCoroutine(this.ShowExitChainConfirmationRoutine(callback));
		}

		/// <summary>
		/// Exitボタンを押すときに呼ばれるコールバックメソッドです。
		/// </summary>
		private void OnClickExit()
		{
			if (UIRootController.IsInputLocked)
			{
				return;
			}
			
			// Follows the same sequence as the yes path, but takes onExit and uses the final-score
			// hide animation.
			if (exitButtonController.Enabled) {
				this.onClickClose = delegate() {
					this.HideBackgroundOnHide = true;
					this.ShowHudAfterHide = false;
					this.ShowFooterAfterHide = false;
					
					System.Action action = onExit;
					onExit = null;

					this.hideTransition = delegate(System.Action callback) {
						this.chainConfirmationDialogTransition.HideAfterExitCutScene(callback);
					};
					this.Hide(action);
				};
				this.onBack = null;

				StartCoroutine(
					this.PlayExitCutSceneRoutine(
						delegate () {
							// The close action is reachable only after the exit scene ends, so a
							// back press during the animation cannot close the dialog early.
							this.onBack = this.OnClickClose;
					}));
			}
		}

		/// <summary>
		/// Exitキャンセルボタンを押すときに呼ばれるコールバックメソッドです。
		/// </summary>
		private void OnClickCancelExit()
		{
			if (UIRootController.IsInputLocked)
			{
				return;
			}
			
			System.Action callback = delegate () {
			};
			// Cancel returns to the chain question. That routine checks again whether yes is
			// enabled and maps back to OnClickNo.
			StartCoroutine(this.ShowChainConfirmationRoutine(callback));
		}

		/// <summary>
		/// 閉じるボタンを処理するときに呼ばれるコールバックメソッドです。
		/// </summary>
		public void OnClickClose()
		{
			if (UIRootController.IsInputLocked)
			{
				return;
			}

			// onClickClose stays null until yes or exit has been chosen, so close is ignored
			// before then.
			if (onClickClose != null)
			{
				System.Action action = onClickClose;
				//2重タップ対策
				onClickClose = null;
				action();
			}
		}
		
		/// <summary>
		/// 現在のチェイン確認アニメーションの処理を行います。
		/// </summary>
		/// <param name="callback">アニメーションが終わったら呼ばれるコールバック</param>
		private IEnumerator ShowChainConfirmationRoutine(System.Action callback)
		{
			// Touches stay blocked from here until the panel swap has finished.
			var touchGuardKey = this.ShowChainConfirmationTouchGuardKey;
			TouchGuardManager.Guard(touchGuardKey);

			// The transition calls this delegate when its animation ends, and the loop yields one
			// frame at a time until it has. If the delegate ran before the loop starts, the loop
			// is skipped.
			int waitCount = 1;
			this.chainConfirmationDialogTransition.ShowChainConfirmation(
				delegate() {
					waitCount--;
				});

			while (waitCount > 0) {
				yield return null;
			}

			TouchGuardManager.Unguard(touchGuardKey);

			// The check runs again here because this panel can reappear after an exit is
			// cancelled.
			if (this.isLastChainLevel) {
				yesButtonController.Enabled = false;

			} else {
				yesButtonController.Enabled = true;
			}

			// On the chain panel, back opens the exit question.
			this.onBack = this.OnClickNo;
			
			callback();
			yield break;
		}
		
		/// <summary>
		/// Exitチェイン確認アニメーションの処理を行います。
		/// </summary>
		/// <param name="callback">アニメーションが終わったら呼ばれるコールバック</param>
		private IEnumerator ShowExitChainConfirmationRoutine(System.Action callback)
		{
			var touchGuardKey = this.ShowExitChainConfirmationTouchGuardKey;
			TouchGuardManager.Guard(touchGuardKey);
			
			int waitCount = 1;
			this.chainConfirmationDialogTransition.ShowExitConfirmation(
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}

			TouchGuardManager.Unguard(touchGuardKey);
			
			// On the exit panel, back cancels the exit instead of asking again.
			this.onBack = this.OnClickCancelExit;
			
			callback();
			yield break;
		}

		/// <summary>
		/// 次のチェインでCutSceneを処理しに行くときに呼ばれるコールバックメソッドです。
		/// </summary>
		/// <param name="callback">アニメーションが終わったら呼ばれるコールバック</param>
		private IEnumerator PlayChainCutSceneRoutine(System.Action callback)
		{
			var touchGuardKey = this.PlayChainCutSceneTouchGuardKey;
			TouchGuardManager.Guard(touchGuardKey);
			
			int waitCount = 1;
			this.chainConfirmationDialogTransition.PlayChainCutScene(
				delegate() {
					waitCount--;
				});

			while (waitCount > 0) {
				yield return null;
			}

			// The guard is released before the callback, so the handler's onBack assignment
			// happens with touches already enabled.
			TouchGuardManager.Unguard(touchGuardKey);

			callback();
			yield break;
		}

		/// <summary>
		/// Exitチェインで逃げるCutSceneを処理しに行くときに呼ばれるコールバックメソッドです。
		/// </summary>
		/// <param name="callback">アニメーションが終わったら呼ばれるコールバック</param>
		private IEnumerator PlayExitCutSceneRoutine(System.Action callback)
		{
			var touchGuardKey = this.PlayExitCutSceneTouchGuardKey;
			TouchGuardManager.Guard(touchGuardKey);
			
			int waitCount = 1;
			this.chainConfirmationDialogTransition.PlayExitCutScene(
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}

			TouchGuardManager.Unguard(touchGuardKey);

			callback();
			yield break;
		}
		
		/// <summary>
		/// 表示のメソッドです。
		/// 戻り値 : なし
		/// </summary>
		/// <param name="onGoToNextChain">次のチェインへ行くときに呼ばれるデリゲート</param>
		/// <param name="onExit">Exitするときに呼ばれるデリゲート</param>
		/// <param name="callback">コールバック</param>
		public void Show(System.Action onGoToNextChain, System.Action onExit, System.Action callback = null)
		{
			this.onGoToNextChain = onGoToNextChain;
			this.onExit = onExit;

			// The base Show receives only the completion callback; the two choice callbacks are
			// stored above for the close actions.
			Show(callback);
		}
		
		/// <summary>
		/// 演出開始を処理するコルーチンです。
		/// </summary>
		protected override IEnumerator PlayShow()
		{
			UIWidget selfWidget = GetComponent<UIWidget>();
			selfWidget.alpha = 1;
			selfWidget.MarkAsChanged();
			
			// A missing score object shows as 0, and the uint score is cast to int for the
			// transition.
			int score = (this.score == null) ? 0 : (int)this.score.Score;
			uint chainCount = this.chainCount;
			uint chainLevel = this.chainLevel;
			int lifeRecoverRate = 0;
			uint extendRound = 0;
			if (this.chainSetting != null) {
				extendRound = this.chainSetting.ExtendRoundCount;
				// The recovery rate is scaled to a whole percent and rounded down, so 0.25 becomes
				// 25. With no chain setting, both the rate and the extra rounds show as 0.
				lifeRecoverRate = Mathf.FloorToInt(this.chainSetting.CharacterLifeRecoverRate * 100);
			}

			// The badge shows only when the score beats a stored high score that is nonzero. A
			// score of 500 against a high score of 0 shows no badge.
			bool isHighScore = (this.score.Score > this.score.HighScore) && (this.score.HighScore != 0);
			
			Landetix.Model.UserModel userModel = ModelFacade.Get<Landetix.Model.UserModel>();
			
			this.chainConfirmationDialogTransition.Setup(
				score,
				isHighScore,
				chainCount,
				chainLevel,
				this.lifeBeforeRecoveryBySlotID,
				this.lifeAfterRecoveryBySlotID,
				this.currentRemainingRound,
				this.nextRemainingRound,
				lifeRecoverRate,
				extendRound,
				userModel.Name);
			
			// All hide flags start off here. The yes and exit close actions switch
			// HideBackgroundOnHide on before they hide.
			this.HideBackgroundOnHide = false;
			this.ShowHudAfterHide = false;
			this.ShowFooterAfterHide = false;
			
			this.DialogTransitionMode = DialogTransitionMode.Normal;
			
			if (this.isLastChainLevel) {
				yesButtonController.Enabled = false;
				
			} else {
				yesButtonController.Enabled = true;
			}
			
			this.onBack = this.OnClickNo;

			// The show coroutine ends only after the transition's intro clip has finished.
			int waitCount = 1;
			this.chainConfirmationDialogTransition.Show(
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}
			yield break;
		}
		
		/// <summary>
		/// 演出終了を処理するコルーチンです。
		/// </summary>
		protected override IEnumerator PlayHide()
		{
			// hideTransition is set only by the yes or exit close actions. Without one, the
			// counter stays 0 and the dialog turns transparent at once.
			int waitCount = 0;
			if (this.hideTransition != null) {
				waitCount++;
				this.hideTransition(
					delegate() {
						waitCount--;
					});
			}

			while (waitCount > 0) {
				yield return null;
			}

			UIWidget selfWidget = GetComponent<UIWidget>();
			selfWidget.alpha = 0;
			selfWidget.MarkAsChanged();
			
			yield break;
		}
		
		#endregion // Methods
	}
}
