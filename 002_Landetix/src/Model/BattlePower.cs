using Landetix.Dao.PlayerData;

namespace Landetix.Model
{
	/// <summary>
	/// バトルパワー: the points a player spends to enter a battle. One point comes back each
	/// RecoverInterval seconds up to MaxValue. The user data keeps the time from which the points
	/// count up (BattlePowerReferencePointTime: the value was 0 then, so the default 0 means full)
	/// and the points past MaxValue that recovery items gave (BattlePowerExcessValue).
	/// </summary>
	public class BattlePower
	{
		public const int MaxValue = 3;
		public const long RecoverInterval = 30 * 60;

		private readonly UserDataEntry userData;

		public BattlePower(UserDataEntry userData)
		{
			this.userData = userData;
		}

		/// <summary>
		/// Points grown back since the reference time, at most MaxValue, with their fraction.
		/// </summary>
		private double Recovered(long now)
		{
			return System.Math.Min(MaxValue, (double)(now - userData.BattlePowerReferencePointTime) / RecoverInterval);
		}

		public int Value
		{
			get { return (int)System.Math.Floor(Recovered(DateUtil.UnixTimeAsSecs()) + userData.BattlePowerExcessValue); }
		}

		public bool IsMax
		{
			get { return Value >= MaxValue; }
		}

		/// <summary>
		/// Unix time of the next recovery; while full, the present time.
		/// </summary>
		public long NextRecoverTime
		{
			get
			{
				long now = DateUtil.UnixTimeAsSecs();
				if (IsMax) { return now; }
				return userData.BattlePowerReferencePointTime + ((long)System.Math.Floor(Recovered(now)) + 1) * RecoverInterval;
			}
		}

		/// <summary>
		/// Seconds to the next recovery, or -1 while full.
		/// </summary>
		public long TimeToNextReocover
		{
			get { return IsMax ? -1 : NextRecoverTime - DateUtil.UnixTimeAsSecs(); }
		}

		/// <summary>
		/// Refuses, changing nothing, when fewer than n points are left.
		/// </summary>
		public bool Reduce(int n)
		{
			if (n < 0 || Value < n) { return false; }
			SetValue(Value - n);
			return true;
		}

		/// <summary>
		/// Refuses when already full; a recovery may go past MaxValue.
		/// </summary>
		public bool Recover(int n)
		{
			if (n < 0 || IsMax) { return false; }
			SetValue(Value + n);
			return true;
		}

		public void RecoverFully()
		{
			if (!IsMax) { SetValue(MaxValue); }
		}

		/// <summary>
		/// Keeps the part of an interval already passed, so a change does not reset the clock of
		/// the next recovery; at or past MaxValue the rest goes to the excess.
		/// </summary>
		private void SetValue(int value)
		{
			long now = DateUtil.UnixTimeAsSecs();
			if (value >= MaxValue)
			{
				userData.BattlePowerReferencePointTime = now - MaxValue * RecoverInterval;
				userData.BattlePowerExcessValue = value - MaxValue;
				return;
			}
			long progress = Recovered(now) < MaxValue ? (now - userData.BattlePowerReferencePointTime) % RecoverInterval : 0;
			userData.BattlePowerReferencePointTime = now - value * RecoverInterval - progress;
			userData.BattlePowerExcessValue = 0f;
		}

		public override string ToString()
		{
			return string.Format("[BattlePower: Value={0}, NextRecoverTime={1}]", Value, NextRecoverTime);
		}
	}
}
