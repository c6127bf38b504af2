/*
 * Wraps one city banner master entry and exposes its fields as read-through properties. It also
 * resolves the banner image path once at construction from the entry's image name.
 */
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;

namespace Landetix.Model.City.CityBanner
{

    public class CityBannerModel
        
    {

		private CityBannerMasterEntry entry;

		public CityBannerModel(CityBannerMasterEntry entry)
		{
			this.entry = entry;
			// The path is computed once here, so ImagePath stays fixed while ImageName reads
			// through to the entry on each access.
			ImagePath = GetImagePath(entry);
		}
		
		public string ImageName {
			get { return entry.ImageName; }
		}
		
		public uint SortID {
			get { return entry.SortID; }
		}
		
		public CityBannerPopup Popup {
			get { return entry.Popup; }
		}
		
		public uint GachaID {
			get { return entry.GachaID; }
		}
		
		public CityBannerScene Scene {
			get { return entry.Scene; }
		}
		
		public ITimeConstraint TimeConstraint {
			get { return entry.TimeConstraint; }
		}
		
		public long TimeStart {
			get { return entry.TimeStart; }
		}
		
		public long TimeEnd {
			get { return entry.TimeEnd; }
		}
		
		public string ImagePath { get; private set; }
		
		private string GetImagePath(CityBannerMasterEntry entry)
		{
			return Path.City.BannerPath(entry.ImageName);
		}

    }

}
