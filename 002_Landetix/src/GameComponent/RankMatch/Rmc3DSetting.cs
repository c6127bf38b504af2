/*
 * Holds fixed constants for the rank match 3D scene.
 */
namespace Landetix.GameComponent.RankMatch
{
    public static class Rmc3DSetting
    {
        /// <summary>
        /// デフォルトの天候の移行時間
        /// </summary>
        public const float DefaultWeatherTransTime = 2f;
        
        
        /// <summary>
        /// Width, height and depth bits of the torch view; 600 by 450 gives a 4:3 shape.
        /// </summary>
        public const int TorchViewWidth = 600;
        public const int TorchViewHeight = 450;
        public const int TorchViewDepthBit = 24;
    }
}
