namespace Landetix.Model.ChallengeWarField
{
	using Landetix.Dao.PlayerData;

	/// <summary>
	/// The challenges left today. They count from the reference time, the last change: on a later
	/// local day the player has MaxValue again, so a new record (reference time 0) starts full.
	/// </summary>
	public class ChallengePower
	{
		public const uint MaxValue = 1;

		private readonly UserChallengeWarFieldDataEntry userChallengeWarFieldDataEntry;

		public ChallengePower(UserChallengeWarFieldDataEntry userChallengeWarFieldDataEntry)
		{
			this.userChallengeWarFieldDataEntry = userChallengeWarFieldDataEntry;
		}

		public uint Value
		{
			get
			{
				long now = DateUtil.UnixTimeAsSecs();
				bool isSameDay = DateUtil.StartDateTimeOfUnixTimeWithLocalTime(now)
					== DateUtil.StartDateTimeOfUnixTimeWithLocalTime(userChallengeWarFieldDataEntry.ChallengePowerReferencePointTime);
				return isSameDay ? userChallengeWarFieldDataEntry.RemainChallengePower : MaxValue;
			}
		}

		/// <summary>
		/// Refills the challenges bought with gems; refuses while some are left.
		/// </summary>
		public bool Recover()
		{
			if (Value > 0) { return false; }
			userChallengeWarFieldDataEntry.RemainChallengePower = MaxValue;
			userChallengeWarFieldDataEntry.ChallengePowerReferencePointTime = DateUtil.UnixTimeAsSecs();
			return true;
		}
	}
}
