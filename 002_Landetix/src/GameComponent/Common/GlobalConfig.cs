/*
 * Static read-only access to global settings held in the GlobalConfigMaster master data. Every
 * property goes through Instance.entry, which on first use fetches the DAO, takes its first entry
 * and caches it. Later reads return the cached entry without another lookup. If the DAO is absent
 * or has no records, the read throws, nothing is cached, and each later read tries the lookup
 * again.
 */
using Landetix.Dao.MasterData;
using Landetix.Model;
using TeldaRel;
using System;

namespace Landetix.GameComponent.Common
{
	public class GlobalConfig : Singleton<GlobalConfig>
	{
		public static bool IsUnderInspection { get { return Instance.entry.IsUnderInspection; } }
		public static bool IsCBT { get { return Instance.entry.IsCBT; } }
		public static bool IsCBTOver { get { return Instance.entry.IsCBTOver; } }
		public static bool HideInviteButton { get { return Instance.entry.HideInviteButton; } }
        public static bool HideiOSCampaignButton { get { return Instance.entry.HideiOSCampaignButton; } }
        public static bool HideAndroidCampaignButton { get { return Instance.entry.HideAndroidCampaignButton; } }
	    public static bool HideRemainingGemButton { get { return Instance.entry.HideRemainingGemButton; } }
		public static bool HideHowToPlayButton { get { return Instance.entry.HideHowToPlayButton; } }
		public static bool HideiOSReviewRequest { get { return Instance.entry.HideiOSReviewRequest; } }
		public static bool HideAndroidReviewRequest { get { return Instance.entry.HideAndroidReviewRequest; } }
		public static bool OpeniOSPN { get {return Instance.entry.OpeniOSPN;} }
		public static bool HideTwitterInviteButton { get { return Instance.entry.HideTwitterInviteButton; } }
		public static bool HideLineInviteButton { get { return Instance.entry.HideLineInviteButton; } }
		public static bool HideFacebookInviteButton { get { return Instance.entry.HideFacebookInviteButton; } }
		public static bool HideMailInviteButton { get { return Instance.entry.HideMailInviteButton; } }
		public static uint LoginBonusResetAt { get { return Instance.entry.LoginBonusResetAt; } }
		public static uint MaxCapturableRarity { get { return Instance.entry.MaxCapturableRarity; } }

		/// <summary>
		/// Stays null until a load succeeds.
		/// </summary>
		GlobalConfigMasterEntry __entry = null;

		GlobalConfigMasterEntry entry
		{
			get
			{
				if (__entry == null)
				{
					GlobalConfigMaster dao = DaoFacade.GetDao<GlobalConfigMaster>();
					if (dao == null)
					{
						throw new Exception("GlobalConfigMaster is not found in Heap!");
					}

					// The predicate accepts every entry, so this returns the first record and any
					// further records are ignored.
					GlobalConfigMasterEntry e = dao.GetFirstMatchedEntry<GlobalConfigMasterEntry>(x => { return true; });
					if (e == null)
					{
						throw new Exception("GlobalConfigMasster has no records!");
					}

					__entry = e;
				}

				return __entry;
			}
		}
	}
}
