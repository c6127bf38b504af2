/*
 * Turns each bulletin-board, blacklist, friend-list and player-data request into a queued
 * transaction, and exposes each outcome through one condition property per operation. Every
 * request method builds success and error closures that write the result into that property and
 * then invoke the optional onDoneCallback. It hands them to TransactionManager.EnqueueAndExec and
 * marks the property Waiting once the transaction is queued. Some methods first consult the cached
 * BbsModel (own thread exists, comment words valid, blacklist full); on those paths they set the
 * result and call onDoneCallback at once, sending nothing. Awake resets every property to
 * Initialized and fetches the model, so calls that read the model depend on Awake having run.
 */
using UnityEngine;
using TeldaRel;
using TeldaRel.Transaction;

using Landetix.Model;
using Landetix.Model.Bbs;

namespace Landetix.GameComponent.Bbs
{
	/// <summary>
	/// 掲示板 - NWHミドルウェアAPIのマネージャクラス
	/// このクラスから各NWHミドルウェア処理を呼び出して、Callbackで受け取る
	/// </summary>
	public class BbsComManager : Singleton<BbsComManager>
	{
		#region Properties

		/// <summary>
		/// Fetched from ModelFacade in Initialize. It is read by the pre-checks in CreateThread,
		/// DeleteThread, CreateThreadComment and AddToBlacklist and by the GetThreads success
		/// closure, so it must be set before any of these runs.
		/// </summary>
		private BbsModel bbsModel;

		/// <summary>
		/// One outcome property per operation, publicly readable but written only inside this
		/// class. Each request sets Waiting after queuing, and its closures replace that with the
		/// result. Overlapping calls of the same method share one property, so the last write wins.
		/// </summary>
		public CreateThreadCondition CreateThreadCondition { get; private set; }
		public GetThreadsCondition GetThreadsCondition { get; private set; }
		public DeleteThreadCondition DeleteThreadCondition { get; private set; }
		public UpdateThreadCondition UpdateThreadCondition { get; private set; }
		public CreateThreadCommentCondition CreateThreadCommentCondition { get; private set; }
		public GetThreadCommentsCondition GetThreadCommentsCondition { get; private set; }
		public DeleteThreadCommentCondition DeleteThreadCommentCondition { get; private set; }

		/// <summary>
		/// The blacklist outcomes follow the same Initialized, then Waiting, then result sequence
		/// as the thread properties above.
		/// </summary>
		public AddToBlacklistCondition AddToBlacklistCondition { get; private set; }
		public GetBlacklistCondition GetBlacklistCondition { get; private set; }
		public RemoveFromBlacklistCondition RemoveFromBlacklistCondition { get; private set; }
		public IsBlacklistedCondition IsBlacklistedCondition { get; private set; }
		public IsOnBlacklistOfCondition IsOnBlacklistOfCondition { get; private set; }

		public GetPlayerDataCondition GetPlayerDataCondition { get; private set; }
		public GetFriendsCondition GetFriendsCondition { get; private set; }
		public GetPlayerDataForBLCondition GetPlayerDataForBLCondition { get; private set; }

		#endregion

		#region Monobehaviour

		protected override void Awake()
		{
			base.Awake();

			Initialize();
		}

		#endregion
		
		#region Public Methods

		/// <summary>
		/// Puts every condition back to Initialized and loads the BbsModel. Awake is its only
		/// caller, so each instance starts with all conditions at Initialized.
		/// </summary>
		private void Initialize()
		{
			//条件
			CreateThreadCondition = CreateThreadCondition.Initialized;
			GetThreadsCondition = GetThreadsCondition.Initialized;
			DeleteThreadCondition = DeleteThreadCondition.Initialized;
			UpdateThreadCondition = UpdateThreadCondition.Initialized;
			CreateThreadCommentCondition = CreateThreadCommentCondition.Initialized;
			GetThreadCommentsCondition = GetThreadCommentsCondition.Initialized;
			DeleteThreadCommentCondition = DeleteThreadCommentCondition.Initialized;

			AddToBlacklistCondition = AddToBlacklistCondition.Initialized;
			GetBlacklistCondition = GetBlacklistCondition.Initialized;
			RemoveFromBlacklistCondition = RemoveFromBlacklistCondition.Initialized;
			IsBlacklistedCondition = IsBlacklistedCondition.Initialized;
			IsOnBlacklistOfCondition = IsOnBlacklistOfCondition.Initialized;

			GetPlayerDataCondition = GetPlayerDataCondition.Initialized;
			GetFriendsCondition = GetFriendsCondition.Initialized;
			GetPlayerDataForBLCondition = GetPlayerDataForBLCondition.Initialized;

			//モデル
			bbsModel = ModelFacade.Get<BbsModel>();
		}

		#region NWH API Event

		/// <summary>
		/// 掲示板作成
		/// </summary>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void CreateThread(System.Action onDoneCallback = null)
		{
			//自分の掲示板が存在している場合はスキップ
			if (bbsModel.IsSelfThreadExisted)
			{
				// No request is sent when the model already records an own thread. The callback
				// runs synchronously, before CreateThread returns.
				CreateThreadCondition = CreateThreadCondition.Existed;
				if (onDoneCallback != null) { onDoneCallback(); }
				return;
			}

			// Both closures report through the same onDoneCallback. The caller therefore tells
			// success from failure by reading CreateThreadCondition, not by which callback ran.
			System.Action onSuccess =
			() =>
			{
				CreateThreadCondition = CreateThreadCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onError =
			() =>
			{
				CreateThreadCondition = CreateThreadCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			TransactionManager.EnqueueAndExec(
			new Landetix.TransactionObject.SakashoBbsCreateThread(onSuccess, onError));

			// Assigned after the transaction is queued; the result closures overwrite it when they
			// run.
			CreateThreadCondition = CreateThreadCondition.Waiting;
		}

		/// <summary>
		/// 掲示板 一覧取得
		/// </summary>
		/// <param name="threadOwnerID">対象のプレイヤー</param>
		/// <param name="getThreadNum">取得する件数</param>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void GetThreads(int threadOwnerID, int getThreadNum, System.Action onDoneCallback = null)
		{
			// The closures capture threadOwnerID and onDoneCallback, so the success check below
			// uses the owner this particular call asked about.
			System.Action onSuccess = 
			() =>
			{
				// Even a successful response is split by looking the owner up in the model. No
				// thread for threadOwnerID yields NotExist; a found thread yields Success.
				if (bbsModel.GetThreadByOwnerID(threadOwnerID) == null)
				{
					//レスポンス成功 - スレッドは削除されている
					GetThreadsCondition = GetThreadsCondition.NotExist;
				}
				else
				{
					GetThreadsCondition = GetThreadsCondition.Success;
				}
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onError =
			() =>
			{
				GetThreadsCondition = GetThreadsCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			TransactionManager.EnqueueAndExec(
			new Landetix.TransactionObject.SakashoBbsGetThreads(threadOwnerID, getThreadNum, onSuccess, onError));

			GetThreadsCondition = GetThreadsCondition.Waiting;
		}

		/// <summary>
		/// 掲示板 削除
		/// </summary>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void DeleteThread(System.Action onDoneCallback = null)
		{
			//スレッドが存在しない場合はスキップ
			if (!bbsModel.IsSelfThreadExisted)
			{
				// Mirror of CreateThread's guard: with no own thread recorded there is nothing to
				// delete. NotExist is set and the callback fires without a request.
				DeleteThreadCondition = DeleteThreadCondition.NotExist;
				if (onDoneCallback != null) { onDoneCallback(); }
				return;
			}

			System.Action onSuccess =
			() =>
			{
				DeleteThreadCondition = DeleteThreadCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onError =
			() =>
			{
				DeleteThreadCondition = DeleteThreadCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			// SelfThreadID is an int read while the transaction is built, so a later change in the
			// model does not alter this request.
			TransactionManager.EnqueueAndExec(
			new Landetix.TransactionObject.SakashoBbsDeleteThread(
				bbsModel.SelfThreadID, onSuccess, onError));

			DeleteThreadCondition = DeleteThreadCondition.Waiting;
		}

		/// <summary>
		/// 掲示板 編集
		/// </summary>
		/// <param name="maxComments">最大コメント件数</param>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void UpdateThreadMaxComments(int threadID, int maxComments, System.Action onDoneCallback = null)
		{
			// Unlike create and delete, this call has no model pre-check; threadID and maxComments
			// go to the transaction as given.
			System.Action onSuccess =
			() =>
			{
				UpdateThreadCondition = UpdateThreadCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onError =
			() =>
			{
				UpdateThreadCondition = UpdateThreadCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			TransactionManager.EnqueueAndExec(
			new Landetix.TransactionObject.SakashoBbsUpdateThread(
				threadID, maxComments, onSuccess, onError));

			UpdateThreadCondition = UpdateThreadCondition.Waiting;
		}

		/// <summary>
		/// 掲示板 コメント登録
		/// </summary>
		/// <param name="threadID">掲示板ID</param>
		/// <param name="threadOwnerID">掲示板の所有者</param>
		/// <param name="content">コメント内容</param>
		/// <param name="writerID">書込み者のプレイヤーID</param>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void CreateThreadComment(int threadID, int threadOwnerID,
			string content, int writerID, System.Action onDoneCallback = null)
		{
			// Content rejected by the model's local word check never reaches the server.
			// InvalidCommentWords is set and the callback fires immediately.
			if (!bbsModel.IsValidCommentWords(content))
			{
				CreateThreadCommentCondition = CreateThreadCommentCondition.InvalidCommentWords;
				if (onDoneCallback != null) { onDoneCallback(); }
				return;
			}

			System.Action onSuccess =
			() =>
			{
				CreateThreadCommentCondition = CreateThreadCommentCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			// This callback receives an error ID and maps it to a specific condition. onOtherError
			// below takes no ID and always sets the generic Error.
			System.Action<global::SakashoErrorId> onSakashoError =
			(SakashoErrorId errorid) =>
			{

				// Only the four listed IDs change the condition. Any other ID leaves
				// CreateThreadCommentCondition at whatever it held, yet onDoneCallback still runs.
				switch (errorid)
				{
					//NG用語が含まれている場合のエラー
					case SakashoErrorId.MIDDLEWARE_SERVER_NGWORD_IS_INCLUDED:
						CreateThreadCommentCondition = CreateThreadCommentCondition.NgWordIncluded;
						break;
					//スレッドのコメント上限件数を超えている場合のエラー
					case SakashoErrorId.MIDDLEWARE_SERVER_BBS_MAX_COMMENTS_OVER:
						CreateThreadCommentCondition = CreateThreadCommentCondition.MaxComments;
						break;
					//スレッドが見つからない場合のエラー
					case SakashoErrorId.MIDDLEWARE_SERVER_BBS_THREAD_NOT_FOUND_ERROR:
						CreateThreadCommentCondition = CreateThreadCommentCondition.ThreadNotFound;
						break;
					//スレッド閲覧がキャンセルされている場合のエラー
					case SakashoErrorId.MIDDLEWARE_SERVER_BBS_THREAD_READ_NOT_ALLOW_ERROR:
						CreateThreadCommentCondition = CreateThreadCommentCondition.ThreadReadNotAllowed;
						break;
				}

				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onOtherError =
			() =>
			{
				CreateThreadCommentCondition = CreateThreadCommentCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			// The transaction gets both error paths, and the one it invokes decides whether a
			// specific condition or the generic Error is recorded.
			TransactionManager.EnqueueAndExec(
				new Landetix.TransactionObject.SakashoBbsCreateThreadComment(
				threadID, threadOwnerID, content, writerID, onSuccess, onSakashoError, onOtherError));

			CreateThreadCommentCondition = CreateThreadCommentCondition.Waiting;
		}

		/// <summary>
		/// 掲示板 コメント一覧取得
		/// </summary>
		/// <param name="threadID">掲示板ID</param>
		/// <param name="page">取得ページ</param>
		/// <param name="num">取得件数</param>
		/// <param name="isCacheCommentData">タイトル再起動時にフレンド以外のコメントも表示するためにキャッシュしておくかどうか</param>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void GetThreadComments(int threadID, int page, int num,
			bool isCacheCommentData = true, System.Action onDoneCallback = null, 
			System.Action<int> onDeserializeCallBack = null)
		{
			System.Action onSuccess =
			() =>
			{
				GetThreadCommentsCondition = GetThreadCommentsCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			// Only read-not-allowed is mapped here. Other IDs leave GetThreadCommentsCondition
			// unchanged while still invoking onDoneCallback.
			System.Action<global::SakashoErrorId> onSakashoError =
			(SakashoErrorId errorid) =>
			{
				switch (errorid)
				{
					//スレッドに対する権限（他プレイヤーがユーザの掲示板を閲覧不可）
					case SakashoErrorId.MIDDLEWARE_SERVER_BBS_THREAD_READ_NOT_ALLOW_ERROR:
						GetThreadCommentsCondition = GetThreadCommentsCondition.ThreadReadNotAllowed;
						break;
				}
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onOtherError =
			() =>
			{
				GetThreadCommentsCondition = GetThreadCommentsCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			// isCacheCommentData and onDeserializeCallBack pass straight through to the
			// transaction; this class neither reads nor calls them.
			TransactionManager.EnqueueAndExec(
				new Landetix.TransactionObject.SakashoBbsGetThreadComments(
				threadID, page, num, isCacheCommentData, onSuccess, onSakashoError, onOtherError, onDeserializeCallBack));

			GetThreadCommentsCondition = GetThreadCommentsCondition.Waiting;
		}

		/// <summary>
		/// 掲示板 コメント削除
		/// </summary>
		/// <param name="threadID">掲示板ID</param>
		/// <param name="commentIndex">コメントIndex</param>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void DeleteThreadComment(int threadID, int commentIndex, System.Action onDoneCallback = null)
		{
			System.Action onSuccess =
			() =>
			{
				DeleteThreadCommentCondition = DeleteThreadCommentCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action<global::SakashoErrorId> onSakashoError =
			(SakashoErrorId errorid) =>
			{
				// Thread-missing, comment-missing and read-not-allowed each get their own
				// condition. Any other ID leaves DeleteThreadCommentCondition as it was but still
				// calls onDoneCallback.
				switch (errorid)
				{
					//スレッドが見つからない場合のエラー
					case SakashoErrorId.MIDDLEWARE_SERVER_BBS_THREAD_NOT_FOUND_ERROR:
						DeleteThreadCommentCondition = DeleteThreadCommentCondition.ThreadNotFound;
						break;
					//コメントが見つからない
					case SakashoErrorId.MIDDLEWARE_SERVER_BBS_COMMENT_NOT_FOUND_ERROR:
						DeleteThreadCommentCondition = DeleteThreadCommentCondition.CommentNotFound;
						break;
					//スレッド閲覧がキャンセルされている場合のエラー
					case SakashoErrorId.MIDDLEWARE_SERVER_BBS_THREAD_READ_NOT_ALLOW_ERROR:
						DeleteThreadCommentCondition = DeleteThreadCommentCondition.ThreadReadNotAllowed;
						break;
				}

				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onOtherError =
			() =>
			{
				DeleteThreadCommentCondition = DeleteThreadCommentCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			TransactionManager.EnqueueAndExec(
				new Landetix.TransactionObject.SakashoBbsDeleteThreadComment(
				threadID, commentIndex, onSuccess, onSakashoError, onOtherError));

			DeleteThreadCommentCondition = DeleteThreadCommentCondition.Waiting;
		}

		/// <summary>
		/// ブラックリスト登録
		/// </summary>
		/// <param name="playerID">プレイヤーID</param>
		/// <param name="playerName">プレイヤー名</param>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void AddToBlacklist(int playerID, string playerName, System.Action onDoneCallback = null)
		{
			//登録件数超過の場合はスキップ
			if (bbsModel.IsBlacklistLimitExceeded)
			{
				// The local limit check and the server's count-over error both end in
				// LimitExceeded, so callers handle one state whichever side caught it.
				AddToBlacklistCondition = AddToBlacklistCondition.LimitExceeded;
				if (onDoneCallback != null) { onDoneCallback(); }
				return;
			}

			System.Action onSuccess =
			() =>
			{
				AddToBlacklistCondition = AddToBlacklistCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action<global::SakashoErrorId> onSakashoError =
			(SakashoErrorId errorid) =>
			{
				switch (errorid)
				{
					//リスト上限件数を超えている場合のエラー
					case SakashoErrorId.MIDDLEWARE_SERVER_BLACK_LIST_ADD_COUNT_OVER:
						AddToBlacklistCondition = AddToBlacklistCondition.LimitExceeded;
						break;
				}

				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onOtherError =
			() =>
			{
				AddToBlacklistCondition = AddToBlacklistCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			TransactionManager.EnqueueAndExec(
				new Landetix.TransactionObject.SakashoPlayerBlacklistAddToBlacklist(
				playerID, playerName, onSuccess, onSakashoError, onOtherError));


			AddToBlacklistCondition = AddToBlacklistCondition.Waiting;
		}

		/// <summary>
		/// ブラックリスト一覧取得
		/// </summary>
		/// <param name="page">取得ページ</param>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void GetBlacklist(int page, System.Action onDoneCallback = null)
		{
			// GetBlacklist, RemoveFromBlacklist, IsBlacklisted, IsOnBlacklistOf, the player-data
			// requests and GetFriends have no pre-check and a single error closure. Every failure
			// in them is reported as plain Error.
			System.Action onSuccess =
			() => 
			{
				GetBlacklistCondition = GetBlacklistCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onError =
			() =>
			{
				GetBlacklistCondition = GetBlacklistCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			TransactionManager.EnqueueAndExec(
				new Landetix.TransactionObject.SakashoPlayerBlacklistGetBlacklist(
				page, onSuccess, onError));

			GetBlacklistCondition = GetBlacklistCondition.Waiting;
		}

		/// <summary>
		/// ブラックリスト削除
		/// </summary>
		/// <param name="playerID">プレイヤーID</param>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void RemoveFromBlacklist(int playerID, System.Action onDoneCallback = null)
		{
			System.Action onSuccess =
			() =>
			{
				RemoveFromBlacklistCondition = RemoveFromBlacklistCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onError =
			() =>
			{
				RemoveFromBlacklistCondition = RemoveFromBlacklistCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};


			TransactionManager.EnqueueAndExec(
				new Landetix.TransactionObject.SakashoPlayerBlacklistRemoveFromBlacklist(
				playerID, onSuccess, onError));

			RemoveFromBlacklistCondition = RemoveFromBlacklistCondition.Waiting;
		}

		/// <summary>
		/// ブラックリスト登録済みか
		/// </summary>
		/// <param name="playerID">プレイヤーID</param>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void IsBlacklisted(int playerID,
			System.Action onDoneCallback = null, System.Action<bool> onDeserializeCallBack = null)
		{
			System.Action onSuccess =
			() =>
			{
				IsBlacklistedCondition = IsBlacklistedCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onError =
			() =>
			{
				IsBlacklistedCondition = IsBlacklistedCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			// The condition records only whether the call succeeded. The yes/no answer is handed
			// to the transaction through onDeserializeCallBack.
			TransactionManager.EnqueueAndExec(
				new Landetix.TransactionObject.SakashoPlayerBlacklistIsBlacklisted(
				playerID, onSuccess, onError, onDeserializeCallBack));

			IsBlacklistedCondition = IsBlacklistedCondition.Waiting;
		}

		/// <summary>
		/// 相手のブラックリストに登録されているか
		/// </summary>
		/// <param name="playerID">プレイヤーID</param>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void IsOnBlacklistOf(int playerID,
			System.Action onDoneCallback = null, System.Action<bool> onDeserializeCallBack = null)
		{
			System.Action onSuccess =
			() =>
			{
				IsOnBlacklistOfCondition = IsOnBlacklistOfCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onError =
			() =>
			{
				IsOnBlacklistOfCondition = IsOnBlacklistOfCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			// Same split as IsBlacklisted: the condition tracks the call, and
			// onDeserializeCallBack receives the answer.
			TransactionManager.EnqueueAndExec(
				new Landetix.TransactionObject.SakashoPlayerBlacklistIsOnBlacklistOf(
				playerID, onSuccess, onError, onDeserializeCallBack));

			IsOnBlacklistOfCondition = IsOnBlacklistOfCondition.Waiting;
		}

		/// <summary>
		/// プレイヤー情報取得（掲示板用）
		/// 自分の掲示板用にプレイヤーIDリストを渡す場合はthreadIDを必ず指定する
		/// </summary>
		/// <param name="threadID">掲示板ID（自分か専属プレイヤーの場合は-1を入れる）</param>
		/// <param name="playerIDs">プレイヤーID</param>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void GetPlayerData(int threadID, int[] playerIDs, System.Action onDoneCallback = null)
		{
			System.Action onSuccess =
			() =>
			{
				GetPlayerDataCondition = GetPlayerDataCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onError =
			() =>
			{
				GetPlayerDataCondition = GetPlayerDataCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			// Uses a different transaction and condition from GetPlayerDataForBlacklist, so the
			// board and blacklist lookups are tracked independently.
			TransactionManager.EnqueueAndExec(
			new Landetix.TransactionObject.SakashoGetPlayerDataForBbs(threadID, playerIDs, onSuccess, onError));

			GetPlayerDataCondition = GetPlayerDataCondition.Waiting;
		}

		/// <summary>
		/// プレイヤー情報取得（ブラックリスト用）
		/// </summary>
		/// <param name="playerIDs">プレイヤーID</param>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void GetPlayerDataForBlacklist(int[] playerIDs, System.Action onDoneCallback = null)
		{
			System.Action onSuccess =
			() =>
			{
				GetPlayerDataForBLCondition = GetPlayerDataForBLCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onError =
			() =>
			{
				GetPlayerDataForBLCondition = GetPlayerDataForBLCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			TransactionManager.EnqueueAndExec(
			new Landetix.TransactionObject.SakashoGetPlayerDataForBlacklist(playerIDs, onSuccess, onError));

			GetPlayerDataForBLCondition = GetPlayerDataForBLCondition.Waiting;
		}

		#endregion

		/// <summary>
		/// フレンドリスト取得
		/// </summary>
		/// <param name="onDoneCallback">NWH開始後のコールバック（成功、失敗関係なく）</param>
		public void GetFriends(System.Action onDoneCallback = null)
		{
			System.Action onSuccess =
			() =>
			{
				GetFriendsCondition = GetFriendsCondition.Success;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			System.Action onError =
			() =>
			{
				GetFriendsCondition = GetFriendsCondition.Error;
				if (onDoneCallback != null) { onDoneCallback(); }
			};

			//フレンド・フレンドリクエストリストをキャッシュしたいのでモデルに渡す
			TransactionManager.EnqueueAndExec(
				new Landetix.TransactionObject.SakashoGetFriendsForBbs(onSuccess, onError));

			GetFriendsCondition = GetFriendsCondition.Waiting;
		}

		#endregion
	}
}
