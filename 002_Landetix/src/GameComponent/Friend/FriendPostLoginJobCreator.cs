/*
 * Builds the friend work that runs after login as a parallel job with two branches. One branch
 * runs in order: update character rarity, make sure helper data is present, reconcile the server's
 * friend limit with the rank-based limit, and refresh the stored friend count. The other branch
 * collects and saves up to five pages of help rewards at the same time.
 */
using System.Collections.Generic;
using UnityEngine;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.TransactionObject;
using Landetix.GameComponent.Friend;
using Landetix.Dao.ImmutableDao;
namespace Landetix.GameComponent.Friend {
	/// <summary>
	/// FriendPostLoginJobCreator
	/// </summary>
    public class FriendPostLoginJobCreator {
        
        public FriendPostLoginJobCreator() {
        }
        
		public IJob Create() {
            ParallelJob parallelJob = new ParallelJob( "FriendPostLoginJob" );
            
            SerializeJob friendLoginJob = new SerializeJob( "FriendLoginSerializeJob" );
            friendLoginJob.AddJob( new Job( () => {
                CharacterRarityUpdater upater = new CharacterRarityUpdater();
                upater.UpdateCharacterRarity();
            }, "UpdateCharacterRarity" ), false );
            
            friendLoginJob.AddJob( new Job( CheckUserHelperData(), "CheckUserHelperData" ), false );
            friendLoginJob.AddJob( new Job( CheckFriendsLimit(), "CheckFriendsLimit" ), false );
            IJob updateFriendsNumberJob = new UpdateFriendNumberJobCreator().Create();
            friendLoginJob.AddJob( updateFriendsNumberJob, false );
            
			parallelJob.AddJob( friendLoginJob );

            IJob helpRewardJob = new CollectAndSaveHelpRewardJobCreator().Create();
            parallelJob.AddJob( helpRewardJob );

			return parallelJob;
		}
        
        private System.Collections.IEnumerator CheckUserHelperData() {
            // Expects the UserHelperData DAO to be stored in HeapManager under its type name; its
            // entry count decides whether a server refresh is needed.
            UserHelperData userHelperDataDao = HeapManager.Get( typeof( UserHelperData ).ToString() ) as UserHelperData;
            if ( userHelperDataDao.Entries<UserHelperDataEntry>().Count > 0 ) {
                yield break;
            }

            // UserHelperDataにデータが存在しない場合のみサーバからデータを取得して再度参照を試みる
            // ヘルパー編成は基本的に家の中では行えないはずだが、直接アクセスする手段がある場合の対応
            IJob helperUpdateJob = new UpdateHelperJobCreator().Create();
            // Runs the helper update as its own job and waits for it, so the next step in the
            // chain starts only after the helper data has been refreshed.
            JobManager.Run( helperUpdateJob );
            while ( !helperUpdateJob.IsDone ) {
                yield return null;
            }
        }

        /// <summary>
        /// フレンド上限数チェック
        /// フレンド上限数が、ランク上限値から算出される上限数と、サバサバ設定の上限数が異なっていた時用
        /// ランク計算値がサバサバ設定値より小さい場合、端末側でプレミアムパック購入の可能性があるが、
        /// プレミアムパックはサーバ側チェックが入るので問題ない
        /// </summary>
        /// <returns></returns>
        private System.Collections.IEnumerator CheckFriendsLimit() {
            UserModel userModel = ModelFacade.Get<UserModel>();
            int friendsLimitBasedOnRank = userModel.CurrentFriendsLimit;
            
            // Stays 0 if the get callback does not run; in that case any positive rank-based limit
            // counts as larger and is pushed to the server.
            int friendsLimitFromSakasho = 0;
            ITransactionRequest getFriendsLimitTransaction = TransactionManager.EnqueueAndExec(
                new SakashoGetFriendsLimit( (int friendLimit) => {
                    friendsLimitFromSakasho = friendLimit;
                } )
            );
            while ( !getFriendsLimitTransaction.IsDone ) {
                yield return null;
            }
            
            if ( friendsLimitBasedOnRank == friendsLimitFromSakasho ) {
                yield break;
            }
            
            // ランクから計算したフレンド上限数の方が値が小さい場合、プレミアムパックを解除されたケースが一番可能性が高い
            // とはいえ、サーバ側で2重チェックがかかる仕組みなので、積極的にNGにするのはやめておく
            if ( friendsLimitBasedOnRank < friendsLimitFromSakasho ) {
                yield break;
            }
            
            // フレンド上限がおかしい場合は、サバサバ側の値を更新する
            if ( friendsLimitBasedOnRank > friendsLimitFromSakasho ) {
                ITransactionRequest setFriendsLimitTransaction = TransactionManager.EnqueueAndExec(
                    new SakashoSetFriendsLimit( friendsLimitBasedOnRank, null )
                );
                while ( !setFriendsLimitTransaction.IsDone ) {
                    yield return null;
                }
            }
        }
    }
}
