/*
 * Master data for a trophy item: its trophy type, the event it came from with scheme, evaluation,
 * year, month and open and close times, plus mask image and reward names.
 */
using Landetix.Events;

namespace Landetix.Model.Inventory
{
	public interface ITrophyItemData : IItem
	{
		TrophyType Type { get; }
			int EventID { get; }
			EventSchemeType? EventSchemeType { get; }
			string EventSchemeName { get; }

			int Evaluation { get; }
			int Year { get; }
			int Month { get; }

			long EventOpenedAt { get; }
			long EventClosedAt { get; }

			string ThumbnailImageMaskPath { get; }
		string RewardName { get; }
	}
}
