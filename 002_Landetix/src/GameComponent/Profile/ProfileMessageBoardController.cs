/*
 * Shows a preview of a profile's message board and hands off to a full board controller when the
 * panel expands. Communication is a chain of callbacks. For another player's profile it first
 * checks whether the viewer blacklisted them, then whether they blacklisted the viewer, and goes
 * on only if they did not. The owner's profile starts at the friend fetch. Threads, comments and
 * commenter data are fetched in turn. The chain ends by spawning the comment scroll view or by
 * showing an error, and either ending sets isCommunicationOver. The expand and shrink hooks close
 * the preview, start the board controller and restart the chain afterwards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Scene;
using TeldaRel.Localize;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Item;
using Landetix.Model.User;
using Landetix.Model.Profile;
using Landetix.Model.Bbs;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.Profile.FavoriteCharacter;
using Landetix.GameComponent.Bbs;
using Landetix.HadoopLogs;

namespace Landetix.GameComponent.Profile
{
	public class ProfileMessageBoardController : GameBehaviour
	{
		[SerializeField]
		Transform				uiAnchorTrans;			// 返す先のアンカー
		[SerializeField]
		GameObject				prefabBbsController;	// 掲示板のプレハブ

		[SerializeField]
		UILabel					errorMessageLabel;
		[SerializeField]
		Animation				errorMessageAnimation;
		[SerializeField]
		Collider				tapCollider;

		[SerializeField]
		UnicodeSupportChecker	unicodeSupportChecker;	// Unicode対応判定クラス

		[SerializeField]
		GameObject				prefabCommentScrollView;	// コメントスクロールビューのプレハブ
		[SerializeField]
		Transform				parentCommentScrollView;	// コメントスクロールビューの生成元となるトランスフォーム

		GameObject				commentScrollViewObj;		// コメントスクロールビューのインスタンス
		BbsCommentScrollView	commentScrollView;			// コメントスクロールビュー

		ProfileController		profileCtrl;			// プロフィール管理クラス
		ProfileUserModel		profileUserModel;		// プロフィール用のデータ
		BbsModel				bbsModel;				// 掲示板用のデータ
		BbsController			bbsController;			// 掲示板管理クラス

		bool					isBlacklisted;			// 自身がブラックリストに入れている
		bool					isOnBlacklistOf;		// 相手にブラックリストに入れられている
		/// <summary>
		/// False from each StartCommunication until one of the chain's ending branches sets it
		/// true.
		/// </summary>
		bool					isCommunicationOver;	// 通信が終わったか

		public bool IsBlacklisted
		{
			get { return isBlacklisted; }
		}
		public bool IsOnBlacklistOf
		{
			get { return isOnBlacklistOf; }
		}
		public bool IsCommunicationOver
		{
			get { return isCommunicationOver; }
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="profileCtrl">プロフ画面の管理クラスのインスタンス</param>
		/// <param name="profileUserModel">プロフィール用のモデル情報</param>
		public void Initialize(
			ProfileController	profileCtrl,
			ProfileUserModel	profileUserModel )
		{
			this.profileCtrl = profileCtrl;
			this.profileUserModel = profileUserModel;
			this.bbsModel = ModelFacade.Get<BbsModel>();

			// The board controller appears only after the current frame ends, so Expanded relies
			// on that coroutine having finished.
			StartCoroutine( SpawnBbsController() );
			StartCommunication();
		}

		/// <summary>
		/// 再描画
		/// </summary>
		public void Refresh()
		{
			if( commentScrollView != null )
			{
				commentScrollView.Close();
			}

			// Playing the error animation backwards hides any earlier message before the refetch.
			PlayErrorMessageAnimation( false );

			StartCommunication();
		}

		/// <summary>
		/// 通信の開始
		/// </summary>
		private void StartCommunication()
		{
			isCommunicationOver = false;

			if( profileUserModel.IsOwn )
			{
				GetFriends();
			}
			else
			{
				GetIsBlacklistedStatus();
			}
		}

		/// <summary>
		/// フレンドの取得
		/// </summary>
		private void GetFriends()
		{
			// The next step runs from the friend fetch's callback, and this method returns without
			// waiting.
			Action playerConfigDataSentFriend = delegate ()
			{
				// 設定情報取得通信が終わったら掲示板データ取得通信を行う
				GetThread();
			};

			BbsComCaller.Instance.GetFriends( playerConfigDataSentFriend );

			BbsUtil.ColoredDebugLog( "Communication : GetFriends", "yellow" );
		}

		/// <summary>
		/// 相手のユーザー情報を見ることが出来るかの確認
		/// </summary>
		private void GetIsBlacklistedStatus()
		{
			// The reverse blacklist check starts from the "sent" callback, while the completion
			// callback only records the flag.
			Action playerConfigDataSentIsBlacklisted = delegate ()
			{
				// 相手のブラックリストの確認を行う
				GetIsOnBlacklistOfStatus();
			};

			Action<bool> playerConfigDataCompleted = delegate (bool isBlacklisted)
			{
				this.isBlacklisted = isBlacklisted;
			};

			BbsComCaller.Instance.IsBlacklisted(
				(int)profileUserModel.PlayerID,
				playerConfigDataSentIsBlacklisted,
				playerConfigDataCompleted );

			BbsUtil.ColoredDebugLog( "Communication : IsBlacklisted", "yellow" );
		}

		/// <summary>
		/// 自分のユーザー情報がを見ることが出来るかの確認
		/// </summary>
		private void GetIsOnBlacklistOfStatus()
		{
			Action playerConfigDataSentIsOnBlacklistOf = delegate ()
			{
			};

			Action<bool> playerConfigDataCompleted = delegate (bool isOnBlacklistOf)
			{
				this.isOnBlacklistOf = isOnBlacklistOf;

				// When the profile's owner has blacklisted the viewer, the chain ends here: taps
				// are disabled, the error is shown and no board data is fetched.
				if( this.isOnBlacklistOf )
				{
					// 自身がブラックリストに載っている場合は、何も行わない
					tapCollider.enabled = false;
					errorMessageLabel.text = Text.Get( "bbs.error.is_on_blacklist_of" );
					PlayErrorMessageAnimation( true );
					isCommunicationOver = true;
				}
				else
				{
					// 自身がブラックリストに載っていない場合は、次の通信を行う
					GetFriends();
				}
			};

			BbsComCaller.Instance.IsOnBlacklistOf(
				(int)profileUserModel.PlayerID,
				playerConfigDataSentIsOnBlacklistOf,
				playerConfigDataCompleted );

			BbsUtil.ColoredDebugLog( "Communication : IsOnBlacklistOf", "yellow" );
		}

		/// <summary>
		/// 掲示板データの取得
		/// </summary>
		private void GetThread()
		{
			Action getThreadCompleted = delegate ()
			{
				errorMessageLabel.text = string.Empty;
				GetComment();
			};

			Action getThreadFailed = delegate ()
			{
				// プロフィール画面による違いでエラーメッセージを分ける
				tapCollider.enabled = profileUserModel.IsOwn;
				errorMessageLabel.text = profileUserModel.IsOwn ?
					Text.Get( "bbs.error.thread_not_be_created_self" ) :
					Text.Get( "bbs.error.thread_not_be_created_others" );
				PlayErrorMessageAnimation( true );
				isCommunicationOver = true;
			};

			BbsComCaller.Instance.GetThreads(
				(int)profileUserModel.PlayerID,
				1,
				getThreadCompleted,
				getThreadFailed,
				true,
				true );

			BbsUtil.ColoredDebugLog( "Communication : GetThreads", "yellow" );
		}

		/// <summary>
		/// コメントの取得
		/// </summary>
		private void GetComment()
		{
			Action getCommentsCompleted = delegate ()
			{
				GetPlayerData();
			};

			// 指定したプレイヤーのスレッドを再度取り直して表示データなのでNOUPDATEで取ればよい
			BbsThreadDataEntry thread = bbsModel.GetThreadByOwnerID( (int)profileUserModel.PlayerID );
			if( thread != null )
			{
				BbsComCaller.Instance.GetThreadComments( thread.ThreadID, 1, 30, true, getCommentsCompleted );
			}

			BbsUtil.ColoredDebugLog( "Communication : GetThreadComments", "yellow" );
		}

		/// <summary>
		/// プレイヤーデータの取得
		/// </summary>
		private void GetPlayerData()
		{
			Action getPlayerDataCompleted = delegate ()
			{
				SpawnCommentScrollView();
				isCommunicationOver = true;
			};

			// 指定したプレイヤーのスレッドを再度取り直して表示データなのでNOUPDATEで取ればよい
			BbsThreadDataEntry thread = bbsModel.GetThreadByOwnerID( (int)profileUserModel.PlayerID );
			if( thread != null )
			{
				List<BbsCommentDataEntry> comments = bbsModel.GetAllComments( thread.ThreadID );
				// The commenter-data request runs only when the cached thread has at least one
				// comment. With no comments, or no thread, the no-comments error ends the chain.
				if( comments != null && comments.Count > 0 )
				{
					int[] playerIDs = bbsModel.GetPlayerIDsInAllComments( thread.ThreadID );
					BbsComCaller.Instance.GetPlayerData( thread.ThreadID, playerIDs, getPlayerDataCompleted );
					BbsUtil.ColoredDebugLog( "Communication : GetPlayerData", "yellow" );
					return;
				}
			}
			errorMessageLabel.text = Text.Get( "bbs.error.no_comments" );
			PlayErrorMessageAnimation( true );
			isCommunicationOver = true;
		}

		/// <summary>
		/// コメントスクロールビューの生成
		/// </summary>
		private void SpawnCommentScrollView()
		{
			// 指定したプレイヤーのスレッドを再度取り直して表示データなのでNOUPDATEで取ればよい
			BbsThreadDataEntry thread = bbsModel.GetThreadByOwnerID( (int)profileUserModel.PlayerID );

			// コメントスクロールビューを生成・初期化
			commentScrollViewObj = BbsUtil.SpawnPrefab( prefabCommentScrollView, parentCommentScrollView );
			UIMisc.ToForefront( commentScrollViewObj );
			commentScrollView = commentScrollViewObj.GetComponent<BbsCommentScrollView>();
			commentScrollView.Initialize(
				profileUserModel,
				thread,
				false,
				false,
				parentCommentScrollView );
			// In preview mode there are no delete buttons and no character icon taps, and a click
			// on any comment opens the full board through ProfileController.
			commentScrollView.SetDeleteButtonVisible( false );
			commentScrollView.EnableCharacterIconButton( false );
			commentScrollView.SetOnCommentClickAction( delegate ()
			{
				// コメントをクリックしたらプロフィール画面に処理を移す
				profileCtrl.OnClickMessageBoard();
			} );
		}

		/// <summary>
		/// 掲示板管理クラスの生成
		/// </summary>
		IEnumerator SpawnBbsController()
		{
			yield return new WaitForEndOfFrame();

			GameObject bbsControllObj = BbsUtil.SpawnPrefab( prefabBbsController, transform );
			bbsController = bbsControllObj.GetComponent<BbsController>();
		}

		/// <summary>
		/// エラーメッセージのアニメーション再生
		/// </summary>
		void PlayErrorMessageAnimation( bool isForward )
		{
			// Each state is set to run forward from 0 or backward from its end, so one clip both
			// shows and hides the message. Hiding sets speed -1 and time equal to length, so Play
			// runs the clip from its last frame back to its first.
			foreach( AnimationState state in errorMessageAnimation )
			{
				state.speed = isForward ? 1 : -1;
				state.time = isForward ? 0 : state.length;
			}
			errorMessageAnimation.Play();
		}

		/// <summary>
		/// 展開開始前処理
		/// </summary>
		public IEnumerator BeforeExpand()
		{
			PlayErrorMessageAnimation( false );
			if( commentScrollView != null )
			{
				commentScrollView.Close();
			}

			// Waits one frame at a time until the view reference reads as null. Unity's equality
			// check reports a destroyed object as null.
			while( commentScrollView != null )
			{
				yield return null;
			}
		}

		/// <summary>
		/// 展開中処理
		/// </summary>
		public void Expand()
		{
		}

		/// <summary>
		/// 収縮開始前処理
		/// </summary>
		public void Shrink()
		{
		}

		/// <summary>
		/// 展開終了後処理
		/// </summary>
		public void Expanded()
		{
			// エラーメッセージ初期化(コメントスクロールビューの削除タイミングと合わせる)
			errorMessageLabel.text = string.Empty;

			// 開ききったタイミングで描画される確率が高いのはこっちと判断
			// 戻るボタンが押されたときのアクションの設定
			Action onReturn = delegate ()
			{
				// 開く操作と同じで良いのと、共通化するほどではないので同様の処理を直接呼ぶ
				StartCoroutine( profileCtrl.CloseMessageBoardAnimation() );
			};

			// 必ず再生成になるので初期化しておく
			commentScrollViewObj = null;
			// Clearing both references keeps Refresh and BeforeExpand from acting on the closed
			// preview until the chain spawns a new one. The board controller then takes over, with
			// its return action closing the board through ProfileController.
			commentScrollView = null;

			// 掲示板管理クラスの初期化・起動
			bbsController.Initialize( profileCtrl, profileUserModel, uiAnchorTrans, unicodeSupportChecker, onReturn );

			// 開いたログの送信
			BbsOpenLog.SendOnOpen( (int)profileUserModel.PlayerID );
		}

		/// <summary>
		/// 収縮終了後処理
		/// </summary>
		public void Shrinked()
		{
			// The board controller's history entry is removed before the preview chain restarts
			// from its first step.
			HistoryManager.RemoveBackableElem( bbsController );

			StartCommunication();
		}
	}
}
