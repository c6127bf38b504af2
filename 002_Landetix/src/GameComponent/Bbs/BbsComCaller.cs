/*
 * Wraps each bulletin-board request sent through BbsComManager in the same UI routine: it opens
 * the shared communication indicator, places a touch guard under a per-method key, then hands the
 * manager a callback closure. When the manager runs that closure, the closure closes the
 * indicator, lifts the guard, reads the matching ...Condition property from the manager and
 * branches on it. Success runs the caller's optional onSuccessCallback, some failures open an OK
 * alert dialog, and others call a caller-supplied handler. The only state the methods share is the
 * static loadingIndicator field. A condition not listed in a switch ends once the indicator and
 * guard are released, with no dialog and no callback.
 */
using TeldaRel;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using System;
using UnityEngine;

namespace Landetix.GameComponent.Bbs
{
	/// <summary>
	/// None of the caller's delegates are invoked directly by these methods; each runs later from
	/// the closure passed to the manager, so results must be consumed inside those delegates, not
	/// after the call returns.
	/// </summary>
	public class BbsComCaller : Singleton<BbsComCaller>
	{
		/// <summary>
		/// Static, so one indicator is shared by every request in this class; it is created on the
		/// first open and then kept, because the callbacks only Close it and never set the field
		/// back to null.
		/// </summary>
		private static LoadingIndicator loadingIndicator = null;

		/// <summary>
		/// Creates the indicator on first use; on later calls the existing instance is asked to
		/// InterruptClose instead of a new Open, so consecutive requests keep working with the same
		/// single instance.
		/// </summary>
		private static void OpenLoadingIndicator()
		{
			// Null only before the first request that opens an indicator; after that the else
			// branch runs, because Close leaves the reference in the field.
			if( loadingIndicator == null )
			{
				// 通信インジケータを開く (カメラ親に配置)
				loadingIndicator = LoadingIndicator.Open( null, false, LoadingIndicatorTextType.Communicating );
			}
			else
			{
				// 閉じ中断
				loadingIndicator.InterruptClose();
			}
		}

		/// <summary>
		/// スレッド作成
		/// </summary>
		public void CreateThread( Action onSuccessCallback = null, Transform parent = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.CreateThread" );

			// ダイアログ親となる親オブジェクト
			Transform dialogParent = parent;

			// 親オブジェクト未入力時は HUD を使用
			if( parent == null )
			{
				parent = HudManager.Filter.gameObject.transform;
			}

			// スレッド作成プロトコルに送るコールバック関数生成
			Action callbackAfterCreateThread = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					// Tested for null because the field stays unset until OpenLoadingIndicator has
					// run at least once.
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.CreateThread" );

				// 条件分岐
				switch( Singleton<BbsComManager>.Instance.CreateThreadCondition )
				{
					// 正常終了
					case CreateThreadCondition.Success:
						// Every caller delegate is optional and defaults to null, hence the check
						// before each invocation.
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						break;

					// スレッドが既に存在した場合
					case CreateThreadCondition.Existed:
						// アラートダイアログ
						AlertDialog alert = AlertDialog.OpenOk
						(
							dialogParent,      // 親
							Text.Get( "bbs.title" ),      // タイトル
							Text.Get( "bbs.error.thread_existed" ),      // スレッドが既に存在している
							null,      // OK時コールバック
							true,      // OKボタン
							null,
							null,
							null,
							false      // メッセージを向かって左寄せにするかどうか
						);
						// The dialog is opened under dialogParent, which holds the parent argument
						// exactly as the caller passed it and may be null; its game object is then
						// handed to UIMisc.ToForefront with false.
						UIMisc.ToForefront( alert.gameObject, false );
						break;
				}
			};

			// スレッド作成
			Singleton<BbsComManager>.Instance.CreateThread( callbackAfterCreateThread );
		}

		/// <summary>
		/// スレッド取得
		/// </summary> 
		public void GetThreads( int threadOwnerID, int getThreadNum, Action onSuccessCallback = null, Action onNotExistCallback = null, bool isOpenLoadingIndicator = true, bool isGuardTouch = true )
		{
			// 通信インジケータを開く
			if( isOpenLoadingIndicator )
			{
				// When isOpenLoadingIndicator is false this step is skipped, and the request
				// neither opens nor interrupts the shared indicator.
				OpenLoadingIndicator();
			}

			// ALERTタッチガード
			if( isGuardTouch )
			{
				// Placed only when isGuardTouch is true; the closure checks the same captured flag
				// before Unguard, so a guard is lifted only if this call placed it.
				TouchGuardManager.Guard( "BbsComCaller.GetThreads" );
			}

			// スレッド取得プロトコルに送るコールバック関数生成
			Action callbackAfterGetThreads = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					// The close depends only on the static field, not on isOpenLoadingIndicator,
					// so an indicator left in the field by an earlier request is closed here as
					// well.
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				if( isGuardTouch )
				{
					TouchGuardManager.Unguard( "BbsComCaller.GetThreads" );
				}

				// The condition is read from the manager when the closure runs; Success and
				// NotExist each map to their own optional delegate, and neither case opens a
				// dialog.
				switch( Singleton<BbsComManager>.Instance.GetThreadsCondition )
				{
					case GetThreadsCondition.Success:
						// 正常終了なら各クラスごとのコールバック処理
						if( onSuccessCallback != null )
						{
							onSuccessCallback();
						}
						break;
					// The not-exist result goes back to the caller through onNotExistCallback
					// rather than an alert, unlike the not-exist case in DeleteThread.
					case GetThreadsCondition.NotExist:
						if( onNotExistCallback != null )
						{
							onNotExistCallback();
						}
						break;
				}
			};

			// スレッド取得
			Singleton<BbsComManager>.Instance.GetThreads( threadOwnerID, getThreadNum, callbackAfterGetThreads );
		}

		/// <summary>
		/// スレッド削除
		/// </summary> 
		public void DeleteThread( Action onSuccessCallback = null, Transform parent = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.DeleteThread" );

			// ダイアログ親となる親オブジェクト
			Transform dialogParent = parent;

			// 親オブジェクト未入力時は HUD を使用
			if( parent == null )
			{
				// The dialogs in this method receive dialogParent, which was copied before this
				// assignment.
				parent = HudManager.Filter.gameObject.transform;
			}

			// スレッド削除プロトコルに送るコールバック関数生成
			Action callbackAfterDeleteThread = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.DeleteThread" );

				// 条件分岐
				switch( Singleton<BbsComManager>.Instance.DeleteThreadCondition )
				{
					// スレッドが存在しない場合
					case DeleteThreadCondition.NotExist:
						// アラートダイアログ
						AlertDialog alert = AlertDialog.OpenOk
						(
							dialogParent,      // 親
							Text.Get( "bbs.title" ),      // タイトル
							Text.Get( "bbs.error.thread_not_exist" ),      // レスを立てていません
							null,      // OK時コールバック
							true,      // OKボタン
							null,
							null,
							null,
							false      // メッセージを向かって左寄せにするかどうか
						);
						// This case opens an alert with no OK callback, so for NotExist no caller
						// delegate runs at all.
						UIMisc.ToForefront( alert.gameObject, false );
						break;
					// 正常終了
					case DeleteThreadCondition.Success:
						// Only this case reaches onSuccessCallback; with the NotExist case above,
						// these are the two conditions this method handles.
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						break;
				}
			};

			// スレッド削除
			Singleton<BbsComManager>.Instance.DeleteThread( callbackAfterDeleteThread );
		}

		/// <summary>
		/// スレッド内レス数上限編集
		/// </summary> 
		public void UpdateThreadMaxComments( int threadID, int maxComments, Action onSuccessCallback = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.UpdateThreadMaxComments" );

			// スレッド条件変更プロトコルに送るコールバック関数生成
			Action callbackAfterUpdateThread = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.UpdateThreadMaxComments" );

				// Only Success is handled here; any other condition just releases the indicator
				// and guard, with no dialog and no callback.
				switch( Singleton<BbsComManager>.Instance.UpdateThreadCondition )
				{
					case UpdateThreadCondition.Success:
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						break;
				}
			};

			// スレッド条件変更
			Singleton<BbsComManager>.Instance.UpdateThreadMaxComments( threadID, maxComments, callbackAfterUpdateThread );
		}

		/// <summary>
		/// スレッド内レス作成
		/// </summary> 
		public void CreateThreadComment( int threadID, int threadOwnerID, string content, int playerID
							, Action onSuccessCallback = null, Action onMaxCommentsCallback = null, Action onThreadNotFoundCallback = null, Action onThreadReadNotAllowedCallback = null, Transform parent = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.CreateThreadComment" );

			// ダイアログ親となる親オブジェクト
			Transform dialogParent = parent;

			// 親オブジェクト未入力時は HUD を使用
			if( parent == null )
			{
				parent = HudManager.Filter.gameObject.transform;
			}

			// スレッド内レス作成プロトコルに送るコールバック関数生成
			Action callbackAfterCreateThreadComment = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.CreateThreadComment" );

				// 条件分岐
				switch( Singleton<BbsComManager>.Instance.CreateThreadCommentCondition )
				{
					// Six conditions are branched: both word checks, ThreadNotFound and
					// ThreadReadNotAllowed open dialogs, MaxComments only calls its delegate, and
					// Success calls its delegate and sends a log.
					case CreateThreadCommentCondition.InvalidCommentWords:
						// アラートダイアログ
						AlertDialog invalidAlert = AlertDialog.OpenOk(
							dialogParent,      // 親
							Text.Get( "bbs.title" ),      // タイトル
							Text.Get( "bbs.error.invalid_comment_words" ),      // 文字数オーバー
							null,      // OK時コールバック
							true,      // OKボタン
							null,
							null,
							null,
							false      // メッセージを向かって左寄せにするかどうか
						);
						// Neither word-check case calls back to the caller; the dialog has no OK
						// callback, so the caller is not told the post failed.
						UIMisc.ToForefront( invalidAlert.gameObject, false );
						break;
					// This message key uses the SakashoError prefix instead of the bbs.error keys
					// used by the other cases in this switch.
					case CreateThreadCommentCondition.NgWordIncluded:
						// アラートダイアログ
						AlertDialog ngWordAlert = AlertDialog.OpenOk(
							dialogParent,      // 親
							Text.Get( "bbs.title" ),      // タイトル
							Text.Get( "SakashoError.NG_WORD_INCLUDED" ),      // NGワード含む
							null,      // OK時コールバック
							true,      // OKボタン
							null,
							null,
							null,
							false      // メッセージを向かって左寄せにするかどうか
						);
						UIMisc.ToForefront( ngWordAlert.gameObject, false );
						break;
					// No dialog here; the reaction to this condition is left entirely to
					// onMaxCommentsCallback.
					case CreateThreadCommentCondition.MaxComments:
						if( onMaxCommentsCallback != null )
						{
							// 各クラスごとのコールバック処理
							onMaxCommentsCallback();
						}
						break;
					case CreateThreadCommentCondition.ThreadNotFound:
						// Uses the shorter OpenOk call with five arguments;
						// onThreadNotFoundCallback is wrapped in the OK handler, so it runs only
						// when the user presses OK, not when the condition is read.
						AlertDialog alert = AlertDialog.OpenOk
						(
							dialogParent,      // 親
							Text.Get( "bbs.title" ),      // タイトル
							Text.Get( "bbs.error.thread_not_found_when_create_comment" ),      // スレッドが見つからないので作成できません
							() =>
							{
								if( onThreadNotFoundCallback != null )
								{
									// 各クラスごとのコールバック処理
									onThreadNotFoundCallback();
								}
							},      // OK時コールバック
							true      // OKボタン
						);
						UIMisc.ToForefront( alert.gameObject, false );
						break;
					// The caller's delegate runs first, then BbsCommentLog.SendOnComment is called
					// with threadOwnerID and content, so the log is sent only when the manager
					// reports Success.
					case CreateThreadCommentCondition.Success:
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						// レス投稿時ハドウログ送信
						Landetix.HadoopLogs.BbsCommentLog.SendOnComment( threadOwnerID, content );
						break;
					case CreateThreadCommentCondition.ThreadReadNotAllowed:
						// As with ThreadNotFound, onThreadReadNotAllowedCallback is deferred to
						// the dialog's OK handler.
						AlertDialog threadReadNotAllowedAlert = AlertDialog.OpenOk
						(
							dialogParent,      // 親
							Text.Get( "bbs.title" ),      // タイトル
							Text.Get( "bbs.error.thread_read_not_allowed_when_create_comment" ),      // スレッドの閲覧が許可されていないので作成できません
							() =>
							{
								if( onThreadReadNotAllowedCallback != null )
								{
									// 各クラスごとのコールバック処理
									onThreadReadNotAllowedCallback();
								}
							},      // OK時コールバック
							true      // OKボタン
						);
						UIMisc.ToForefront( threadReadNotAllowedAlert.gameObject, false );
						break;
				}
			};

			// スレッド内レス作成
			Singleton<BbsComManager>.Instance.CreateThreadComment( threadID, threadOwnerID, content, playerID, callbackAfterCreateThreadComment );
		}

		/// <summary>
		/// スレッド内レス取得
		/// </summary> 
		public void GetThreadComments( int threadID, int page, int num, bool isCacheCommentData = true
								, Action onSuccessCallback = null, Action<int> onDeserializeCallBack = null, Action onThreadReadNotAllowedCallback = null
								, bool isOpenLoadingIndicator = true, bool isGuardTouch = true, Transform parent = null )
		{
			// 通信インジケータを開く
			if( isOpenLoadingIndicator )
			{
				// Skipped when isOpenLoadingIndicator is false, matching the optional indicator in
				// GetThreads.
				OpenLoadingIndicator();
			}

			// ALERTタッチガード
			if( isGuardTouch )
			{
				// The closure checks the same captured isGuardTouch flag, so Guard and Unguard
				// stay paired.
				TouchGuardManager.Guard( "BbsComCaller.GetThreadComments" );
			}

			// ダイアログ親となる親オブジェクト
			Transform dialogParent = parent;

			// 親オブジェクト未入力時は HUD を使用
			if( parent == null )
			{
				parent = HudManager.Filter.gameObject.transform;
			}

			// スレッド内レス取得プロトコルに送るコールバック関数生成
			Action callbackAfterGetThreadComments = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				if( isGuardTouch )
				{
					TouchGuardManager.Unguard( "BbsComCaller.GetThreadComments" );
				}

				// isCacheCommentData and onDeserializeCallBack are passed straight to the manager
				// below and are not wrapped here, so this switch controls only onSuccessCallback
				// and onThreadReadNotAllowedCallback.
				switch( Singleton<BbsComManager>.Instance.GetThreadCommentsCondition )
				{
					case GetThreadCommentsCondition.Success:
						// 正常終了なら各クラスごとのコールバック処理
						if( onSuccessCallback != null )
						{
							onSuccessCallback();
						}
						break;
					// The read-not-allowed result opens an alert, and the caller's handler runs
					// from its OK button.
					case GetThreadCommentsCondition.ThreadReadNotAllowed:
						AlertDialog threadReadNotAllowedAlert = AlertDialog.OpenOk
						(
							dialogParent,      // 親
							Text.Get( "bbs.title" ),      // タイトル
							Text.Get( "bbs.error.thread_read_not_allowed_when_get_comments" ),      // スレッドの閲覧が許可されていないので取得できません
							() =>
							{
								if( onThreadReadNotAllowedCallback != null )
								{
									// 各クラスごとのコールバック処理
									onThreadReadNotAllowedCallback();
								}
							},      // OK時コールバック
							true      // OKボタン
						);
						UIMisc.ToForefront( threadReadNotAllowedAlert.gameObject, false );
						break;
				}
			};

			// スレッド内レス取得
			Singleton<BbsComManager>.Instance.GetThreadComments( threadID, page, num, isCacheCommentData, callbackAfterGetThreadComments, onDeserializeCallBack );
		}

		/// <summary>
		/// スレッド内レス削除
		/// </summary> 
		public void DeleteThreadComment( int threadID, int commentIndex
								, Action onSuccessCallback = null, Action threadNotFoundCallback = null, Action commentNotFoundCallback = null, Action onThreadReadNotAllowedCallback = null, Transform parent = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.DeleteThreadComment" );

			// ダイアログ親となる親オブジェクト
			Transform dialogParent = parent;

			// 親オブジェクト未入力時は HUD を使用
			if( parent == null )
			{
				parent = HudManager.Filter.gameObject.transform;
			}

			// スレッド内レス削除プロトコルに送るコールバック関数生成
			Action callbackAfterDeleteThreadComment = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.DeleteThreadComment" );

				// 条件分岐
				switch( Singleton<BbsComManager>.Instance.DeleteThreadCommentCondition )
				{
					case DeleteThreadCommentCondition.Success:
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						break;
					// The thread-not-found case opens an alert and defers threadNotFoundCallback
					// to its OK button, while the comment-not-found case below calls its delegate
					// at once without a dialog.
					case DeleteThreadCommentCondition.ThreadNotFound:
						AlertDialog alert = AlertDialog.OpenOk
						(
							dialogParent,      // 親
							Text.Get( "bbs.title" ),      // タイトル
							Text.Get( "bbs.error.thread_not_found_when_delete_comment" ),      // スレ主がレスを削除するとスレッドが削除されているので削除できません
							() =>
							{
								if( threadNotFoundCallback != null )
								{
									// 各クラスごとのコールバック処理
									threadNotFoundCallback();
								}
							},      // OK時コールバック
							true      // OKボタン
						);
						UIMisc.ToForefront( alert.gameObject, false );
						break;
					// No dialog for a missing comment; only commentNotFoundCallback is called, if
					// the caller supplied it.
					case DeleteThreadCommentCondition.CommentNotFound:
						if( commentNotFoundCallback != null )
						{
							// 各クラスごとのコールバック処理
							commentNotFoundCallback();
						}
						break;
					case DeleteThreadCommentCondition.ThreadReadNotAllowed:
						// Same pattern as the other read-not-allowed cases: an alert whose OK
						// button runs onThreadReadNotAllowedCallback.
						AlertDialog threadReadNotAllowedAlert = AlertDialog.OpenOk
						(
							dialogParent,      // 親
							Text.Get( "bbs.title" ),      // タイトル
							Text.Get( "bbs.error.thread_read_not_allowed_when_delete_comment" ),      // スレッドの閲覧が許可されていないので削除できません
							() =>
							{
								if( onThreadReadNotAllowedCallback != null )
								{
									// 各クラスごとのコールバック処理
									onThreadReadNotAllowedCallback();
								}
							},      // OK時コールバック
							true      // OKボタン
						);
						UIMisc.ToForefront( threadReadNotAllowedAlert.gameObject, false );
						break;
				}
			};

			// スレッド内レス削除
			Singleton<BbsComManager>.Instance.DeleteThreadComment( threadID, commentIndex, callbackAfterDeleteThreadComment );
		}

		/// <summary>
		/// ブラックリストに追加
		/// </summary> 
		public void AddToBlacklist( int playerID, string playerName
								, Action onSuccessCallback = null, Action onLimitExceededCallback = null, Transform parent = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.AddToBlacklist" );

			// ダイアログ親となる親オブジェクト
			Transform dialogParent = parent;

			// 親オブジェクト未入力時は HUD を使用
			if( parent == null )
			{
				parent = HudManager.Filter.gameObject.transform;
			}

			// ブラックリストに追加プロトコルに送るコールバック関数生成
			Action callbackAfterAddToBlacklist = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.AddToBlacklist" );

				// 条件分岐
				switch( Singleton<BbsComManager>.Instance.AddToBlacklistCondition )
				{
					case AddToBlacklistCondition.Success:
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						break;
					// The limit-exceeded case is the only dialog in this class that supplies a
					// Cancel callback as well as an OK callback.
					case AddToBlacklistCondition.LimitExceeded:
						// onLimitExceededCallback is supplied as both the OK and the Cancel
						// callback, so it runs whichever of those two handlers the dialog invokes;
						// the title and message use blacklist keys, not bbs keys.
						AlertDialog alert = AlertDialog.OpenOk(
							dialogParent,      // 親
							Text.Get( "blacklist.title" ),      // タイトル
							Text.Get( "blacklist.limit_exceeded" ),      // 登録上限オーバー
							() => { if( onLimitExceededCallback != null ){ onLimitExceededCallback(); } },      // OK時コールバック
							true,      // OKボタン
							() => { if( onLimitExceededCallback != null ){ onLimitExceededCallback(); } }	// Cancelコールバック
						);
						UIMisc.ToForefront( alert.gameObject, false );
						break;
				}
			};

			// ブラックリストに追加
			Singleton<BbsComManager>.Instance.AddToBlacklist( playerID, playerName, callbackAfterAddToBlacklist );
		}

		/// <summary>
		/// ブラックリスト取得
		/// </summary> 
		public void GetBlacklist( int page, Action onSuccessCallback = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.GetBlacklist" );

			// ブラックリスト取得プロトコルに送るコールバック関数生成
			Action callbackAfterGetBlacklist = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.GetBlacklist" );

				// Only Success is handled; other conditions release the indicator and guard and
				// stop there.
				switch( Singleton<BbsComManager>.Instance.GetBlacklistCondition )
				{
					case GetBlacklistCondition.Success:
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						break;
				}
			};

			// ブラックリスト取得
			Singleton<BbsComManager>.Instance.GetBlacklist( page, callbackAfterGetBlacklist );
		}

		/// <summary>
		/// ブラックリストから削除
		/// </summary> 
		public void RemoveFromBlacklist( int playerID, Action onSuccessCallback = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.RemoveFromBlacklist" );

			// ブラックリストから削除プロトコルに送るコールバック関数生成
			Action callbackAfterRemoveFromBlacklist = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.RemoveFromBlacklist" );

				// Only Success reaches onSuccessCallback; any other condition ends silently after
				// cleanup.
				switch( Singleton<BbsComManager>.Instance.RemoveFromBlacklistCondition )
				{
					case RemoveFromBlacklistCondition.Success:
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						break;
				}
			};

			// ブラックリストから削除
			Singleton<BbsComManager>.Instance.RemoveFromBlacklist( playerID, callbackAfterRemoveFromBlacklist );
		}

		/// <summary>
		/// ブラックリストに登録されているかどうか検証
		/// </summary> 
		public void IsBlacklisted( int playerID, Action onSuccessCallback = null, Action<bool> onDeserializeCallBack = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.IsBlacklisted" );

			// ブラックリスト登録検証プロトコルに送るコールバック関数生成
			Action callbackAfterIsBlacklisted = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.IsBlacklisted" );

				// onDeserializeCallBack, an Action<bool>, goes to the manager unwrapped, so this
				// switch does not gate it; only onSuccessCallback depends on
				// IsBlacklistedCondition being Success.
				switch( Singleton<BbsComManager>.Instance.IsBlacklistedCondition )
				{
					case IsBlacklistedCondition.Success:
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						break;
				}
			};

			// ブラックリスト登録検証
			Singleton<BbsComManager>.Instance.IsBlacklisted( playerID, callbackAfterIsBlacklisted, onDeserializeCallBack );
		}

		/// <summary>
		/// ブラックリストに登録した人の一覧に自分があるかどうか検証
		/// </summary> 
		public void IsOnBlacklistOf( int playerID, Action onSuccessCallback = null, Action<bool> onDeserializeCallBack = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.IsOnBlacklistOf" );

			// ブラックリスト登録検証プロトコルに送るコールバック関数生成
			Action callbackAfterIsOnBlacklist = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.IsOnBlacklistOf" );

				// Reads IsOnBlacklistOfCondition, not IsBlacklistedCondition, so this result is
				// kept apart from IsBlacklisted; onDeserializeCallBack again bypasses this switch.
				switch( Singleton<BbsComManager>.Instance.IsOnBlacklistOfCondition )
				{
					case IsOnBlacklistOfCondition.Success:
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						break;
				}
			};

			// ブラックリスト登録検証
			Singleton<BbsComManager>.Instance.IsOnBlacklistOf( playerID, callbackAfterIsOnBlacklist, onDeserializeCallBack );
		}

		/// <summary>
		/// プレイヤーデータ（プレイヤー情報・装備）取得
		/// </summary>
		/// <description>スレッド内レス表示時決められたプレイヤー分のプレイヤーデータを取得する</description>
		public void GetPlayerData( int threadID, int[] playerIDs, Action onSuccessCallback = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.GetPlayerData" );

			// プレイヤーデータ（プレイヤー情報・装備）取得プロトコルに送るコールバック関数生成
			Action callbackAfterGetPlayerData = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.GetPlayerData" );

				// Success is the only handled condition; playerIDs and threadID go to the manager
				// unchanged, with no check in this method for a null or empty array.
				switch( Singleton<BbsComManager>.Instance.GetPlayerDataCondition )
				{
					case GetPlayerDataCondition.Success:
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						break;
				}
			};

			// プレイヤーデータ（プレイヤー情報・装備）取得
			Singleton<BbsComManager>.Instance.GetPlayerData( threadID, playerIDs, callbackAfterGetPlayerData );
		}

		/// <summary>
		/// プレイヤーデータ（ブラックリスト）取得
		/// </summary>
		/// <description>ブラックリスト画面に表示するプレイヤー用プレイヤーデータを取得する</description>
		public void GetPlayerDataForBlacklist( int[] playerIDs, Action onSuccessCallback = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.GetPlayerDataForBlacklist" );

			// プレイヤーデータ（ブラックリスト）取得プロトコルに送るコールバック関数生成
			Action callbackAfterGetPlayerDataForBlacklist = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.GetPlayerDataForBlacklist" );

				// Reads GetPlayerDataForBLCondition, a separate property from
				// GetPlayerDataCondition, so the two player-data requests keep their results
				// apart.
				switch( Singleton<BbsComManager>.Instance.GetPlayerDataForBLCondition )
				{
					case GetPlayerDataForBLCondition.Success:
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						break;
				}
			};

			// プレイヤーデータ（ブラックリスト）取得
			Singleton<BbsComManager>.Instance.GetPlayerDataForBlacklist( playerIDs, callbackAfterGetPlayerDataForBlacklist );
		}

		/// <summary>
		/// フレンド取得
		/// </summary> 
		public void GetFriends( Action onSuccessCallback = null )
		{
			// 通信インジケータを開く
			OpenLoadingIndicator();

			// ALERTタッチガード
			TouchGuardManager.Guard( "BbsComCaller.GetFriends" );

			// Get friend プロトコルに送るコールバック関数生成
			Action callbackAfterGetFriends = () =>
			{
				// 通信インジケータを閉じる
				if( loadingIndicator != null )
				{
					loadingIndicator.Close();
				}

				// ALERTタッチガード解除
				TouchGuardManager.Unguard( "BbsComCaller.GetFriends" );

				// Like the other single-case switches, only Success runs the caller's delegate;
				// this request takes no arguments besides the callback.
				switch( Singleton<BbsComManager>.Instance.GetFriendsCondition )
				{
					case GetFriendsCondition.Success:
						if( onSuccessCallback != null )
						{
							// 各クラスごとのコールバック処理
							onSuccessCallback();
						}
						break;
				}
			};

			// フレンド取得
			Singleton<BbsComManager>.Instance.GetFriends( callbackAfterGetFriends );
		}
	}
}
