/*
 * Holds what the featured content scene is opened with: a play mode, the featured content type, a
 * list of gacha content master entries and the scene to return to. The list is stored as the same
 * reference the caller passes. Common is an alias for Landetix.GameComponent.Common, which
 * supplies the Scenes type.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent;
using Common = Landetix.GameComponent.Common;

namespace Landetix.Model.SceneParameter
{
    public class FeatureContentSceneParameter : SceneParameterBase
    {
        /// <summary>
        /// Normal or Custom, exposed as ScenePlayMode.
        /// </summary>
        public enum PlayMode
        {
            Normal, Custom
        }

        public FeatureContentSceneParameter(PlayMode playModel, FeaturedContentType contentType, System.Collections.Generic.List<FeaturedGachaContentMasterEntry> gachaContentMasterEntries, Common.Scenes returnScene)
        {
            ScenePlayMode = playModel;
            ContentType = contentType;
            GachaContentMasterEntries = gachaContentMasterEntries;
            ReturnScene = returnScene;
        }

        public PlayMode ScenePlayMode { get; private set; }
        public FeaturedContentType ContentType { get; private set; }
        public List<FeaturedGachaContentMasterEntry> GachaContentMasterEntries { get; private set; }
        public Common.Scenes ReturnScene { get; private set; }
    }
}
