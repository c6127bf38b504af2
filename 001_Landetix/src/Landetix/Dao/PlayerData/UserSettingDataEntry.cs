/*
 * Holds the player's settings: sound volumes, push-notification switches, dialog-skip timestamps
 * and a monthly nickname-change counter. Init copies every column and replaces the property
 * defaults. The nickname methods share ChangedNicknameCountDuringMonth, which counts only changes
 * made in the same month as now. Because of that, the limit resets when the month turns, with no
 * stored reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserSettingDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserSettingDataEntry() {}

		public UserSettingDataEntry(IDictionary dict) : base(dict) {}

		public int? AutoBanishmentFlag { get; set; }

		public uint? AutoBanishmentMaxRarity { get; set; }

		/// <summary>
		/// Volumes default to 1f and every notification switch to true until Init overwrites them
		/// with the stored columns.
		/// </summary>
		public float BGMVolume { get; set; } = 1f;

		// A new player's notifications are on, until the option screen turns them off: the title accepts push
		// notifications for a player with NotificationPNOn (TitleRoot.PushNotificationSettingRoutine).
		public bool BuildingPNOn { get; set; } = true;

		/// <summary>
		/// Although this is nullable, Init always gives it a value, because Convert.ToBoolean reads
		/// a null column as false.
		/// </summary>
		public bool? IsPlatformGamesSignIn { get; set; }

		public bool LowPowerModeOn { get; set; }

		public bool NotificationPNOn { get; set; } = true;

		public bool PowerPNOn { get; set; } = true;

		public bool ResourcePNOn { get; set; } = true;

		public float SEVolume { get; set; } = 1f;

		public long? SkipInterchangeConfirmationUpdatedAt { get; set; }

		public long SkipShowingAlertApplicationDeletionDialogUpdatedAt { get; set; }

		public long? SkipShowingFacebookConnectionDialogUpdatedAt { get; set; }

		public bool StaminaPNOn { get; set; } = true;

		public float VoiceVolume { get; set; } = 1f;

		public bool CanChangeNickname(long now, int maxCountDuringMonth)
		{
			// Example: with two changes stored this month and a limit of 3, 2 < 3 allows a change.
			// A count stored last month reads as 0.
			return ChangedNicknameCountDuringMonth(now) < maxCountDuringMonth;
		}

		public void IncreaseChangedNicknameCountDuringMonth(long now)
		{
			// The new count starts from the month-relative count, not the stored one, so the first
			// change in a new month sets it to 1. LastChangedNicknameAt moves in the same step, so
			// the next month check compares against this change.
			ChangedNicknameCount = ChangedNicknameCountDuringMonth(now) + 1;
			LastChangedNicknameAt = now;
			}

			/// <summary>
			/// The changes counted so far in the local month of now; a change in an earlier month counts none.
			/// </summary>
			private int ChangedNicknameCountDuringMonth(long now)
			{
				// Both timestamps are divided by 1000 before DateUtil converts them. Year and
				// month must both match, so December of one year and December of the next count as
				// different months.
				DateTime last = DateUtil.UnixTimeToLocalDateTime(LastChangedNicknameAt / 1000);
				DateTime current = DateUtil.UnixTimeToLocalDateTime(now / 1000);
				return (last.Year == current.Year && last.Month == current.Month) ? ChangedNicknameCount : 0;
		}

		public bool IsLastTimeToChangeNicknameNext(long now, int maxCountDuringMonth)
		{
			// True when exactly one change is left. With a limit of 3 and two changes this month,
			// 2 == 3 - 1.
			return ChangedNicknameCountDuringMonth(now) == maxCountDuringMonth - 1;
		}

		/// <summary>
		/// A stored 0 means the skip was never chosen. Example: a skip chosen at 1,000 with a
		/// duration of 500 hides the dialog while now is below 1,500.
		/// </summary>
		public bool IsSkipShowingAlertApplicationDeletionDialog(long now, long duration)
		{
			// The skip chosen in the dialog holds for the duration (milliseconds) from when it was chosen.
			return SkipShowingAlertApplicationDeletionDialogUpdatedAt != 0 && now < SkipShowingAlertApplicationDeletionDialogUpdatedAt + duration;
		}

		public bool IsSkipShowingFacebookConnectionDialog(long now, long duration)
		{
			// A null time means the skip was never chosen; unlike the deletion dialog, a stored 0
			// counts here as a real time.
			return SkipShowingFacebookConnectionDialogUpdatedAt.HasValue && now < SkipShowingFacebookConnectionDialogUpdatedAt.Value + duration;
		}

		public long LastOpenedBbsTime { get; set; }

		public long SkipShowingBbsWarningDialogUpdatedAt { get; set; }

		public int ChangedNicknameCount { get; private set; }

		public long LastChangedNicknameAt { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Nullable columns are tested for null first, because Convert would turn a null into 0
			// and lose the difference between unset and zero.
			SkipShowingFacebookConnectionDialogUpdatedAt = dict["skip_showing_facebook_connection_dialog_updated_at"] == null ? (long?)null : Convert.ToInt64(dict["skip_showing_facebook_connection_dialog_updated_at"]);
			LastChangedNicknameAt = Convert.ToInt64(dict["last_changed_nickname_at"]);
			ChangedNicknameCount = Convert.ToInt32(dict["changed_nickname_count"]);
			LastOpenedBbsTime = Convert.ToInt64(dict["last_opened_bbs_time"]);
			SkipShowingBbsWarningDialogUpdatedAt = Convert.ToInt64(dict["skip_showing_bbs_warning_dialog_updated_at"]);
			AutoBanishmentFlag = dict["auto_banishment_flag"] == null ? (int?)null : Convert.ToInt32(dict["auto_banishment_flag"]);
			AutoBanishmentMaxRarity = dict["auto_banishment_max_rarity"] == null ? (uint?)null : Convert.ToUInt32(dict["auto_banishment_max_rarity"]);
			BGMVolume = Convert.ToSingle(dict["bgm_volume"]);
			BuildingPNOn = Convert.ToBoolean(dict["building_pn_on"]);
			IsPlatformGamesSignIn = Convert.ToBoolean(dict["is_platform_games_sign_in"]);
			LowPowerModeOn = Convert.ToBoolean(dict["low_power_mode_on"]);
			NotificationPNOn = Convert.ToBoolean(dict["notification_pn_on"]);
			PowerPNOn = Convert.ToBoolean(dict["power_pn_on"]);
			ResourcePNOn = Convert.ToBoolean(dict["resource_pn_on"]);
			SEVolume = Convert.ToSingle(dict["se_volume"]);
			SkipInterchangeConfirmationUpdatedAt = dict["skip_interchange_confirmation_updated_at"] == null ? (long?)null : Convert.ToInt64(dict["skip_interchange_confirmation_updated_at"]);
			SkipShowingAlertApplicationDeletionDialogUpdatedAt = Convert.ToInt64(dict["skip_showing_alert_application_deletion_dialog_updated_at"]);
			StaminaPNOn = Convert.ToBoolean(dict["stamina_pn_on"]);
			VoiceVolume = Convert.ToSingle(dict["voice_volume"]);
		}
	}
}
