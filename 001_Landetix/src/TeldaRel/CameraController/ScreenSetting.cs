namespace TeldaRel.CameraController
{
    /// <summary> The screen size (portrait) that the game's layouts and cameras are made for. </summary>
    public static class ScreenSetting
    {
        public const float BaseWidth = 640f;

        public const float BaseHeight = 960f;
    }
}
