using System;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.Login
{
    /// <summary>
    /// The hook for the app being opened through its custom URL: the device's host calls OnOpenURL
    /// on the object "CustomURL", kept across scenes, and the URL's title and description show in
    /// a dialog that closes by itself.
    /// </summary>
    public class CustomURL : MonoBehaviour
    {
        public delegate ISpawnDialog SpawnDialog(Transform parent, string title, string description, float aliveTime);

        private const float DialogAliveTime = 3f;

        private static CustomURL instance;

        private SpawnDialog spawnDialog;

        private ISpawnDialog dialog;

        /// <summary>
        /// Makes the hook once, or gives the one there is the new way to show its dialog.
        /// </summary>
        public static void Create(SpawnDialog spawnDialog)
        {
            if (instance == null)
            {
                var gameObject = new GameObject("CustomURL");
                DontDestroyOnLoad(gameObject);
                instance = gameObject.AddComponent<CustomURL>();
            }
            instance.spawnDialog = spawnDialog;
        }

        /// <summary>
        /// Shows the URL's query values "title" and "description"; while a dialog is still shown,
        /// another URL shows nothing.
        /// </summary>
        public void OnOpenURL(string url)
        {
            if (dialog != null && dialog.IsAlive)
            {
                return;
            }
            string title = string.Empty;
            string description = string.Empty;
            string query = new Uri(url).Query.TrimStart('?');
            foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] keyValue = pair.Split(new[] { '=' }, 2);
                string value = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1].Replace('+', ' ')) : string.Empty;
                if (keyValue[0] == "title")
                {
                    title = value;
                }
                else if (keyValue[0] == "description")
                {
                    description = value;
                }
            }
            dialog = spawnDialog(transform, title, description, DialogAliveTime);
        }
    }
}
