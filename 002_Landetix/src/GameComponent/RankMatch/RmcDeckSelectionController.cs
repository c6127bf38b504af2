/*
 * Wraps a SimpleDeckSelectController as the rank-match deck picker. InitializeRoutine hooks its
 * snap and swipe events and drives its initializer with the deck map. Show and Hide play the
 * panel's in-clips forward or reversed while touches are guarded. Closing reports the selected
 * deck through ChangeCurrentDeckID, then OnClosed. While a deck switch is moving, the select
 * button's collider and the back key are disabled, and a finished snap re-enables both and updates
 * the deck name. When a dialog prefab is assigned and the selected deck has no characters, closing
 * opens a prompt toward deck organizing instead.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.Scene;

namespace Landetix.GameComponent.RankMatch {
	/// <summary>
	/// Implements IBackKeyAcceptable so HistoryManager can route the back key to Back while the
	/// panel is on its stack.
	/// </summary>
	public class RmcDeckSelectionController : GameBehaviour, IBackKeyAcceptable {
		[SerializeField]
		private UILabel titleLabel = null;

		/// <summary>
		/// 簡易式デッキ選択を制御するコントローラ.
		/// </summary>
		[SerializeField]
		private SimpleDeckSelectController simpleDeckSelectController = null;

		#region Serialized GameObject

		/// <summary>
		/// ヘッダーオブジェクト.
		/// </summary>
		[SerializeField]
		private GameObject header = null;
		
		/// <summary>
		/// フッターオブジェクト.
		/// </summary>
		[SerializeField]
		private GameObject footer = null;
		
		/// <summary>
		/// 背景オブジェクト.
		/// </summary>
		[SerializeField]
		private GameObject background = null;
		
		/// <summary>
		/// デッキオブジェクト.
		/// </summary>
		[SerializeField]
		private GameObject decks = null;


		/// <summary>
		/// デッキオーガナイズボタンオブジェクト.
		/// </summary>
		[SerializeField]
		private GameObject deckOrganizeButton = null;

		/// <summary>
		/// デッキ選択ボタンオブジェクト.
		/// </summary>
		[SerializeField]
		private UIButton deckSelectButton = null;


		/// <summary>
		/// キャラクター詳細プレハブ.
		/// </summary>
		[SerializeField]
		private GameObject characterDetailPrefab = null;

		/// <summary>
		/// ショートカットのV3DeckOrganizeへ進むのを促すダイアログ.
		/// </summary>
		[SerializeField]
		private GameObject toDeckOrganizeDialog = null;
		#endregion

		#region Field

		/// <summary>
		/// デッキ単位でのデッキ名を管理するコントローラ.
		/// </summary>
		[SerializeField]
		private DeckNameController deckNameController = null;

		#endregion
		/// <summary>
		/// Maps deck ID to deck model. OnSnappedToDeck reads names from it by ID, so every deck the
		/// selector can snap to needs an entry here.
		/// </summary>
		private IDictionary<byte, UserDeckModel> deckMap = null;

		#region Event

		/// <summary>
		/// The no-op defaults let the class invoke these events without null checks; assigning null
		/// instead would make those calls throw.
		/// </summary>
		public Action OnClosed = () => {
		};
		public Action TapDeckOrganizeButton = () => {
		};
		public Action<byte> ChangeCurrentDeckID = ( byte deckID ) => {
		};

		#endregion

		/// <summary>
		/// 初期化ルーチン.
		/// </summary>
		/// <returns>IEnumerator.</returns>
		public IEnumerator InitializeRoutine( IDictionary<byte, UserDeckModel> deckMap ) {

			// 初期は見えない状態にしておく逃げ処理.
			this.GetComponent<AnimatedAlpha>().alpha = 0.01f;

			// キャラクター詳細表示リクエスト.
			this.simpleDeckSelectController.CharacterDetailRequested += this.OnCharacterDetailRequested;
			
			// デッキスナップ実行完了シグナル(オブザーバ登録).
			this.simpleDeckSelectController.SnappedToDeck += this.OnSnappedToDeck;

			// スワイプ開始時シグナル(オブザーバ登録).
			this.simpleDeckSelectController.SwipeStarted += this.OnDeckSwipeStarted;

			// フリックスナップ開始時シグナル(オブザーバ登録).
			this.simpleDeckSelectController.FlickSnapStarted += this.OnDeckFlickSnapStarted;

			// デッキスナップ開始時シグナル(オブザーバ登録).
			this.simpleDeckSelectController.SnapToStarted += this.OnDeckSnapToStarted;

			// Stored before the inner initializer is driven, so the map is in place for any snap
			// event raised meanwhile.
			this.deckMap = deckMap;

			// コントローラーの初期化.
			IResourceCache resourceCache = CachedResourceManager.Instance.ResourceCache;

			// Drives the inner initializer by hand, forwarding each yielded value so the caller's
			// coroutine waits exactly as the inner one does.
			IEnumerator initializer = this.simpleDeckSelectController.GetInitializer( resourceCache, deckMap );
			while ( initializer.MoveNext() ) yield return initializer.Current;
		}

		/// <summary>
		/// 指定したデッキIDにスナップし、現在位置を変更する.
		/// </summary>
		/// <param name="deckID">デッキID</param>
		/// <param name="immediately">即時スナップ</param>
		/// <param name="callback">スナップ後に起動するコールバック</param>
		public void SnapToDeckID( byte deckID, bool immediately = false, Action callback = null ) {
			this.simpleDeckSelectController.SnapToDeckID( deckID, immediately, callback );
		}

		#region Animation

		/// <summary>
		/// 表示する.
		/// </summary>
		/// <param name="callback">アニメーション完了後の処理</param>
		public void Show( Action callback = null ) {
			this.StartCoroutine( this.ShowRoutine( callback ) );
		}

		/// <summary>
		/// 表示する.
		/// </summary>
		/// <returns>IEnumerator.</returns>
		private IEnumerator ShowRoutine( Action callback ) {
			// The same key guards both ShowRoutine and HideRoutine.
			TouchGuardManager.Guard( TouchGuardKey );

			// Restores full alpha from the 0.01 set during initialization before the clips start.
			this.GetComponent<AnimatedAlpha>().alpha = 1f;

			// Each clip restarts from time 0 at normal speed, even if it was playing reversed.
			this.PlayStraight( this.header, "HeadIN" );
			this.PlayStraight( this.footer, "FootIN" );
			this.PlayStraight( this.background, "BackgroundIN" );
			this.PlayStraight( this.decks, "DecksIN" );
			this.PlayStraight( this.deckOrganizeButton, "DeckOrganizeButtonIN" );

			this.simpleDeckSelectController.Display();
			this.deckNameController.gameObject.SetActive( true );

			this.gameObject.ShowByZ();
		
			//  各アニメーションの終了チェック.
			while ( true ) {
				// Polls every frame until all five in-clips have stopped.
				if ( !this.header.GetComponent<Animation>().IsPlaying( "HeadIN" ) &&
					 !this.footer.GetComponent<Animation>().IsPlaying( "FootIN" ) &&
				     !this.background.GetComponent<Animation>().IsPlaying( "BackgroundIN" ) &&
				     !this.decks.GetComponent<Animation>().IsPlaying( "DecksIN" ) &&
				     !this.deckOrganizeButton.GetComponent<Animation>().IsPlaying( "DeckOrganizeButtonIN" ) ) break;
				yield return null;
			}

			// コールバック
			if ( callback != null ) callback();
		
			// Registered for back-key handling only after the callback, once the panel is fully
			// shown.
			HistoryManager.PushBackableElem( this );
			TouchGuardManager.Unguard( TouchGuardKey );
		}


		/// <summary>
		/// 非表示にする.
		/// </summary>
		/// <param name="callback">アニメーション完了後の処理</param>
		public void Hide( Action callback = null ) {
			this.StartCoroutine( this.HideRoutine( callback ) );
		}

		/// <summary>
		/// 非表示にする.
		/// </summary>
		/// <returns>IEnumerator.</returns>
		private IEnumerator HideRoutine( Action callback ) {
			TouchGuardManager.Guard( TouchGuardKey );

			// The deck name is hidden immediately, before the reversed clips run.
			this.deckNameController.gameObject.SetActive( false );
			// Hide replays the same in-clips backward rather than using separate out-clips.
			this.PlayReversed( this.header, "HeadIN" );
			this.PlayReversed( this.footer, "FootIN" );
			this.PlayReversed( this.background, "BackgroundIN" );
			this.PlayReversed( this.decks, "DecksIN" );
			this.PlayReversed( this.deckOrganizeButton, "DeckOrganizeButtonIN" );

			
			//  各アニメーションの終了チェック.
			while ( true ) {
				if ( !this.header.GetComponent<Animation>().IsPlaying( "HeadIN" ) &&
					 !this.footer.GetComponent<Animation>().IsPlaying( "FootIN" ) &&
				     !this.background.GetComponent<Animation>().IsPlaying( "BackgroundIN" ) &&
				     !this.decks.GetComponent<Animation>().IsPlaying( "DecksIN" ) &&
				     !this.deckOrganizeButton.GetComponent<Animation>().IsPlaying( "DeckOrganizeButtonIN" ) ) break;
				yield return null;
			}

			// The panel is hidden and removed from the history stack before the callback, and the
			// callback runs while touches are still guarded.
			this.gameObject.HideByZ();
		
			HistoryManager.RemoveBackableElem( this );
			
			// コールバック
			if ( callback != null ) callback();

			TouchGuardManager.Unguard( TouchGuardKey );
		}

		/// <summary>
		/// アニメーションを通常再生する.
		/// </summary>
		/// <param name="go">アニメーションを再生させるGameOnject</param>
		/// <param name="clipName">AnimationClipの名前</param>
		private void PlayStraight( GameObject go, string clipName ) {
			// Speed 1 from time 0 plays the clip from its start.
			go.GetComponent<Animation>()[ clipName ].speed = 1;
			go.GetComponent<Animation>()[ clipName ].time = 0;
			go.GetComponent<Animation>().Play( clipName );
		}

		/// <summary>
		/// アニメーションを逆再生する.
		/// </summary>
		/// <param name="go">アニメーションを再生させるGameOnject</param>
		/// <param name="clipName">AnimationClipの名前</param>
		private void PlayReversed( GameObject go, string clipName ) {
			// Speed -1 starting at time 1 plays the clip backward from the one-second mark down to
			// 0.
			go.GetComponent<Animation>()[ clipName ].speed = -1;
			go.GetComponent<Animation>()[ clipName ].time = 1;
			go.GetComponent<Animation>().Play( clipName );
		}

		#endregion
		/// <summary>
		/// キャラクター詳細表示リクエスト.
		/// </summary>
		/// <param name="characterModel">表示するキャラクターの所持データ.</param>
		private void OnCharacterDetailRequested( IUserCharacter characterModel ) {
			// The detail view is parented to the UI root rather than to this panel.
			UIRoot ui = this.GetComponentInParent<UIRoot>();
			
			// A null model only logs a warning, so no sound plays and no detail view opens.
			if ( null == characterModel ) {	
				Debug.LogWarning( "CharacterModel is null" );
				return;
			}

			// SEを再生させる.
			DeALAudio.Instance.Play( "CommonUISE", "Okay" );

			// 1. キャラクター詳細にはキャラ絵さえ表示できればいいので同期で作る.
			GameObject characterDetailGO =  NGUITools.AddChild( ui.gameObject, this.characterDetailPrefab );
			
			// Depth 12000 draws this panel above panels with lower depth.
			characterDetailGO.GetComponent<UIPanel>().depth = 12000;
			
			// 2. 詳細用のポジション.
			characterDetailGO.transform.localPosition += Vector3.back;
			
			//  表示
			var ctrl = characterDetailGO.GetComponent<Landetix.GameComponent.CharacterDetail.CharacterDetailController>();
			ctrl.Initialize( characterModel );
		}

		#region Snaping Events
		/// <summary>
		/// [Low-level Logic. do not used outside]デッキのスナップが完了した.
		/// </summary>
		private void OnSnappedToDeck( byte deckID ) {
			// Each completed snap updates the shown name and re-enables both the select button and
			// the back key.
			this.deckNameController.DeckName = this.deckMap[deckID].Name;
			this.deckSelectButton.GetComponent<Collider>().enabled = true;
			this.bAcceptBackKey = true;
		}

		/// <summary>
		/// [Low-level Logic. do not used outside]スワイプによるデッキ切り替えが開始された.
		/// </summary>
		private void OnDeckSwipeStarted() {
			// All three start handlers disable input the same way, so no deck is chosen or closed
			// mid-switch.
			this.deckSelectButton.GetComponent<Collider>().enabled = false;
			this.bAcceptBackKey = false;
		}

		/// <summary>
		/// [Low-level Logic. do not used outside]フリックによるデッキ切り替えが開始された.
		/// </summary>
		private void OnDeckFlickSnapStarted() {
			this.deckSelectButton.GetComponent<Collider>().enabled = false;
			this.bAcceptBackKey = false;
		}

		/// <summary>
		/// [Low-level Logic. do not used outside]プログラムによる切り替え(SnapToDeckID)が開始された.
		/// </summary>
		private void OnDeckSnapToStarted() {
			this.deckSelectButton.GetComponent<Collider>().enabled = false;
			this.bAcceptBackKey = false;
		}
		#endregion
		
		#region Footer

		/// <summary>
		/// 通常戻るボタンを押下した.
		/// </summary>
		public void OnBackButtonTapped() {
			// An empty selected deck keeps the panel open and shows the dialog. Otherwise the
			// panel hides, and only after the hide finishes are the current deck ID and closure
			// reported.
			if ( this.IsSelectedDeckIsEmpty() ) {
				this.OpenToDeckOrganizeDialog();
			} else {
				this.Hide( () => {
					// 選択中のデッキIDを通知
					byte deckID = this.simpleDeckSelectController.CurrentDeckID;
					// The deck ID is reported before OnClosed.
					this.ChangeCurrentDeckID( deckID );
	
					// 閉じたことを通知
					this.OnClosed();
				} );			
			}
		}

		/// <summary>
		/// デッキセレクトボタンを押下した.
		/// </summary>
		public void OnDeckSelectButtonTapped() {
			// Takes the same path as the back button.
			if ( this.IsSelectedDeckIsEmpty() ) {
				this.OpenToDeckOrganizeDialog();
			} else {
				// 閉じる
				this.Hide( delegate() {
					// 選択中のデッキIDを通知
					byte deckID = this.simpleDeckSelectController.CurrentDeckID;
					this.ChangeCurrentDeckID( deckID );
	
					// 閉じたことを通知
					this.OnClosed();
				} );
			}

		}

		/// <summary>
		/// デッキオーガナイズボタンを押下した.
		/// </summary>
		public void OnDeckOrganizeButtonTapped() {
			this.TapDeckOrganizeButton();
		}
		#endregion
	
		#region IBackKeyAcceptable methods
		
		/// <summary>
		/// Starts true so Back works before any snap, and is cleared during every deck switch.
		/// </summary>
		private bool bAcceptBackKey = true;
		
		public void Back() {
			// Back presses during a deck switch are ignored.
			if ( this.bAcceptBackKey ) {
				this.OnBackButtonTapped();
			}
		}
		
		#endregion

		private readonly string TouchGuardKey = "RmcDeckSelectionController.GuardKey";

		/// <summary>
		/// 現在選択しているデッキが空かどうかを返します.
		/// </summary>
		private bool IsSelectedDeckIsEmpty() {
			// Without a dialog prefab the deck is never treated as empty, so closing always
			// proceeds.
			if ( this.toDeckOrganizeDialog != null ) {
				// Rebuilds the deck by its current ID instead of reading deckMap; zero characters
				// means empty.
				UserDeckModel deck = ( new UserDeckModelBuilder() ).BuildByID( this.simpleDeckSelectController.CurrentDeckID, null );
				if ( deck.AllCharacters.Count == 0 ) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// ショートカットのV3DeckOrganizeへ進むのを促すダイアログを開く.
		/// </summary>
		private void OpenToDeckOrganizeDialog() {
			// The dialog's organize button triggers the same TapDeckOrganizeButton action as the
			// footer button. If the component cannot be obtained, the cast yields null and nothing
			// opens.
			var dialog = UIMisc.AddChildAndGetComponent( this.gameObject, this.toDeckOrganizeDialog, typeof( RmcToDeckOrganizeDialog ) ) as RmcToDeckOrganizeDialog;
			if ( dialog != null ) {
				dialog.OnOrganizeButtonClickCB = this.TapDeckOrganizeButton;
				dialog.Open();
			}
		}
	}
}
