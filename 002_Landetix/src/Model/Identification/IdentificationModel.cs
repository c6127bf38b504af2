/*
 * Decides which title a user currently holds: beginner, returner or normal. Construction loads the
 * identification master and the user's identification data and copies the registration and last
 * login bonus times from UserModel. It then records or refreshes the returner formation time if
 * the user qualifies. The public properties recompute their answer against the current time on
 * every read. Each validity period ends at local 23:59:59 of the day reached by adding the
 * master's ValidityPeriod days.
 */
using System;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.Identification
{
	public class IdentificationModel
	{
		private IdentificationMaster identificationMaster;
		private UserIdentificationData userIdentificationData;

		//現在のユーザーの登録日時
		private long registerDateTime = long.MinValue;
		//最後にログインボーナスを受け取った日時
		private long lastLoginBonusTime = long.MinValue;

		private bool isInitialized;

		public IdentificationModel ()
		{
			Initialize ();
		}

		private void Initialize ()
		{
			if (isInitialized) {
				return;
			}

			identificationMaster = TeldaRel.Transaction.Dao.GetInstance<IdentificationMaster> ();
			userIdentificationData = TeldaRel.Transaction.Dao.GetInstance<UserIdentificationData> ();
			var userModel = ModelFacade.Get<UserModel> ();
			registerDateTime = userModel.RegisterDateTime;
			lastLoginBonusTime = userModel.LastLoginBonusTime;

			// Must run after both times are copied, because IsReturnerFormed reads
			// lastLoginBonusTime.
			UpdateUserIdentificationData ();

			isInitialized = true;

		}

		//有効な肩書
		public Landetix.Dao.MasterData.Identification Identification {
			get {
				// A null or empty master list yields Normal without evaluating either period.
				// Beginner is checked before Returner, so a user meeting both is reported as
				// Beginner.
				if (GetValidIdentification () == null || GetValidIdentification ().Count == 0) {
					return Landetix.Dao.MasterData.Identification.Normal;
				}
				if (IsBeginner) {
					return Landetix.Dao.MasterData.Identification.Beginner;
				}
				if (IsReturner) {
					return Landetix.Dao.MasterData.Identification.Returner;
				}
				return Landetix.Dao.MasterData.Identification.Normal;
			}
		}

		//初心者かどうか
		public bool IsBeginner {
			get {
				var identificationMasterEntry = GetBeginnerIdentification ();
				if (identificationMasterEntry != null) {
					//現在の時刻から登録日時を引く
					var registerTime = DateUtil.UnixTimeToDateTime (registerDateTime);
					var period = BeginnerPeriod;
					var currentRegisterTimeSpan = DateUtil.UnixDateTime () - registerTime;
					var periodTimeSpan = period - registerTime;
					// Both sides subtract the same registration time, so this is the same as
					// asking whether now is at or before BeginnerPeriod.
					if (currentRegisterTimeSpan <= periodTimeSpan) {
						return true;
					}
				}
				return false;
			}
		}

		//復帰者かどうか
		public bool IsReturner {
			get {
				var identificationMasterEntry = GetReturnerIdentification ();
				if (identificationMasterEntry == null) {
					return false;
				}
				var userIdentificationDataEntry = GetUserIdentificationData (identificationMasterEntry);
				if (userIdentificationDataEntry != null) {
					var formedTime = DateUtil.UnixTimeToDateTime (userIdentificationDataEntry.FormedTime);
					var period = ReturnerPeriod;
					var currentRegisterTimeSpan = DateUtil.UnixDateTime () - formedTime;
					var periodTimeSpan = period - formedTime;
					// Same comparison as IsBeginner, measured from FormedTime: true while now is
					// at or before ReturnerPeriod. With no formation record the user is never a
					// returner.
					if (currentRegisterTimeSpan <= periodTimeSpan) {
						return true;
					}
				}
				return false;
			}
		}

		//初心者の期間
		public DateTime BeginnerPeriod {
			get {
				var identificationMasterEntry = GetBeginnerIdentification ();
				if (identificationMasterEntry != null) {
					//登録日時＋有効期間(日)
					var registerTime = DateUtil.UnixTimeToDateTime (registerDateTime);
					var validityPeriodTimeSpan = TimeSpan.FromDays (identificationMasterEntry.ValidityPeriod);
					// Example: registered at local 10:00 on the 1st with ValidityPeriod 7 gives
					// local 23:59:59 on the 8th, returned in UTC.
					var correctRegisterTime = GetCorrectedDateTime (registerTime + validityPeriodTimeSpan);
					return correctRegisterTime;
				};
				return DateTime.MinValue;
			}
		}

		//復帰者の期間
		public DateTime ReturnerPeriod {
			get {
				var identificationMasterEntry = GetReturnerIdentification ();
				if (identificationMasterEntry == null) {
					return DateTime.MinValue;
				}
				var userIdentificationDataEntry = GetUserIdentificationData (identificationMasterEntry);
				if (userIdentificationDataEntry != null) {
					var formedTime = DateUtil.UnixTimeToDateTime (userIdentificationDataEntry.FormedTime);
					var validityPeriodTimeSpan = TimeSpan.FromDays (identificationMasterEntry.ValidityPeriod);
					// The window starts at the stored formation time rather than at registration;
					// no returner master entry or no formation record gives DateTime.MinValue.
					var correctRegisterTime = GetCorrectedDateTime (formedTime + validityPeriodTimeSpan);
					return correctRegisterTime;
				};
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Moves a moment to the end of its local calendar day: it converts to local time, builds
		/// 23:59:59 on that date, and converts that back to UTC, so a period closes at day end in
		/// the local time zone.
		/// </summary>
		private DateTime GetCorrectedDateTime (DateTime dateTime)
		{
			var localDateTime = dateTime.ToLocalTime ();
			var correctedDateTime = new DateTime (localDateTime.Year, localDateTime.Month, localDateTime.Day, 23, 59, 59).ToUniversalTime ();
			return correctedDateTime;
		}

		//マスターに登録されてる有効な肩書き
		private List<IdentificationMasterEntry> GetValidIdentification ()
		{
			var masterEntries = identificationMaster.Entries<IdentificationMasterEntry> ();
			return masterEntries;
		}

		//初心者の肩書き情報(1個のみ登録してある前提)
		private IdentificationMasterEntry GetBeginnerIdentification ()
		{
			// Returns the first master entry whose Identification is Beginner; any further
			// Beginner entries are ignored.
			return identificationMaster.GetFirstMatchedEntry<IdentificationMasterEntry> ((entry) => {
				return entry.Identification == Landetix.Dao.MasterData.Identification.Beginner;
			});
		}

		//復帰者の肩書き情報(1個のみ登録してある前提)
		private IdentificationMasterEntry GetReturnerIdentification ()
		{
			return identificationMaster.GetFirstMatchedEntry<IdentificationMasterEntry> ((entry) => {
				return entry.Identification == Landetix.Dao.MasterData.Identification.Returner;
			});
		}

		//肩書きの成立情報
		private UserIdentificationDataEntry GetUserIdentificationData (IdentificationMasterEntry entry)
		{
			// Matches the user's record by Identification only, so one record per title is
			// consulted.
			var userIdentificationDataEntry = userIdentificationData.GetFirstMatchedEntry<UserIdentificationDataEntry> ((userEntry) => {
				return userEntry.Identification == entry.Identification;
			});
			return userIdentificationDataEntry;
		}

		//DBの復帰者成立情報を更新(必要に応じて)
		private void UpdateUserIdentificationData ()
		{
			// Because this runs at construction, every new model built while the condition holds
			// moves FormedTime to the current server time, restarting the returner window.
			if (IsReturnerFormed) {
				var identificationMasterEntry = GetReturnerIdentification ();
				var userIdentificationDataEntry = GetUserIdentificationData (identificationMasterEntry);
				if (userIdentificationDataEntry == null) {
					//レコードが存在しない場合は挿入
					var newEntry = new UserIdentificationDataEntry ();
					newEntry.Identification = Landetix.Dao.MasterData.Identification.Returner;
					newEntry.FormedTime = ServerTime.Timestamp;
					userIdentificationData.InsertEntry (newEntry);
				} else {
					//レコードが存在した場合は更新
					userIdentificationDataEntry.FormedTime = ServerTime.Timestamp;
				}
				HeapManager.UpdateDirtyDao (false, null, true);
			}
		}

		//復帰者の成立条件を満たしたかどうか
		private bool IsReturnerFormed {
			get {
				var identificationMasterEntry = GetReturnerIdentification ();
				// A zero last bonus time means not formed, as does a missing returner master
				// entry.
				if (identificationMasterEntry == null || lastLoginBonusTime == 0) {
					return false;
				}
				var currentTime = DateUtil.UnixTimeToDateTime (lastLoginBonusTime);
				var formativePeriodTimeSpan = TimeSpan.FromDays (identificationMasterEntry.FormativePeriod);
				var formTimeSpan = DateUtil.UnixDateTime () - currentTime;
				// Formed when at least FormativePeriod days have passed since the last login
				// bonus; e.g. FormativePeriod 14 with a last bonus 20 days ago gives true, 10 days
				// ago gives false.
				return formTimeSpan >= formativePeriodTimeSpan;
			}
		}

	}
}
