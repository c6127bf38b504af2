/*
 * Builds trophy item data from its TrophyMaster entry and computes the display name once, at
 * construction, using a name function chosen by the entry's event scheme. Solo and multi play
 * trophies turn their Evaluation into a point range name through localized text. League trophies
 * look up Evaluation as a grade in GradeMaster. The event schedule and the matching scheme are
 * resolved on first read and then cached, and the event dates fall back to 0 when there is no
 * schedule.
 */
using System;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Events;

namespace Landetix.Model.Inventory
{
	public class TrophyItemData : IItem,ITrophyItemData
	{
		private TrophyMasterEntry data = null;
		private EventSchedule eventSchedule = null;
		private IEventScheme eventScheme = null;
		private EventSchemeType? eventSchemeType = null;
		private string name;

		/// <summary>
		/// Shared by every instance and filled on first construction; the keys are event scheme
		/// values cast to uint.
		/// </summary>
		private static Dictionary<uint, Func<TrophyMasterEntry, string>> nameFuncByEventScheme = null;

		public TrophyItemData(uint inElementID)
		{
			data = InventoryModel.GetDaoEntry<TrophyMaster, TrophyMasterEntry>(inElementID);
			if (null == data)
			{
				throw new Exception("trophy master data of ID " + inElementID + " isn't found.");
			}
			
			if (null == nameFuncByEventScheme)
			{
				nameFuncByEventScheme = new Dictionary<uint, Func<TrophyMasterEntry, string>>();
				nameFuncByEventScheme.Add((uint)Landetix.Events.EventSchemeType.SCHEME_SOLO_PLAY,
				                           (trophyMasterEntry) => GetNameOfPointRange(trophyMasterEntry.Evaluation));
				nameFuncByEventScheme.Add((uint)Landetix.Events.EventSchemeType.SCHEME_MU_PLAY,
				                          (trophyMasterEntry) => GetNameOfPointRange(trophyMasterEntry.Evaluation));
				nameFuncByEventScheme.Add((uint)Landetix.Events.EventSchemeType.SCHEME_LEAGUES_PLAY,
				                          (trophyMasterEntry) => GetNameOfGradeID((uint)trophyMasterEntry.Evaluation));
			}
			
			// An unknown scheme only logs a warning and leaves the name empty, and RewardName then
			// formats that empty name.
			if (nameFuncByEventScheme.ContainsKey (data.EventScheme))
			{
				name = nameFuncByEventScheme[data.EventScheme].Invoke(data);
			}
			else
			{
				Debug.LogWarning ("nameFuncByEventScheme doesn't contain key:" + data.EventScheme);
				name = string.Empty;
			}
			
			eventSchemeType = null;
			// A scheme of 0 leaves EventSchemeType null.
			if( data.EventScheme > 0 )
			{
				eventSchemeType = ( EventSchemeType )data.EventScheme;
			}
		}

		public InventoryItemType ItemType
		{ 
			get { return InventoryItemType.Trophy; }
		}

		public string ItemTypeString
		{ 
			get { return TeldaRel.Localize.Text.Get("trophy.item_type_name"); }
		}

		public uint ElementID
		{ 
			get { return data.ID; }
		}

		public string ItemName
		{ 
			get { return name; }
		}

		public string Description
		{ 
			get { return string.Empty; }
		}

		public uint Rarity
		{
			// Rarity reuses Evaluation, the same value the name functions read.
			get { return (uint)data.Evaluation; }
		}

		public string ThumbnailImagePath
		{ 
			get { return string.Format ("Textures/Trophy/Icon/{0}.png", data.Image); }
		}

		public string IconImagePath
		{ 
			get { return string.Format ("Textures/Trophy/Icon/{0}.png", data.Image); }
		}

		public TrophyType Type
		{
			get { return (TrophyType)data.TrophyType; }
		}
		
		public int EventID
		{ 
			get { return data.EventID; }
		}
		
		public EventSchemeType? EventSchemeType
		{ 
			get { return eventSchemeType; }
		}
		
		public string EventSchemeName
		{ 
			get { return EventScheme != null ? EventScheme.Name : null; }
		}

		public int Evaluation
		{
			get { return data.Evaluation; }
		}

		public int Year
		{ 
			get { return data.Year; }
		}
		
		public int Month
		{ 
			get { return data.Month; }
		}
		
		public long EventOpenedAt
		{ 
			get { return EventSchedule != null ? EventSchedule.OpenedAt : 0 ; }
		}
		
		public long EventClosedAt
		{
			get { return EventSchedule != null ? EventSchedule.ClosedAt : 0; }
		}

		public string ThumbnailImageMaskPath
		{
			get { return string.Format ("Textures/Trophy/Icon/{0}_mask.png", data.Image); }
		}

		public string RewardName
		{
			// Formats the name computed at construction into the localized reward name template.
			get { return TeldaRel.Localize.Text.Get("trophy.reward_name_format", name); }
		}

		protected EventSchedule EventSchedule
		{
			get
			{
				// Built only for a positive EventID; a null result is not cached, so the next read
				// tries again.
				if (null == eventSchedule && 0 < data.EventID)
				{
					eventSchedule = new EventScheduleBuilder().BuildByEventID((uint)data.EventID, true);
				}
				return eventSchedule;
			}
		}
		
		protected IEventScheme EventScheme
		{
			get
			{
				// Needs both a positive EventID and a positive scheme. It picks the schedule's
				// scheme whose Type equals this trophy's scheme, and stays null when none matches,
				// so later reads try again.
				if (null == eventScheme && 0 < data.EventID && 0 < data.EventScheme)
				{
					var schedule = EventSchedule;
					if (null != schedule)
					{
						var schemeType = (EventSchemeType)data.EventScheme;
						var scheme =  EventSchedule.Schemes.Find(
							(candidate) => { return candidate.Type == schemeType; }
						);
						eventScheme = scheme;
					}
				}
				return eventScheme;
			}
		}
		public override string ToString ()
		{
			return string.Format ("[TrophyItemData: ItemType={0}, ItemTypeString={1}, ElementID={2}, ItemName={3}, Description={4}, Rarity={5}, Type={6}, EventID={7}, EventSchemeType={8}, EventSchemeName={9}, Evaluation={10}, Year={11}, Month={12}, EventOpenedAt={13}, EventClosedAt={14}, RewardName={15}, ThumbnailImagePath={16}, ThumbnailImageMaskPath={17}]", ItemType, ItemTypeString, ElementID, ItemName, Description, Rarity, Type, EventID, EventSchemeType, EventSchemeName, Evaluation, Year, Month, EventOpenedAt, EventClosedAt, RewardName, ThumbnailImagePath, ThumbnailImageMaskPath);
		}

		private string GetNameOfGradeID(uint gradeID)
		{
			var gradeMaster = HeapManager.Get (typeof( GradeMaster ).ToString ()) as GradeMaster;
			// GradeMaster entries are keyed by the grade ID as a string; a missing entry logs an
			// error and yields an empty name.
			var entry = gradeMaster.GetEntry (gradeID.ToString ()) as GradeMasterEntry;
			if (entry == null)
			{
				Debug.LogError ("Invalid gradeID: " + gradeID);
				return string.Empty;
			}
			return entry.Name;
		}
		
		private string GetNameOfPointRange(int pointRange)
		{
			// An Evaluation of 3, for example, reads the text key pvp.point_range.name.3.
			return TeldaRel.Localize.Text.Get (string.Format("pvp.point_range.name.{0}", pointRange.ToString ()));
		}
	}
}
