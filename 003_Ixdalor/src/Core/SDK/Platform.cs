using System.Runtime.InteropServices;

namespace Ixdalor.Core.SDK
{
    /// <summary>
    /// What the SDK knows of the device it runs on.
    /// </summary>
    public class Platform
    {
        private static Platform instance;

        public static Platform Instance
        {
            get
            {
                if (instance == null)
                    instance = new Platform();
                return instance;
            }
        }

#if UNITY_IOS && !UNITY_EDITOR
        [DllImport("__Internal")]
        private static extern string IxdalorGetIDFA();
#endif

        /// <summary>
        /// The device's advertising identifier; empty where the device gives none (every build
        /// but the iOS player).
        /// </summary>
        public string IDFA
        {
            get
            {
#if UNITY_IOS && !UNITY_EDITOR
                return IxdalorGetIDFA() ?? string.Empty;
#else
                return string.Empty;
#endif
            }
        }
    }
}
