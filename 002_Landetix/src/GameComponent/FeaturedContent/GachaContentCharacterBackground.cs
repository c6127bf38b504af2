/*
 * Background part of a gacha content entry whose Initialize only anchors its widget to the given
 * transform. The background sprite and fxParent are not used here. The two properties are stored
 * only to satisfy the shared interfaces.
 */
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Model.FeaturedContent;

namespace Landetix.GameComponent.FeaturedContent
{
    public class GachaContentCharacterBackground : FeaturedContentObject, IFeaturedGachaContentObject, IFeaturedGachaContentParts
    {
        #region Serialized Field
        
        [SerializeField] private UIWidget anchorWidget;
        [SerializeField] private UISprite background;
        
        #endregion

        #region implemented abstract members of FeaturedContentObject
        
        public void Initialize(Transform anchorTransform, Transform[] fxParent)
        {
            anchorWidget.SetAnchor(anchorTransform);
        }
        
        #endregion
        
        #region IUseFeaturedContentObject implementation
        
        public FeaturedContentModel FeaturedContentModel {
            get; 
            set;
        }

        public FeaturedGachaContentMasterEntry GachaContentMasterEntry {
            get; 
            set;
        }
        
        #endregion    
    }
}
