using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.FeaturedContent
{
    /// <summary>
    /// A part of a gacha feature that shows one featured gacha content entry.
    /// </summary>
    public interface IFeaturedGachaContentParts
    {
        Landetix.Model.FeaturedContent.FeaturedContentModel FeaturedContentModel { get; set; }

        FeaturedGachaContentMasterEntry GachaContentMasterEntry { get; set; }
    }
}
