/*
 * Creates a post-login job step that installs hooks for the session. It adds a RankUp handler on
 * the user model that sets the friend limit from the rank master. It also sets the Validate
 * delegates for searched player info, main unit data and user data entries.
 */
using System;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Friend;
using Landetix.Model;
using Landetix.Model.Friend;
using Landetix.Model.RankMatch;
using Landetix.TransactionObject;
using Landetix.Model.User;

namespace Landetix.GameComponent.Login 
{
	public class SetEventsPostLoginJobCreator 
	{
		public IJob Create ()
		{
			return new Job(SetEvents, "SetEventsPostLoginJob");
		}

		//フレンド数をランクに合わせて更新するイベントを登録する。
		//ランダムマッチの結果オブジェクトから、レベル、ランク、戦力を取り出す処理を登録する。
		//ポストログイン処理の開始から登録が必要なため、この処理は前倒しで行う。
		private void SetEvents()
		{
			//ランクに合わせてフレンド数を更新するイベントの登録
			var user = ModelFacade.Get<UserModel>();
			// The handler reads user.Rank when the event fires, so it uses the new rank. Using +=
			// means each run of this job adds another handler.
			user.RankUp += () => {
				var rankMaster = TeldaRel.Transaction.Dao.GetInstance<RankMaster>();
				var entry = rankMaster.FindFromRank(user.Rank);
				// A rank with no RankMaster entry throws instead of sending a friend limit.
				if(entry == null)
				{
					throw new Exception(string.Format("Could not find RankMasterEnrty of rank {0}", user.Rank));
				}

				TransactionManager.EnqueueAndExec(new SakashoSetFriendsLimit(entry.FriendsLimit, null));
			};
			
			//SearchedPlayerInfomationのValidate処理を設定
			var searchedPlayerInfoValidator = new SearchedPlayerInfoValidator();
			// Assigning with = replaces any delegate set earlier on this type-level field, so the
			// latest validator wins.
			SearchedPlayerInfomation.Validate = obj => searchedPlayerInfoValidator.Validate(obj);

			//UserMainUnitDataEntryのValidate処理を設定
			var userMainUnitDataValidator = new UserMainUnitDataValidator();
			Dao.PlayerData.UserMainUnitDataEntry.Validate = obj => userMainUnitDataValidator.Validate(obj);
			
			//UserDataEntryのValidate処理を設定
			var userValidator = new UserDataValidator();
			Dao.PlayerData.UserDataEntry.Validate = obj => userValidator.Validate(obj);
		}
	}
}
