using UnityEngine;

namespace Landetix.GameComponent.FeaturedContent
{
    /// <summary>
    /// A gacha feature object placed under an anchor, with effects spawned under the parents of
    /// fxParent (indexed by FxParentPos).
    /// </summary>
    public interface IFeaturedGachaContentObject
    {
        void Initialize(Transform anchorTransform, Transform[] fxParent);
    }
}
