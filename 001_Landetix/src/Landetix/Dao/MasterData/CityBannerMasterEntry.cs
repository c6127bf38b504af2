/*
 * Maps one city banner: the gacha it points to, its image, its sort key, its popup and scene
 * kinds, and a display window. Init reads time_start and time_end as unix seconds and wraps them
 * in a private Period. Period answers ITimeConstraint questions about that fixed window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CityBannerMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CityBannerMasterEntry() {}

		public CityBannerMasterEntry(IDictionary dict) : base(dict) {}

		public uint GachaID { get; private set; }

		public string ImageName { get; private set; }

		public Landetix.Dao.MasterData.CityBannerPopup Popup { get; private set; }

		public Landetix.Dao.MasterData.CityBannerScene Scene { get; private set; }

		public uint SortID { get; private set; }

		public Landetix.GameComponent.Common.ITimeConstraint TimeConstraint { get; private set; }

		public long TimeEnd { get; private set; }

		public long TimeStart { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// popup and scene are cast from Int64 with no range check, so an unknown number
			// becomes an unnamed enum value.
			Popup = (Landetix.Dao.MasterData.CityBannerPopup)Convert.ToInt64(dict["popup"]);
			Scene = (Landetix.Dao.MasterData.CityBannerScene)Convert.ToInt64(dict["scene"]);
			GachaID = Convert.ToUInt32(dict["gacha_id"]);
			ImageName = Convert.ToString(dict["image_name"]);
			SortID = Convert.ToUInt32(dict["sort_id"]);
			TimeEnd = Convert.ToInt64(dict["time_end"]);
			TimeStart = Convert.ToInt64(dict["time_start"]);
			// TimeStart and TimeEnd must be set before this line, because Period captures the
			// converted DateTimes only once.
			TimeConstraint = new Period(DateUtil.UnixTimeToDateTime(TimeStart), DateUtil.UnixTimeToDateTime(TimeEnd));
		}

		/// <summary> The banner's window, from TimeStart to TimeEnd (unix seconds); the end itself is outside. </summary>
		private class Period : Landetix.GameComponent.Common.ITimeConstraint
		{
			private readonly DateTime start;
			private readonly DateTime end;

			public Period(DateTime start, DateTime end)
			{
				this.start = start;
				this.end = end;
			}

			public bool Contains(DateTime time) { return start <= time && time < end; }

			/// <summary>
			/// The time argument is ignored here and in GetEndTime, because the window is fixed.
			/// </summary>
			public DateTime GetStartTime(DateTime time) { return start; }

			public DateTime GetEndTime(DateTime time) { return end; }

			/// <summary>
			/// Returns zero once the start is reached, never a negative span; for example, at 09:30
			/// with a 10:00 start it returns 30 minutes.
			/// </summary>
			public TimeSpan GetTimeUntilStart(DateTime time) { return time < start ? start - time : TimeSpan.Zero; }

			public TimeSpan GetTimeRemaining(DateTime time) { return time < end ? end - time : TimeSpan.Zero; }
		}
	}
}
