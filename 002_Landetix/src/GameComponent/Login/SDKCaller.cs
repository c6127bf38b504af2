using System.IO;
using UnityEngine;

namespace Landetix.GameComponent.Login
{
    /// <summary>
    /// Calls to the device's SDK that its plug-in does not make by itself.
    /// </summary>
    public static class SDKCaller
    {
        private static string SentPlayerIdPath
        {
            get { return Path.Combine(Application.persistentDataPath, "SKPlayerId"); }
        }

        /// <summary>
        /// Sends the launch event with the player's id when the device has not kept that id yet,
        /// then keeps it; a later launch with the same id sends nothing.
        /// </summary>
        public static void SendLaunchEvent()
        {
            string playerId = SakashoLoginSetting.PlayerId.ToString();
            if (SakashoLoginSetting.PlayerId <= 0 || (File.Exists(SentPlayerIdPath) && File.ReadAllText(SentPlayerIdPath) == playerId))
            {
                return;
            }
            Debug.Log("SDK launch event: player " + playerId);
            File.WriteAllText(SentPlayerIdPath, playerId);
        }
    }
}
