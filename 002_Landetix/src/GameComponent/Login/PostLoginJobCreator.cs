/*
 * Builds the job that runs after login. It refreshes the shop product list and recovers pending
 * purchases. It runs the friend setup and registers the rank-up and validation hooks. It then
 * checks the user name, fetches event ranking results, sends the daily log and removes one-time
 * movie resources. Each step is appended in this order to one SerializeJob named PostLoginJob.
 * Only the ranking step receives root, and it attaches a component to that object.
 */
using System.Collections;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using Landetix.Model.Friend;
using Landetix.Model.RankMatch;
using Landetix.Model.Shop;
using Landetix.TransactionObject;
using UnityEngine;
using Landetix.Model.User;

namespace Landetix.GameComponent.Login 
{
	public static class PostLoginJobCreator {
		public static IJob Create(GameObject root) 
		{
			var postLoginJob = new SerializeJob("PostLoginJob");

			// 商品リストの更新
			postLoginJob.AddJob(new Job(ShopModel.UpdateProductList, "ShopProducts::Update"));
			
			// レシーポストのリカバリ
			postLoginJob.AddJob(new Job(LoadProductsInfo.PurchaseRecoveryProcess(), "PurchaseRecoveryProcess"));

			// フレンドリスト取得
			// 初回ログイン時の推奨フレンド取得処理
			var postLoginFriendJob = new FriendPostLoginJobCreator().Create();
			postLoginJob.AddJob(postLoginFriendJob);

			// イベント設定
			var setEventsJobCreator = new SetEventsPostLoginJobCreator();
			var setEventsJob = setEventsJobCreator.Create();
			postLoginJob.AddJob(setEventsJob);

			// ユーザー名チェック
			postLoginJob.AddJob(new Job(UserNameValidationJob.Process(), "UserNameValidationJob"));

			// イベントランキング結果の取得
			var updateRankingResultJobCreator = new UpdateRankingResultJobCreator();
			postLoginJob.AddJob(updateRankingResultJobCreator.Create(root));

			//HADOOP日次ログ送信
			postLoginJob.AddJob(new Job(SendDailyDumpLog()));

			//ワンタイム系演出のリソースを削除
			var deleteOneTimeMovieJob = new Job(DeleteOneTimeMovie(), "DeleteOneTimeMovieJob");
			postLoginJob.AddJob(deleteOneTimeMovieJob);

			return postLoginJob;
		}

		/// <summary>
		/// Removes the title and opening movies only after the City tutorial is cleared; before
		/// that they are kept. The single yield lets this run as a job step.
		/// </summary>
		static IEnumerator DeleteOneTimeMovie()
		{
			if(Singleton<TutorialDirector>.Instance.IsCleared(TutorialID.City))
			{
				OneTimeMovie.DeleteTitleMovie();
				OneTimeMovie.DeleteOpeningMovie();
			}
			yield return null;
		}
		
		/// <summary>
		/// Sends the daily dump log when the step starts, then yields once so the job can complete.
		/// </summary>
		static IEnumerator SendDailyDumpLog()
		{
			new HadoopLogs.DailyDumpLog().Send();
			yield return null;
		}
	}
}
