using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using TeldaRel.AssetBundle;
using Landetix.GameComponent.Login;
using Landetix.Library;
using Landetix.Dao.MutableDao;
using Landetix.TransactionObject;

namespace Landetix.GameComponent.Login
{
	/// <summary>
	///  ジョブを封入した容器クラス
	/// </summary>
	public class JobComposer
	{
		/// <summary>
		/// 隠しコマンドコード
		/// </summary>
		public const string HiddenCommand = "HiddenCommand";

		/// <summary>
		/// 読み込み進捗率通知用クラス
		/// </summary>
		public JobListProgressNotifier jobListProgressNotifier = null;

		/// <summary>
		/// タイトルシーンの引数
		/// </summary>
		private TitleSceneParam titleSceneParam = null;

		/// <summary>
		/// ジョブを封入した容器クラスのコンストラクタ
		/// </summary>
		/// <param name="titleLoadJob">タイトルシーン読み込みジョブ</param>
		/// <param name="allAssetProcessJob">アセット全般初期化ジョブ</param>
		/// <param name="assetBundleDownloadJob">アセットバンドルダウンロードジョブ</param>
		/// <param name="jobListProgressNotifier">読み込み進捗率通知用クラス</param>
		public JobComposer (SerializeJob titleLoadJob,
		                   SerializeJob allAssetProcessJob,
		                   AsyncJob<IAssetDownloadWaitObject> assetBundleDownloadJob,
		                   TitleSceneParam titleSceneParam,
		                   JobListProgressNotifier jobListProgressNotifier)
		{
			TitleLoadJob = titleLoadJob;
			AllAssetProcessJob = allAssetProcessJob;
			AssetBundleDownloadJob = assetBundleDownloadJob;
			this.titleSceneParam = titleSceneParam;
			this.jobListProgressNotifier = jobListProgressNotifier;
		}

		/// <summary>
		/// タイトルシーン読み込みジョブを取得する
		/// </summary>
		/// <value>The title load job.</value>
		public SerializeJob TitleLoadJob
		{
			get;
			private set;
		}

		/// <summary>
		/// アセット全般初期化ジョブを取得する
		/// </summary>
		/// <value>アセット全般初期化ジョブ</value>
		public SerializeJob AllAssetProcessJob
		{
			get;
			private set;
		}

		/// <summary>
		/// アセットバンドルダウンロードジョブを取得する
		/// </summary>
		/// <value>アセットバンドルダウンロードジョブ</value>
		public AsyncJob<IAssetDownloadWaitObject> AssetBundleDownloadJob
		{
			get;
			private set;
		}

		/// <summary>
		/// ジョブがすべて終了したかを取得する
		/// </summary>
		/// <value><c>true</c> if is all done; otherwise, <c>false</c>.</value>
		public bool IsAllDone
		{
			get
			{
				// The asset bundle download job is not part of this check, so all done can be true
				// while the download is still running.
				return (TitleLoadJob.IsDone && AllAssetProcessJob.IsDone);
			}
		}

		/// <summary>
		/// タイトルシーンのみジャンプ開始するかを取得する
		/// </summary>
		/// <value><c>true</c> タイトルシーンのみジャンプ; otherwise, <c>false</c>.</value>
		public bool IsOnlyTitle
		{
			get
			{
				// A null title scene parameter means a fresh start, so this and the other
				// return-reason flags are all false then.
				return (titleSceneParam != null) &&
					titleSceneParam.ReturnToTitleType == ReturnToTitleType.ONLY_TITLE;
			}
		}

		/// <summary>
		/// 終了コールバックされたかを取得する
		/// </summary>
		/// <value><c>true</c> 終了コールバック; otherwise, <c>false</c>.</value>
		public bool IsQuit
		{
			get
			{
				return (titleSceneParam != null) &&
					titleSceneParam.ReturnToTitleType == ReturnToTitleType.QUIT;
			}
		}

		/// <summary>
		/// アプリバージョンアップするかを取得する
		/// </summary>
		/// <value><c>true</c> アプリバージョンアップ; otherwise, <c>false</c>.</value>
		public bool IsUnmatchedClientVersion
		{
			get
			{
				// Both the error code and the store flag must hold; the error alone does not count
				// as a version mismatch.
				return (titleSceneParam != null) &&
					titleSceneParam.SakashoErrorId == SakashoErrorId.SAKASHO_ERROR_123
						&& titleSceneParam.IsOpeningStore;
			}
		}

		/// <summary>
		/// 隠しコマンドを起動するかを取得する
		/// </summary>
		/// <value><c>true</c> 隠しコマンド; otherwise, <c>false</c>.</value>
		public bool IsHiddenCommand
		{
			get
			{
				// The cause code is stored as a string, so the numeric error ID is turned into its
				// decimal text before comparing.
				return (titleSceneParam != null) &&
					titleSceneParam.CauseErrorCode != null &&
					((int)SakashoErrorId.SAKASHO_ERROR_1014).ToString().Equals(titleSceneParam.CauseErrorCode);
			}
		}

		/// <summary>
		/// アカウントがBANされているかを取得する
		/// </summary>
		/// <value><c>true</c> アカウントBAN; otherwise, <c>false</c>.</value>
		public bool IsAccountDeny
		{
			get
			{
				return (titleSceneParam != null) &&
					titleSceneParam.SakashoErrorId == SakashoErrorId.SAKASHO_ERROR_171;
			}
		}

		/// <summary>
		/// ジョブを実行する
		/// </summary>
		public void Run()
		{
			// Both jobs are started here without waiting, so they run side by side; the download
			// job is not started by this method.
			JobManager.Run(TitleLoadJob);// タイトルシーンの読み込みを開始する
			JobManager.Run(AllAssetProcessJob);// アセット全般初期化
		}

		/// <summary>
		/// 読み込み進捗率通知用コルーチンを取得する
		/// </summary>
		/// <returns>The start progress enumerator.</returns>
		public IEnumerator GetStartProgressEnumerator()
		{
			// 読み込み進捗率通知を開始する
			return jobListProgressNotifier.GetStartProgressEnumerator();
		}
	}
}
