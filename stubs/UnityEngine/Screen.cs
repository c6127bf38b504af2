// Stand-in for the game engine (UnityEngine): the screen and the device. There is no display
// here: the screen keeps a fixed size that a host may change, and the device reports this machine.
using System;

namespace UnityEngine
{
    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        // A host may set the size it stands for.
        public static int width { get; set; } = 1136;
        public static int height { get; set; } = 640;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceModel => "PC";
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 1024;

        // With no graphics device, only the plain colour formats are taken as supported.
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
            => format == RenderTextureFormat.ARGB32 || format == RenderTextureFormat.Default;
    }
}
