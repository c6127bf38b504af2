/*
 * Tells the gacha scene whether to open in Portal or Top mode and carries a portal banner master
 * entry. Both values are set once in the constructor. TransitionToTopTouchGuardKey is a public
 * constant string.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.SceneParameter
{
    public class GachaSceneParameter : SceneParameterBase
    {
        //ガチャPortalシーンはこの値ではなく、ガチャシーン内の状態で制御するのでここでは利用しない
        public const string TransitionToTopTouchGuardKey = "GachaSceneParameter.Top";

        public enum TransitionMode
        {
            Portal,
            Top
        }

        public GachaSceneParameter(TransitionMode transitionMode, GachaPortalBannerMasterEntry portalBannerEntry)
        {
            SceneTransitionMode = transitionMode;
            PortalBannerEntry = portalBannerEntry;
        }

        public TransitionMode SceneTransitionMode { get; private set; }
        public GachaPortalBannerMasterEntry PortalBannerEntry { get; private set; }
    }
}
