using System.Collections.Generic;

namespace Landetix.GameComponent.Login
{
    /// <summary>
    /// The process's pool of shared strings, made once at login (the start-up job "StringPool").
    /// </summary>
    public static class StringPool
    {
        private static Dictionary<string, string> pool;

        /// <summary>
        /// Makes the pool; a second call keeps the one there is.
        /// </summary>
        public static void Create()
        {
            if (pool == null)
            {
                pool = new Dictionary<string, string>();
            }
        }
    }
}
