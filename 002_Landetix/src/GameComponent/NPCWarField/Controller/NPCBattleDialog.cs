/*
 * Runs the pre-battle dialog of the NPC war field. Initialize wires the player controller and skip
 * button to the war field taken from the WarFieldController. Open then starts the pre-battle
 * music, takes the back key from that controller, and starts a coroutine that sets the 1 BP, 3 BP
 * and recovery buttons from battle power and item stock every half second. A BP button stops the
 * music and hands its cost to the war field's battle command; from then on a transition flag makes
 * the other click handlers return early. Withdrawing hides this dialog one frame after creating a
 * retire dialog, and that dialog's callback restores it.
 */
using UnityEngine;
using System.Collections;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Model.Deck;
using Landetix.Model.Inventory;
using Landetix.HadoopLogs;
using Landetix.SceneRoot;
using Landetix.Dao.PlayerData;

namespace Landetix.GameComponent.NPCWarField.Controller {

	// 戦闘ダイアログ
	public partial class NPCBattleDialog : FullScreenDialogBase {
		[SerializeField]
		private NPCBattlePlayerController playerController;

		[SerializeField]
		private UIButton bp1Button, bp3Button, bpRecoverButton;

		[SerializeField]
		private NPCBattlePowerController uiBattlePower;

		[SerializeField]
		private NPCBattleSkipButtonController skipButtonController;

		[SerializeField]
		private UISprite miniRecoverItemIcon;

		[SerializeField]
		private UILabel miniRecoverItemCountLabel;

		[SerializeField]
		private UISprite fullRecoverItemIcon;

		[SerializeField]
		private UILabel fullRecoverItemCountLabel;

		[SerializeField]
		private UITexture kagaribiTexture;

		/// <summary>
		/// Found among children in Start, so the rank handlers rely on Start having run before any
		/// rank click.
		/// </summary>
		private NPCBattleEnemyUnitController battleEnemyUnitController;
		private WarFieldController warFieldController;
		private IWarField warfield;
		/// <summary>
		/// Set by Open; OnEnable restarts the polling coroutine only once this is true, so
		/// activation before Open starts nothing.
		/// </summary>
		private bool isOpened;
		/// <summary>
		/// Set by the first BP click; after that, every other click handler and any further BP
		/// click return at once.
		/// </summary>
		private bool isTransitioningToBattle;
		/// <summary>
		/// Gates Back: true after Open and after the retire dialog's callback, false while the
		/// retire dialog is shown.
		/// </summary>
		private bool isBackKeyAcceptable;
		/// <summary>
		/// Shared key for the touch-manager guard held while this dialog is open, also released in
		/// OnDestroy and OnClickCityButton.
		/// </summary>
		private readonly string touchGuardKey = "NPCBattleDialog.TouchGuard";

		/// <summary>
		/// Each value is both the BP a battle button spends and the BP one recovery item restores:
		/// a mini item recovers MiniUseBP times UserItemCountPerOnce, 1 x 1 = 1, and a full item 3
		/// x 1 = 3.
		/// </summary>
		public static readonly int MiniUseBP = 1;
		public static readonly int FullUseBP = 3;
		public static readonly int UserItemCountPerOnce = 1;

		// Public メソッド
		public void Initialize( UserDeckModel userDeckModel, WarFieldController warFieldController ) {
			// Must run before Open, since Open and the BP buttons use the player controller and
			// war field set here.
			kagaribiTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>( "Textures/NPCWarField/NPCBattleBG/bg_kagaribi_800x610.png" );
			this.warFieldController = warFieldController;
			warfield = warFieldController.WarField;
			playerController.Initialize( userDeckModel, warfield, null );
			skipButtonController.Initialize( warfield.UserNPCWarFieldModel.userNPCWarFieldDataEntry );
		}

		/// <summary>
		/// Open also sets isOpened so later reactivations resume polling, and turns off the war
		/// field controller's back key so this dialog's Back handles it.
		/// </summary>
		public override void Open() {
			base.Open();
			playerController.UpdateView();
			PlayBGM();
			StartCoroutine( CheckUIStatus() );
			isOpened = true;
			isBackKeyAcceptable = true;
			if( warFieldController != null ) {
				warFieldController.IsBackKeyAcceptable = false;
			}
		}

		public void OnClick1BPButton() {
			StartCoroutine( OnClickBPButtonInternal( MiniUseBP ) );
		}

		public void OnClick3BPButton() {
			StartCoroutine( OnClickBPButtonInternal( FullUseBP ) );
		}

		/// <summary>
		/// Starts the battle once, spending useBP: the war field's battle command spends it and
		/// leaves the scene; the music before the battle stops here.
		/// </summary>
		private IEnumerator OnClickBPButtonInternal( int useBP ) {
			// The body has no yield return, so the whole routine runs inside the StartCoroutine
			// call and the button guard is taken and released within that click.
			if( isTransitioningToBattle ) {
				yield break;
			}
			isTransitioningToBattle = true;
			SetButtonRoutineTouchGuard( true );
			StopBGM();
			warfield.ExecuteBattle( (uint)useBP );
			SetButtonRoutineTouchGuard( false );
		}

		/// <summary>
		/// Runs the recovery under its own guard key, separate from the dialog's shared key.
		/// </summary>
		public void OnClickRecoveryButton() {
			if( isTransitioningToBattle ) {
				return;
			}
			var guardKey = "NPCBattleDialog.OnClickRecoveryButton";
			TouchGuardManager.Guard( guardKey );
			RecoverBattlePower();
			TouchGuardManager.Unguard( guardKey );
		}

		public void OnClickCityButton() {
			if( isTransitioningToBattle ) {
				return;
			}
			// Releases this dialog's own touch guard before switching to the city scene; Back also
			// routes here.
			TouchGuardManager.UnguardAllIfNecessary( touchGuardKey );
			SceneSwitcher.SwitchScene( Scenes.City, null, string.Empty );
		}

		public void OnClickWithDrawButton() {
			if( isTransitioningToBattle ) {
				return;
			}
			// Long-tap character info and drag scroll views stay off while the retire dialog is
			// up; its callback turns them back on.
			SetEnableCharacterLongtapInfo( false );
			StartCoroutine( OpenRetireDialog( warFieldController ) );
		}

		public void InvalidateUIRect() {
			var uiRect = GetComponent<UIRect>();
			if( uiRect != null ) {
				uiRect.Invalidate( true );
			}
		}

		public override void Back() {
			if( isBackKeyAcceptable ) {
				OnClickCityButton();
			}
		}

		/// <summary>
		/// Each rank handler forwards its rank to the enemy unit controller under a per-handler
		/// guard key; they differ only in the BattleStatusType passed.
		/// </summary>
		public void OnClickRankFirst() {
			if( isTransitioningToBattle ) {
				return;
			}
			var guardKey = "NPCBattleDialog.OnClickRankFirst";
			TouchGuardManager.Guard( guardKey );
			battleEnemyUnitController.ProcessOnClickRank( UserNPCWarFieldSessionDataEntry.BattleStatusType.RankFirst );
			TouchGuardManager.Unguard( guardKey );
		}

		public void OnClickRankSecond() {
			if( isTransitioningToBattle ) {
				return;
			}
			var guardKey = "NPCBattleDialog.OnClickRankSecond";
			TouchGuardManager.Guard( guardKey );
			battleEnemyUnitController.ProcessOnClickRank( UserNPCWarFieldSessionDataEntry.BattleStatusType.RankSecond );
			TouchGuardManager.Unguard( guardKey );
		}

		public void OnClickRankThird() {
			if( isTransitioningToBattle ) {
				return;
			}
			var guardKey = "NPCBattleDialog.OnClickRankThird";
			TouchGuardManager.Guard( guardKey );
			battleEnemyUnitController.ProcessOnClickRank( UserNPCWarFieldSessionDataEntry.BattleStatusType.RankThird );
			TouchGuardManager.Unguard( guardKey );
		}

		// Private メソッド
		protected override void Awake() {
			// The open and closed events keep the touch manager guarded while this dialog is open,
			// and the character detail dialog's events hide the BP timer label while that dialog
			// is shown.
			base.Awake();
			OnDialogOpened += () => { TouchGuardManager.GuardTouchManager( touchGuardKey ); };
			OnDialogClosed += () => { TouchGuardManager.UnguardTouchManager( touchGuardKey ); };
			playerController.CharacterDetailDialogOpenEvent += () => { uiBattlePower.HideTimerLabel(); };
			playerController.CharacterDetailDialogCloseEvent += () => { uiBattlePower.ShowTimerLabel(); };
		}

		private void Start() {
			battleEnemyUnitController = GetComponentInChildren<NPCBattleEnemyUnitController>();
		}

		/// <summary>
		/// Unity stops a behaviour's coroutines when its object is deactivated, so the polling loop
		/// is restarted here after the retire flow reactivates the dialog.
		/// </summary>
		private void OnEnable() {
			if( isOpened ) {
				StartCoroutine( CheckUIStatus() );
			}
		}

		/// <summary>
		/// The manager may already be gone during teardown, so the guard is released only when an
		/// instance exists.
		/// </summary>
		protected override void OnDestroy() {
			if( TouchGuardManager.IsInstanceExist ) {
				TouchGuardManager.UnguardAllIfNecessary( touchGuardKey );
			}
		}

		/// <summary>
		/// Loops every 0.5 s while active. With battle power 0 both BP buttons are off, with 1 or 2
		/// only the 1 BP button is on, and with 3 or more both are on. A null BattlePower turns
		/// both off and skips the recovery UI.
		/// </summary>
		private IEnumerator CheckUIStatus() {
			while( true ) {
				if( uiBattlePower.BattlePower != null ) {
					if( uiBattlePower.BattlePower.Value <= 0 ) {
						DisableBattleButtons();
					}
					if( uiBattlePower.BattlePower.Value > 0 ) {
						bp1Button.isEnabled = true;
						bp3Button.isEnabled = false;
					}
					if( uiBattlePower.BattlePower.Value > 2 ) {
						bp3Button.isEnabled = true;
					}
					UpdateBattlePowerRecoveryUI();
				} else {
					DisableBattleButtons();
				}
				yield return new WaitForSeconds( 0.5f );
			}
		}

		private void DisableBattleButtons() {
			bp1Button.isEnabled = false;
			bp3Button.isEnabled = false;
		}

		/// <summary>
		/// Follows RecoverBattlePower's choice of item. At full BP everything is grey and the
		/// button disabled; otherwise mini items take priority, so with 2 mini and 1 full item only
		/// the mini icon is white. With neither item the button is disabled and the colours are
		/// left as they were.
		/// </summary>
		private void UpdateBattlePowerRecoveryUI() {
			if( uiBattlePower.BattlePower.IsMax ) {
				bpRecoverButton.isEnabled = false;
				miniRecoverItemIcon.color = Color.gray;
				miniRecoverItemCountLabel.color = Color.gray;
				fullRecoverItemIcon.color = Color.gray;
				fullRecoverItemCountLabel.color = Color.gray;
				return;
			}

			var miniItemCount = InventoryModel.Count( InventoryItemType.BattlePowerRecoverItem1 );
			if( miniItemCount > 0u ) {
				bpRecoverButton.isEnabled = true;
				miniRecoverItemIcon.color = Color.white;
				miniRecoverItemCountLabel.color = Color.white;
				fullRecoverItemIcon.color = Color.gray;
				fullRecoverItemCountLabel.color = Color.gray;
				return;
			}

			var fullItemCount = InventoryModel.Count( InventoryItemType.BattlePowerRecoverItem3 );
			if( fullItemCount > 0u ) {
				bpRecoverButton.isEnabled = true;
				miniRecoverItemIcon.color = Color.gray;
				miniRecoverItemCountLabel.color = Color.gray;
				fullRecoverItemIcon.color = Color.white;
				fullRecoverItemCountLabel.color = Color.white;
				return;
			}

			bpRecoverButton.isEnabled = false;
		}

		/// <summary>
		/// Reads battle power from the user model rather than from uiBattlePower and spends at most
		/// one item: a mini item if any, else a full one. At full BP or with no items nothing
		/// happens.
		/// </summary>
		private void RecoverBattlePower() {
			var battlePower = Landetix.Model.ModelFacade.Get<Landetix.Model.UserModel>().BattlePower;
			if( battlePower.IsMax ) {
				return;
			}

			var miniInventory = new BattlePowerRecoverItemInventory( InventoryItemType.BattlePowerRecoverItem1 );
			if( miniInventory.ItemCount > 0u ) {
				// The item is decreased before BP is recovered; either step failing throws, and
				// the use log and sound follow only when both succeed.
				if( !miniInventory.Items[ 0 ].Decrease( (uint)UserItemCountPerOnce ) ) {
					throw new System.Exception( "decrease is failed" );
				}
				if( !battlePower.Recover( MiniUseBP * UserItemCountPerOnce ) ) {
					throw new System.Exception( "Recover is failed" );
				}
				var log = new UseItemLog( InventoryItemType.BattlePowerRecoverItem1.TypeID, InventoryItemType.BattlePowerRecoverItem1.ElementID, UseItemLog.UsePurposeType.EVENT_NPC, 1u, 0u, 0, 0, miniInventory.Items[ 0 ].ItemData.ItemName, string.Empty, string.Empty, 0u, 0 );
				log.Send();
				EventUISEUtils.BattlePowerRecoverySmall.Play();
				return;
			}

			var fullInventory = new BattlePowerRecoverItemInventory( InventoryItemType.BattlePowerRecoverItem3 );
			if( fullInventory.ItemCount > 0u ) {
				if( !fullInventory.Items[ 0 ].Decrease( (uint)UserItemCountPerOnce ) ) {
					throw new System.Exception( "decrease is failed" );
				}
				if( !battlePower.Recover( FullUseBP * UserItemCountPerOnce ) ) {
					throw new System.Exception( "recover is failed" );
				}
				var log = new UseItemLog( InventoryItemType.BattlePowerRecoverItem3.TypeID, InventoryItemType.BattlePowerRecoverItem3.ElementID, UseItemLog.UsePurposeType.EVENT_NPC, 1u, 0u, 0, 0, fullInventory.Items[ 0 ].ItemData.ItemName, string.Empty, string.Empty, 0u, 0 );
				log.Send();
				EventUISEUtils.BattlePowerRecoveryLarge.Play();
			}
		}

		/// <summary>
		/// Creates the retire dialog under the parent of the war field's UI root, at near-zero
		/// scale and on the 2DUI layer. After one frame this dialog is hidden, its touch guard
		/// dropped and the retire dialog opened.
		/// </summary>
		private IEnumerator OpenRetireDialog( WarFieldController warFieldController ) {
			var retireDialogPath = "Prefabs/NPCWarField/NPCRetireDialog";
			var retireDialog = GameDialogFactory.CreateDialog<NPCRetireDialog>( warFieldController.UIRootController.transform.parent.gameObject, retireDialogPath );
			retireDialog.transform.localScale = Vector3.one * 1e-12f;
			retireDialog.gameObject.layer = LayerMask.NameToLayer( "2DUI" );
			// This callback reverses the steps taken after the frame wait below, restoring the
			// back key, visibility, touch guard and long-tap info.
			retireDialog.Initialize( warFieldController, () => {
				isBackKeyAcceptable = true;
				gameObject.SetActive( true );
				TouchGuardManager.GuardTouchManager( touchGuardKey );
				SetEnableCharacterLongtapInfo( true );
			} );
			retireDialog.RetireEvent += HandleRetireEvent;

			yield return null;

			isBackKeyAcceptable = false;
			gameObject.SetActive( false );
			TouchGuardManager.UnguardTouchManager( touchGuardKey );
			retireDialog.Open();
		}

		/// <summary>
		/// Removes the top back-history entry, if any, only when this dialog is stacked on the
		/// back-key history.
		/// </summary>
		private void HandleRetireEvent() {
			if( IsStackOnBackKeyHistory && HistoryManager.BackableElemStack.Count > 0 ) {
				HistoryManager.PopBackableElem();
			}
		}

		/// <summary>
		/// Both BGM helpers look up the war field root on each call and only log a warning when it
		/// is missing.
		/// </summary>
		private void PlayBGM() {
			var warFieldRoot = FindObjectOfType<NPCWarFieldRoot>();
			if( warFieldRoot == null ) {
				Debug.LogWarning( "WarFieldRoot is not found. Can't play BGM." );
				return;
			}
			warFieldRoot.PlayBgm( "NPCWarFieldBGM", "BGMBeforeBattle", null );
		}

		private void StopBGM() {
			var warFieldRoot = FindObjectOfType<NPCWarFieldRoot>();
			if( warFieldRoot == null ) {
				Debug.LogWarning( "WarFieldRoot is not found. Can't stop BGM." );
				return;
			}
			warFieldRoot.StopBgm();
		}

		private void SetButtonRoutineTouchGuard( bool guards ) {
			var guardKey = "NPCBattleDialog.ButtonRoutine";
			if( guards ) {
				TouchGuardManager.Guard( guardKey );
			} else {
				TouchGuardManager.UnguardAllIfNecessary( guardKey );
			}
		}

		/// <summary>
		/// Toggles every drag scroll view and long-tap icon in the scene, not only those under this
		/// dialog.
		/// </summary>
		private void SetEnableCharacterLongtapInfo( bool isEnabled ) {
			foreach( var scrollView in FindObjectsOfType<UIMultipleEventDragScrollView>() ) {
				scrollView.enabled = isEnabled;
			}
			foreach( var longTapIcon in FindObjectsOfType<UILongTapIcon>() ) {
				longTapIcon.enabled = isEnabled;
			}
		}
	}
}
