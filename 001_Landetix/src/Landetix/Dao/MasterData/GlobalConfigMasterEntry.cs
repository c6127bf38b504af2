/*
 * Holds one row of app-wide settings that Init reads from a raw dictionary. The row carries many
 * button and review-request visibility flags, the IsCBT, IsCBTOver and IsUnderInspection flags, a
 * login bonus reset value, a capturable rarity cap and a trophy registration time. Each property
 * is read from its own key, so a key whose value is null takes the Convert default of false or 0
 * instead of raising an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GlobalConfigMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public GlobalConfigMasterEntry() {}

		public GlobalConfigMasterEntry(IDictionary dict) : base(dict) {}

		public bool HideAndroidCampaignButton { get; private set; }

		public bool HideAndroidReviewRequest { get; private set; }

		public bool HideFacebookInviteButton { get; private set; }

		public bool HideHowToPlayButton { get; private set; }

		public bool HideInviteButton { get; private set; }

		public bool HideLineInviteButton { get; private set; }

		public bool HideMailInviteButton { get; private set; }

		public bool HideRemainingGemButton { get; private set; }

		public bool HideTwitterInviteButton { get; private set; }

		public bool HideiOSCampaignButton { get; private set; }

		public bool HideiOSReviewRequest { get; private set; }

		public bool IsCBT { get; private set; }

		public bool IsCBTOver { get; private set; }

		public bool IsUnderInspection { get; private set; }

		public uint LoginBonusResetAt { get; private set; }

		public uint MaxCapturableRarity { get; private set; }

		public bool OpeniOSPN { get; private set; }

		public long TrophyInitMaxRegistrationAt { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Convert.ToBoolean accepts a bool, a number (any nonzero value is true) or the text
			// True or False in any letter case. Null gives false, and any other text throws
			// FormatException.
			HideAndroidCampaignButton = Convert.ToBoolean(dict["hide_android_campaign_button"]);
			HideAndroidReviewRequest = Convert.ToBoolean(dict["hide_android_review_request"]);
			HideFacebookInviteButton = Convert.ToBoolean(dict["hide_facebook_invite_button"]);
			HideHowToPlayButton = Convert.ToBoolean(dict["hide_how_to_play_button"]);
			HideInviteButton = Convert.ToBoolean(dict["hide_invite_button"]);
			HideLineInviteButton = Convert.ToBoolean(dict["hide_line_invite_button"]);
			HideMailInviteButton = Convert.ToBoolean(dict["hide_mail_invite_button"]);
			HideRemainingGemButton = Convert.ToBoolean(dict["hide_remaining_gem_button"]);
			HideTwitterInviteButton = Convert.ToBoolean(dict["hide_twitter_invite_button"]);
			// The keys for the iOS fields are spelled hidei_os_campaign_button,
			// hidei_os_review_request and openi_ospn. Renaming a property leaves these keys
			// unchanged, and the data must use exactly these spellings.
			HideiOSCampaignButton = Convert.ToBoolean(dict["hidei_os_campaign_button"]);
			HideiOSReviewRequest = Convert.ToBoolean(dict["hidei_os_review_request"]);
			IsCBT = Convert.ToBoolean(dict["is_cbt"]);
			IsCBTOver = Convert.ToBoolean(dict["is_cbt_over"]);
			IsUnderInspection = Convert.ToBoolean(dict["is_under_inspection"]);
			// login_bonus_reset_at is read as unsigned, so a negative value in the data throws
			// OverflowException instead of wrapping around.
			LoginBonusResetAt = Convert.ToUInt32(dict["login_bonus_reset_at"]);
			// max_capturable_rarity is unsigned as well, so the same OverflowException applies to
			// negative input.
			MaxCapturableRarity = Convert.ToUInt32(dict["max_capturable_rarity"]);
			OpeniOSPN = Convert.ToBoolean(dict["openi_ospn"]);
			// trophy_init_max_registration_at is kept as a signed 64-bit value, unlike the
			// unsigned 32-bit values above.
			TrophyInitMaxRegistrationAt = Convert.ToInt64(dict["trophy_init_max_registration_at"]);
		}
	}
}
