using Landetix.Dao.PlayerData;

namespace Landetix.Model
{
	/// <summary>
	/// バトルパワー: the points a player spends to enter a battle. One point comes back each
	/// RecoverInterval seconds up to MaxValue; the count and the time of the last change are kept
	/// in the user data, as for stamina.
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
		/// Only whole intervals count; the rest of the time stays on the clock.
		/// </summary>
		public int Value
		{
			get
			{
				if (userData.BattlePowerCurrent >= MaxValue) { return userData.BattlePowerCurrent; }
				long recovered = (DateUtil.UnixTime() - userData.BattlePowerUpdatedAt) / RecoverInterval;
				return (int)System.Math.Min(MaxValue, userData.BattlePowerCurrent + recovered);
			}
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
				long now = DateUtil.UnixTime();
				if (IsMax) { return now; }
				return now + TimeToNextReocover;
			}
		}

		/// <summary>
		/// Seconds to the next recovery, or -1 while full.
		/// </summary>
		public long TimeToNextReocover
		{
			get
			{
				if (IsMax) { return -1; }
				long elapsed = DateUtil.UnixTime() - userData.BattlePowerUpdatedAt;
				return RecoverInterval - elapsed % RecoverInterval;
			}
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
		/// Keeps the part of an interval already passed, so a change does not reset the clock
		/// while recovering; from full the clock starts now.
		/// </summary>
		private void SetValue(int value)
		{
			long now = DateUtil.UnixTime();
			if (IsMax)
			{
				userData.BattlePowerUpdatedAt = now;
			}
			else
			{
				userData.BattlePowerUpdatedAt = now - (now - userData.BattlePowerUpdatedAt) % RecoverInterval;
			}
			userData.BattlePowerCurrent = value;
		}

		public override string ToString()
		{
			return string.Format("[BattlePower: Value={0}, NextRecoverTime={1}]", Value, NextRecoverTime);
		}
	}
}
